using System;

/// <summary>
/// Base of every resource unit (ResInfo and its subclasses).
/// </summary>
public class InfoBase
{
    public long id;
    public InfoType type;
    public string path;
    public string savepath;
    public string url;
    public string resname;
    public long size;
    public string[] PathList;
    public string FileName;
    /// <summary>
    /// Subclasses append "@..." markers; the error center looks for them in task tags.
    /// </summary>
    public string Tag = string.Empty;
}

/// <summary>
/// Hands out ids unique across all instances and threads (ticks, bumped when equal).
/// </summary>
public class IdWorker
{
    private static readonly object locker = new object();
    private static long lastId;

    public long nextId()
    {
        lock (locker)
        {
            long id = DateTime.UtcNow.Ticks;
            if (id <= lastId)
            {
                id = lastId + 1;
            }
            lastId = id;
            return id;
        }
    }
}
