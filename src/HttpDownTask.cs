using UnityEngine;
using System.IO;

public class HttpDownTask : DownResTask
{
    public ErrorPriority errorpriority;
    public int rangeStartindex;
    public ushort numberParallelOperations = 1;
    public HttpDownTask(ResInfo resinfo)
    {
        this.type = TaskType.HttpDownTask;
        this.url = resinfo.url;
        this.tag = resinfo.dataid;
        this.id = new IdWorker().nextId();
        this.resid = resinfo.id;
        this.savepath = resinfo.savepath;
        // An existing file is deleted when the remote copy should be used, and kept as a resume
        // point while downloading or updating.
        if (File.Exists(resinfo.savepath))
        {
            switch (resinfo.state)
            {
                case ResState.ResState_UseRemote:
                    File.Delete(this.savepath);
                    break;
                case ResState.ResState_InDown:
                case ResState.ResState_InUpdate:
                    FileInfo info = new FileInfo(resinfo.savepath);
                    // The resumed range starts at the current file length. Example: a 300-byte
                    // partial file resumes from byte 300.
                    this.rangeStartindex = (int)info.Length;
                    Debug.LogWarning("rangeStartindex" + this.rangeStartindex);
                    break;
                default:
                    break;
            }

        }

        this.resinfoname = resinfo.path;
        this.size = resinfo.size;

    }

    bool? supportRange;
    /// <summary>
    /// Derived from size when first read (when the download picks its path) and kept, so a size
    /// learnt later does not switch a whole-body download to ranges; the setter overrides it.
    /// </summary>
    public bool isSupportRange
    {
        get
        {
            if (supportRange == null) supportRange = size > WebConfig.STREAM_RES_MINSIZE;
            return supportRange.Value;
        }
        set { supportRange = value; }
    }
}
