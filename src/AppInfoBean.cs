/// <summary>
/// Plain data holder for one app record that adds user, vendor, timing, progress, URL and build
/// fields to DataBase; every property reads and writes its backing field directly, with no checks.
/// </summary>
public class AppInfoBean : DataBase
{
    private string uid = string.Empty;
    /// <summary>
    /// Unlike the other string fields, mid has no initializer and stays null until Mid is set.
    /// </summary>
    private string mid;
    private string cid = string.Empty;
    private string openid = string.Empty;
    /// <summary>
    /// Times and progress are kept as strings; nothing in this class parses them or checks their
    /// format.
    /// </summary>
    private string activateTime = string.Empty;
    private string lastUseTime = string.Empty;
    private string usedTime = string.Empty;
    private string useProgress = string.Empty;
    private string other = string.Empty;
    private string url = string.Empty;
    private string cname = string.Empty;
    /// <summary>
    /// Starts as a fixed non-empty text rather than an empty string, so an unset build version
    /// still reads as that text.
    /// </summary>
    private string buildversion = "未知";
    /// <summary>
    /// Defaults to false; only the Has setter changes it.
    /// </summary>
    private bool has;
    public AppInfoBean()
    { }
    public string Uid
    {
        get { return uid; }
        set { uid = value; }
    }

    public string Mid
    {
        get { return mid; }
        set { mid = value; }
    }

    public string Cid
    {
        get { return cid; }
        set { cid = value; }
    }

    public string Openid
    {
        get { return openid; }
        set { openid = value; }
    }

    public string ActivateTime
    {
        get { return activateTime; }
        set { activateTime = value; }
    }

    public string LastUseTime
    {
        get { return lastUseTime; }
        set { lastUseTime = value; }
    }

    public string UsedTime
    {
        get { return usedTime; }
        set { usedTime = value; }
    }

    public string UseProgress
    {
        get { return useProgress; }
        set { useProgress = value; }
    }

    public string Other
    {
        get { return other; }
        set { other = value; }
    }

    public string Url
    {
        get { return url; }
        set { url = value; }
    }
    /// <summary>
    /// 厂商名称
    /// </summary>
    public string Cname
    {
        get { return cname; }
        set { cname = value; }
    }
    /// <summary>
    /// buildversion
    /// </summary>
    public string Buildversion
    {
        get { return buildversion; }
        set { buildversion = value; }
    }
    /// <summary>
    /// 是否拥有
    /// </summary>
    public bool Has
    {
        get
        {
            return has;
        }

        set
        {
            has = value;
        }
    }
}
