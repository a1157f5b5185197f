/*
 * Task for a small download kept in memory, built from a ResInfo: it starts automatically, is
 * tagged with its id plus "config", and has errorpriority set to ignore.
 */
using UnityEngine;

public class StreamDataTask : DownResTask
{
    public ErrorPriority errorpriority;

    public byte[] data;

    public StreamDataTask(ResInfo info)
    {
        autostart = true;
        type = TaskType.StreamDataTask;
        resid = info.id;
        resinfoname = info.resname;
        url = info.url;
        tag = info.id + "config";
        id = new IdWorker().nextId();
        this.errorpriority = ErrorPriority.ignore;

    }
}
