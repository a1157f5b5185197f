/// <summary>
/// Task fields shared by resources. ResTask adds progress, size, resid, the retry count
/// autoresettime and resinfoname. DownResTask adds url, savepath, a cookie flag and the last
/// errorid for downloaders. ResLoadTask adds a buffer for loaded bytes.
/// </summary>
public class DownResTask : ResTask
{
    public string url;

    public bool IsCookiesEnabled = false;

    public DownloaderErrorID errorid;

    public string savepath = string.Empty;

    public bool isvalidate = true;

    public DownResTask()
    {

    }
}
public class ResTask : TaskBase
{
    public ResTask()
    {
    }

    public float progress
    {
        get;
        set;
    }

    public string path;

    public bool autostart;

    public ushort autoresettime;

    public long size;

    public long resid;

    public string resinfoname = "resinfo";

    public const int OneOrderMaxDownCount = 1;

}
public class ResLoadTask : ResTask
{
    public byte[] data;
    public ResLoadTask()
    {
    }
}
