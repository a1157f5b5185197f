/*
 * Describes resource load units and runs them through runners managed by the ResourceManager
 * singleton. ResInfo takes a fresh id from IdWorker and infers LZMA compression from ".zip" or
 * ".7z" in its path. ResloadInfo turns loaded bytes into a texture, an asset bundle, text or raw
 * bytes, VerInfo reads and writes a version record, and Zipinfo describes a decompression job.
 * ResourceController registers message ids with the manager and maps create, start, pause and stop
 * onto runner transitions looked up by runnerid. ResourceManager keeps runners by id, forwards
 * messages other than resource messages to MessageCenter and can delete the cache folder.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;
using BestHTTP.Extensions;
/// <summary>
/// 资源加载单元的继承列表：
/// ResInfo{资源加载单元，下载，本地zip包解压，资源文件加载}
///     ResloadInfo{需要处理数据的loadinfo}
///     VerInfo{版本文件信息}
///     Zipinfo{文件解压缩包}
/// </summary>
public class ResInfo : InfoBase
{
    public ResState state;
    public string dataid;
    public bool isCookiesEnable;
    private TaskType _tasktype = TaskType.HttpDownTask;
    public ResInfo()
    {
        // Each new ResInfo takes its id from a new IdWorker instance.
        this.id = new IdWorker().nextId();
    }
    public TaskType taskType
    {
        get
        {
            return this._tasktype;
        }
        set
        {
            this._tasktype = value;
        }
    }

    public ZipType compressType
    {
        get
        {
            // Contains matches the text anywhere in path, not only at its end, and both extensions
            // report ZipType.lzma. path must not be null.
            if (path.Contains(".zip") || path.Contains(".7z"))
                return ZipType.lzma;
            return ZipType.none;
        }
    }
    public static string[] GetPathList(string pathname)
    {
        // Backslashes become slashes first, so "a\b/c" gives ["a","b","c"]; a leading or doubled
        // slash gives empty entries.
        pathname = pathname.Replace('\\', '/');
        return pathname.Split('/');
    }
}

/// <summary>
/// 加载单个资源并处理加载到的数据
/// </summary>
public class ResloadInfo : ResInfo, IHandleInfoData
{
    public object data;
    public ResloadInfo()
    {
        this.taskType = TaskType.WWWLoadTask;
        // Tag += appends a marker to whatever Tag already holds instead of replacing it.
        this.Tag += "@resloadinfo";
    }
    public virtual void handleData(byte[] datas)
    {
        // Chooses the conversion by info type; ZipInfo and unknown types leave data unchanged.
        switch (this.type)
        {
            case InfoType.TextureInfo:
                {
                    // The 0x0 size is only a starting point, since LoadImage replaces the size and
                    // pixels from PNG or JPG bytes. If loading fails, data stays as it was.
                    Texture2D texture2D = new Texture2D(0, 0, TextureFormat.RGBA4444, false);
                    if (texture2D.LoadImage(datas))
                    {
                        this.data = texture2D;
                    }
                    datas = null;
                    break;
                }
            case InfoType.ZipInfo:
                break;
            case InfoType.ABInfo:
                // The loaded bundle is also registered under dataid in the DataManager so other
                // code can fetch it by that id; an id already in use keeps its old value.
                this.data = AssetBundle.LoadFromMemory(datas);
                new DataBase(this.dataid, this.data);//注册ab包数据到数据管理器
                break;
            case InfoType.TextInfo:
                // Null bytes give an empty string for text.
                if (datas == null)
                {
                    this.data = string.Empty;
                    return;
                }
                this.data = Encoding.UTF8.GetString(datas);
                break;
            // Stream data keeps the given array itself, and null bytes leave data as it was.
            case InfoType.StreamInfo:
                if (datas == null)
                {
                    return;
                }
                this.data = datas;
                Debug.Log(datas);
                break;
            default:
                break;
        }

    }
}

public class VerInfo : ResInfo, IHandleInfoData
{
    public VerInfo() { }

    public int groupfilecount { get; set; }

    public int listverid { get; set; }

    public string resSavePathBase { get; set; }

    /// <summary>
    /// Set only when LoadAsString succeeds.
    /// </summary>
    public string verText { get; private set; }

    public void handleData(byte[] data)
    {
        if (data == null)
        {
            return;
        }
        // Null input is ignored here, although LoadAsString would read the saved file instead.
        this.LoadAsString(data);
    }
    public string LoadAsString(byte[] data = null)
    {
        try
        {
            if (data == null)
            {
                // Without data, the file at savepath is read. If that fails, LoadAsBytes returns
                // null, GetString throws, and the catch logs and returns null.
                data = LoadAsBytes();
            }
            string getdata = Encoding.UTF8.GetString(data, 0, data.Length);
            // A leading U+FEFF byte order mark left after UTF-8 decoding is dropped. Empty data
            // makes getdata[0] throw, and the catch then returns null.
            if (getdata[0] == 0xfeff)
            {
                getdata = getdata.Substring(1);
            }
            Debug.Log("LoadAsString" + getdata);
            verText = getdata;
            return getdata;

        } catch (Exception e)
        {
            Debug.Log("LoadAsString" + e.Message);
            return null;
        }
    }
    public byte[] LoadAsBytes()
    {
        try
        {
            using (Stream stream = File.OpenRead(this.savepath))
            {
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, (int)stream.Length);
                return data;
            }
        }
        catch (Exception)
        {
            // Any file error, such as a missing file, gives null instead of an exception.
            return null;
        }
    }

    public virtual void SaveLocal(string filename)
    {
        // Writes one line such as "Ver:3|FileCount:12\n", the format that ReadLocal parses.
        string text = "Ver:" + this.listverid + "|FileCount:" + this.groupfilecount + "\n";

        // File.Create replaces any existing file at that name.
        using (FileStream fs = File.Create(filename))
        {
            byte[] bf = Encoding.UTF8.GetBytes(text);
            fs.Write(bf, 0, bf.Length);
            fs.Close();
            fs.Dispose();
        }
    }
    public virtual bool ReadLocal(string filename)
    {
        try
        {
            string text = null;
            using (FileStream fs = File.OpenRead(filename))
            {
                byte[] bf = new byte[fs.Length];
                fs.Read(bf, 0, bf.Length);
                text = Encoding.UTF8.GetString(bf, 0, bf.Length);
                fs.Close();
                fs.Dispose();
            }
            // Splitting on both newline characters with empty entries removed handles "\n" and
            // "\r\n" endings; an empty file returns false.
            string[] strvers = text.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
            if (strvers.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < strvers.Length; i++)
            {
                // Splitting "Ver:3|FileCount:12" on both markers leaves ["3","12"]. Each later
                // line overwrites the values, so the last line wins. A malformed line throws, and
                // the catch returns false after any earlier lines were applied.
                string[] ver = strvers[i].Split(new string[] { "Ver:", "|FileCount:" }, StringSplitOptions.RemoveEmptyEntries);
                int verkey = int.Parse(ver[0]);//首位存有版本信息
                int filecount = int.Parse(ver[1]);//次索引位为本组总文件数
                this.groupfilecount = filecount;
                this.listverid = verkey;
            }
        }
        catch (Exception e)
        {
            Debug.Log("error - = " + e.Message);
            return false;
        }
        return true;
    }
}

//文件解压缩包
public class Zipinfo : ResInfo
{
    public ResInfo decompressinfo;

    public Zipinfo() { }
    /// <summary>
    /// path holds the archive to read and savepath the output location, and once starts as true.
    /// </summary>
    public Zipinfo(ZipType type, string inpath, string outpath)
    {
        this.type = InfoType.ZipInfo;
        this.taskType = TaskType.DecompressTask;
        this.ziptype = type;
        this.savepath = outpath;
        this.path = inpath;
        this.once = true;
        this.Tag += "@zip";
    }
    public ZipType ziptype { get; set; }

    public int filecount { get; set; }

    public bool isAsync { get; set; }

    public bool once { get; set; }

}

/// <summary>
/// 资源任务控制器，负责注册消息以及创建、开始、暂停、停止资源任务
/// </summary>
public class ResourceController : MonobehaviorListener
{
    public ushort[] msgids;
    public ResourceController()
    {

    }

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
    }

    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        // msgids must be set before the first call, since Union is called on it.
        this.msgids = this.msgids.Union(msgids).ToArray();
        ResourceManager.Instance.RegisterMessage(listener, msgids);
    }
    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = this.msgids.Except(msgids).ToArray();
        ResourceManager.Instance.UnRegisterMessage(listener, msgids);
    }

    public void SendMsg(MessageBase msg)
    {
        ResourceManager.Instance.SendMsg(msg);
    }

    public void CreateTask(TaskBase task)
    {
        TaskBase temptask = task;
        // A single pass: the given task gets a runner, and its next task is read but not used. A
        // next that is not a ResTask becomes null.
        for (int i = 0; temptask != null && i < 1; i++)
        {
            TaskRunner runner = TaskRunnerFactory.Create(temptask);//资源执行对象
            Debug.Log("create TaskRunner" + runner.id);
            temptask = temptask.next as ResTask;
        }
    }
    /// <summary>
    /// 暂停加载
    /// </summary>
    /// <param name="task"></param>
    public void PauseTask(ResTask task)
    {
        ResTask temptask = task;
        for (int i = 0; temptask != null && i < 1; i++)
        {
            // GetRunner returns null for an unknown runnerid and ChangeState is called without a
            // check, so the task must still have a registered runner. The same holds for StartTask
            // and StopTask.
            ResTaskRunner runner = ResourceManager.Instance.GetRunner(temptask.runnerid);
            runner.ChangeState(ResHandlerTranID.pause);//每个任务对应的执行器状态切换
            temptask = temptask.next as ResTask;
        }
    }
    /// <summary>
    /// 开始加载
    /// </summary>
    /// <param name="task"></param>
    public void StartTask(ResTask task)
    {
        ResTask temptask = task;
        for (int i = 0; temptask != null && i < 1; i++)
        {
            ResTaskRunner runner = ResourceManager.Instance.GetRunner(temptask.runnerid);
            Debug.Log("start taskRunner id" + temptask.CreatorID);
            runner.ChangeState(ResHandlerTranID.start);
            temptask = temptask.next as ResTask;
        }

    }

    /// <summary>
    /// 停止加载
    /// </summary>
    /// <param name="task"></param>
    public void StopTask(ResTask task)
    {
        ResTask temptask = task;
        for (int i = 0; temptask != null && i < 1; i++)
        {
            ResTaskRunner runner = ResourceManager.Instance.GetRunner(temptask.runnerid);
            runner.ChangeState(ResHandlerTranID.stop);

            temptask = temptask.next as ResTask;
        }

    }
    /// <summary>
    /// 强制停止全部正在加载的任务
    /// </summary>
    public void StopAll()
    {
        // Sends stop to every registered runner; the dictionary is not cleared here.
        ResourceManager.Instance.DestoryAllRunner();
    }
    void OnDestroy()
    {
        // On destruction, every id still held is unregistered from the ResourceManager.
        if (msgids != null)
            UnRegisterSelf(this, msgids);
    }

}
/// <summary>
/// 资源管理器，单例，管理资源任务执行器，分发资源消息
/// </summary>
public class ResourceManager : MsgManagerBase<ResourceManager>
{
    private Dictionary<long, ResTaskRunner> runnners = new Dictionary<long, ResTaskRunner>();
    public ResourceManager()
    {

    }

    public void SendMsg(MessageBase msg)
    {
        // Resource messages go to this manager's listeners, and all others go to MessageCenter.
        if (msg.getMessageID() == MessageID.ResourceMsg)
        {
            HandleMessage(msg);
            return;
        }
        MessageCenter.Instance.SendMsg(msg);
    }
    /// <summary>
    /// 新版本分发错误信息
    /// </summary>
    /// <param name="me"></param>
    /// <returns></returns>
    public override bool HandleError(MessageException me)
    {
        // The error is sent as an ObjectMessage before the base handler decides the return value.
        SendMsg(new ObjectMessage(QUAROVEL.MsgIDs.ERROR_CENTER_HANDLERES_ERROR, me));//处理错误
        return base.HandleError(me);
    }

    public void RegisterRunner(long id, ResTaskRunner runner)
    {
        if (runner == null)
        {
            Debug.LogError("The Downloader is null");
            return;
        }
        // A second runner with an id already in use is refused and logged, and the first one
        // stays.
        if (!runnners.ContainsKey(id))
        {
            runnners.Add(id, runner);//添加操纵对象
        }
        else
        {
            Debug.LogError("The ResTaskRunner has been registed");
        }
    }
    public void UnRegisterRunner(long id)
    {
        if (runnners.ContainsKey(id))
        {
            runnners.Remove(id);
        }
        else
        {
            Debug.LogError("The ResTaskRunner has been unregisted");
        }
    }

    public void DestoryAllRunner()
    {
        // The keys are copied so the loop does not enumerate runnners while stop transitions run.
        List<long> keys = new List<long>(runnners.Keys);

        for (ushort i = 0; i < keys.Count; i++)
        {
            long key = keys[i];
            runnners[key].ChangeState(ResHandlerTranID.stop);
        }
    }

    public ResTaskRunner GetRunner(long id)
    {
        // Unknown ids log an error and return null, and callers in ResourceController use the
        // result without checking it.
        if (runnners.ContainsKey(id))
        {
            return runnners[id];
        }
        Debug.LogError("The ResTaskRunner has been unregisted");
        return null;

    }
    /// <summary>
    /// 彻底删除所有Group的资源，但是不会删除独立的资源管理器以及控制器
    /// </summary>
    public void delAllGroupRes()
    {
        // Deletes CACHE_PATH recursively with everything beneath it; if the folder does not exist,
        // nothing happens.
        if (Directory.Exists(Config.CACHE_PATH))
        {
            Directory.Delete(Config.CACHE_PATH, true);
        }
    }
}
