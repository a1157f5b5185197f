/*
 * Download task for the WWW runner. It copies url, tag, ids, save path, name and expected size
 * from a ResInfo and leaves any existing file at the save path untouched.
 */
using UnityEngine;

public class WWWDownTask : DownResTask
{
    public WWWDownTask(ResInfo resinfo)
    {
        this.type = TaskType.WWWDownTask;
        this.url = resinfo.url;
        this.tag = resinfo.dataid;
        this.id = new IdWorker().nextId();
        this.resid = resinfo.id;
        this.savepath = resinfo.savepath;
        this.resinfoname = resinfo.path;
        this.size = resinfo.size;
    }
}
