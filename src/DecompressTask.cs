/*
 * Holds the settings for one archive extraction, copied from a Zipinfo when it is built: resource
 * id, input and output paths, archive type, and the async and once flags, plus a fresh id. The
 * active state passes the type, paths and once flag to ZIPManager.Decompress.
 */
using System;
using UnityEngine;

public class DecompressTask : ResTask
{
    public Action<string> onFinish;
    public int[] zipprogress = new int[1];
    public DecompressTask(Zipinfo info)
    {
        type = TaskType.DecompressTask;
        id = new IdWorker().nextId();
        resid = info.id;
        inpath = info.path;
        outpath = info.savepath;
        isAsync = info.isAsync;
        ziptype = info.ziptype;
        once = info.once;
    }


    public string inpath
    {
        get;
        set;
    }

    public string outpath
    {
        get;
        set;
    }
    public bool isAsync
    {
        get;
        set;
    }

    public ZipType ziptype
    {
        get;
        set;
    }

    public bool once
    {
        get;
        set;
    }
}
