/*
 * Runs 7z decompress and compress jobs through the lzma plugin from one shared instance, one job
 * at a time while maxtask is 1. Decompress and Compress record each job as a ZIPParam in ziparams;
 * a new decompress job starts at once only while the list holds no more than maxtask jobs, and
 * otherwise it waits. A job runs on the caller's thread or on a ThreadsHelper thread. Its
 * completion is then queued to the main thread, where decompressFinish reports the state through
 * onFinish, removes the job and starts whatever is now at index 0. Progress queries sum the
 * counters of jobs whose id contains a given string, and Stop cancels a job and deletes its packet
 * folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;
using System.IO;

public class ZIPManager
{
    /// <summary>
    /// The same job record is shared by the list, the worker thread and the progress queries, so it
    /// is read and written from more than one thread.
    /// </summary>
    public class ZIPParam
    {
        public string inpath { get; set; }

        public ZipType type { get; set; }

        public string outpath { get; set; }

        public string id { get; set; }

        public int filecount { get; set; }
        public long size { get; set; }

        public bool isAsync { get; set; }

        /// <summary>
        /// Called with the job's state when it finishes, or with 404 from BatchDecompress when the
        /// input folder is missing.
        /// </summary>
        public Action<Int32> onFinish;

        /// <summary>
        /// A one-element array handed to lzma.doDecompress7zip; the progress readers see element 0
        /// through the same reference.
        /// </summary>
        public int[] progess = new int[1];

        /// <summary>
        /// Set from the lzma call. decompressFinish treats 1 as success, ignores 0 and passes any
        /// other value, such as -1 after a compress exception, to onFinish.
        /// </summary>
        public int state { get; set; }

        /// <summary>
        /// When true and state is 1, decompressFinish deletes the input archive once the job is
        /// done.
        /// </summary>
        public bool once { get; set; }

        public ZIPParam()
        {
        }

        /// <summary>
        /// Unlike the empty constructor, this one sets once to true.
        /// </summary>
        public ZIPParam(ZipType type, string inpath, string outpath, string name,Action<Int32> onFinish)
        {
            this.type = type;
            this.id = name;
            this.outpath = outpath;
            this.inpath = inpath;
            this.onFinish = onFinish;
            once = true;
        }
    }

    private static ZIPManager instance = null;
    private static readonly object instanceLock = new object();

    /// <summary>
    /// Created on first access. The second null check inside the lock stops two threads from each
    /// creating an instance.
    /// </summary>
    public static ZIPManager Instance
    {
        get
        {
            if (instance == null)
            {
                lock (instanceLock)
                {
                    if (instance == null)
                    {
                        instance = new ZIPManager();
                    }
                }
            }
            return instance;
        }
    }
    /// <summary>
    /// isFullCapacity compares the list size against this value, and the running job stays in the
    /// list, so with 1 a second job waits.
    /// </summary>
    public static int maxtask = 1;//最大子程序数量
    /// <summary>
    /// Index 0 is the job expected to be running, and later entries wait their turn.
    /// </summary>
    private List<ZIPParam> ziparams = new List<ZIPParam>();
    public void Decompress(ZipType type, string inpath, string outpath, string name,Action<Int32> onFinish, bool isAsync,bool once)
    {
        ZIPParam zipparam = new ZIPParam();
        zipparam.id = name;
        zipparam.outpath = outpath;
        zipparam.inpath = inpath;
        zipparam.type = type;
        zipparam.onFinish = onFinish;
        zipparam.isAsync = isAsync;
        // trueTotalFiles is read straight after get7zInfo on the same archive, so these two lines
        // stay together and in this order.
        zipparam.size = lzma.get7zInfo(inpath,null,null);
        zipparam.filecount = lzma.trueTotalFiles;
        zipparam.once = once;
        // The job is added before the capacity check, so it counts itself. With maxtask 1, the
        // first job makes the count 1 and starts; a second makes it 2 and only waits in the list.
        ziparams.Add(zipparam);
        if (isFullCapacity())
        {
            return;
        }
        if (zipparam.isAsync)
        {
            // The thread is keyed by name, the same id that Stop later passes to DestroyThread.
            ThreadsHelper.StartThread(name, AsyncDecompressFile, zipparam, false);
        }
        else
        {
            DecompressFile(zipparam);
        }
    }

    public void Compress(ZipType type, string inpath, string outpath, string name, Action<Int32> onFinish, bool isAsync)
    {
        ZIPParam zipparam = new ZIPParam();
        zipparam.id = name;
        zipparam.outpath = outpath;
        zipparam.type = type;
        zipparam.inpath = inpath;
        zipparam.onFinish = onFinish;
        zipparam.isAsync = isAsync;
        // Compress has no capacity check and starts at once, but it still joins the list and
        // counts toward isFullCapacity until decompressFinish removes it.
        ziparams.Add(zipparam);
        if (isAsync)
        {
            ThreadsHelper.StartThread(name, AsyncCompressFile, zipparam,false);
        }
        else
        {
            CompressFile(zipparam);
        }
    }

    public void AsyncDecompressFile(object param)
    {
        ZIPParam zipparam = (ZIPParam)param;
        DecompressFile(zipparam);
    }
    ///<summary>
    ///Batch decompress all *.7z in inpath directory,and save file in before file which named by *.7z 
    /// </summary>
    public void BatchDecompress(string inpath,string outpath,Action<int> onfinish,bool isAsync,bool once)
    {
        if (Directory.Exists(inpath))
        {
            // Only the top folder is searched, and each archive's full path becomes its job id, so
            // getProgress with the folder path covers all of them. An empty folder queues nothing,
            // and onfinish is never called.
            string[] archives = Directory.GetFiles(inpath, "*.7z");
            for (int i = 0; i < archives.Length; i++)
            {
                Debug.Log("file.FileName = " + archives[i]);
                string sevenfile = archives[i];
                Debug.Log("需要解压缩" + sevenfile);
                // All archives share onfinish, so it is called once per archive.
                Decompress(ZipType.lzma, sevenfile, outpath, sevenfile, onfinish, isAsync, once);
            }

        }
        else
        {
            Debug.Log("not found directory");
            onfinish(404);
        }
    }
    public void AsyncCompressFile(object param)
    {
        ZIPParam zipparam = (ZIPParam)param;
        CompressFile(zipparam);
    }
    /// <summary>
    /// 解压7z格式文件
    /// </summary>
    /// <param name="p"></param>
    private void DecompressFile(ZIPParam p)
    {
        // The output folder is created before extraction so the extractor has somewhere to write.
        if (!Directory.Exists(p.outpath))
        {
            Directory.CreateDirectory(p.outpath);
        }
        // Only lzma is handled; any other type leaves state unchanged before finishing.
        switch (p.type)
        {
            case ZipType.lzma:
                {
                    Debug.Log(p.outpath);
                    Debug.Log(p.inpath);

                    p.state = lzma.doDecompress7zip(p.inpath, p.outpath, p.progess, true, true);
                    Debug.Log(p.state);
                }
                break;
        }
        // Finishing is queued to the main thread even for threaded jobs, so list changes and
        // onFinish happen there.
        ThreadsHelper.QueueOnMainThread(()=> { decompressFinish(p); }, 0);
    }

    /// <param name="p"></param>
    private void CompressFile(ZIPParam p)
    {
        try
        {
            switch (p.type)
            {
                case ZipType.lzma:
                    p.state = lzma.LzmaUtilEncode(p.inpath, p.outpath);
                    break;
                default:
                    break;
            }
            // The input goes only once it is compressed.
            if (p.state == 1)
                File.Delete(p.inpath);

        }
        catch (Exception e)
        {
            Debug.Log("EXCEPTION = " + e.Message);
            p.state = -1;
        }
        // Reported and taken off the list on the main thread, as a decompress job is.
        ThreadsHelper.QueueOnMainThread(()=> { decompressFinish(p); }, 0);
    }

    public int getProgress(string id)
    {
        int progess = 0;
        // Ids match by substring, so several jobs can add up. For example, archives dir/a.7z and
        // dir/b.7z with progress 3 and 5 give 8 for "dir".
        for (int i = ziparams.Count - 1; i >= 0; i--)
        {
            if (ziparams[i].id.Contains(id))
            {
                progess += ziparams[i].progess[0];
            }
        }
        return progess;
    }
    public int[] getProgressInfo(string id)
    {
        // Element 0 sums progress and element 1 sums file counts over the same matching jobs. For
        // example, progress 4 and 0 on archives of 10 and 5 files gives {4, 15}.
        int[] progessinfo=new int[2];
        for (int i = ziparams.Count - 1; i >= 0; i--)
        {
            if (ziparams[i].id.Contains(id))
            {
                progessinfo[0] += ziparams[i].progess[0];
                progessinfo[1] += ziparams[i].filecount;
            }
        }
        return progessinfo;
    }
    public int getTotalFiles(string id)
    {
        int files = 0;
        for (int i = ziparams.Count - 1; i >= 0; i--)
        {
            if (ziparams[i].id.Contains(id))
            {
                files += ziparams[i].filecount;
            }
        }
        return files;
    }

    public bool isExtracting(string path)
    {
        for (int i = ziparams.Count - 1; i >= 0; i--)
        {
            // Unlike the progress queries, this needs an exact id match, and a job still waiting
            // in the list counts as extracting.
            if (ziparams[i].id.Equals(path))
            {
                return true;
            }
        }
        return false;
    }

    

    public void Resume(string id)
    {
        for (int i = ziparams.Count - 1; i >= 0; i--)
        {
            if (ziparams[i].id.Equals(id))
            {
                // This always runs decompression for the matched job. For an async job,
                // AsyncDecompressFile is called directly, so the work runs on the calling thread
                // in both branches.
                if (ziparams[i].isAsync)
                {
                    AsyncDecompressFile(ziparams[i]);
                }
                else
                {
                    DecompressFile(ziparams[i]);
                }
                break;
            }
        }
    }
    public void Stop(string id)
    {
        for (int i = ziparams.Count - 1; i >= 0; i--)
        {
            if (ziparams[i].id.Equals(id))
            {
                // Stops the thread, then deletes the job's packet folder in the output folder (the
                // output folder is the whole cache) before removing the job.
                ThreadsHelper.DestroyThread(id);
                string path = Path.Combine(ziparams[i].outpath, Config.PlatformPacketid(id));
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                ziparams.Remove(ziparams[i]);
                // A stopped running job gives its place to the first one still queued.
                if (i == 0 && ziparams.Count > 0)
                {
                    ZIPParam nextparam = ziparams[0];
                    if (nextparam.isAsync)
                    {
                        ThreadsHelper.StartThread(nextparam.id, AsyncDecompressFile, nextparam, false);
                    }
                    else
                    {
                        DecompressFile(nextparam);
                    }
                }
                break;
            }
        }
    }

    private void  decompressFinish(ZIPParam zipparam)
    {

        // State 0 returns early, leaving the job in the list and the next job unstarted; a stopped
        // job, already off the list, neither reports nor starts the next one.
        if (zipparam.state == 0 || !ziparams.Contains(zipparam))
        {
            return;
        }
        // onFinish runs before removal, so within it the job is still seen by isExtracting and the
        // progress queries.
        zipparam.onFinish(zipparam.state);
        ziparams.Remove(zipparam);
        // Cleanup and the start of the next job are queued again on the main thread with a delay
        // argument of 0.1f, after onFinish has returned.
        ThreadsHelper.QueueOnMainThread(()=> {
            if (zipparam.state == 1&&zipparam.once)
            {
                //如果存在压缩包则删除
                if (File.Exists(zipparam.inpath))
                {
                    File.Delete(zipparam.inpath);
                }
                //如果文件夹存在则删除
                if (Directory.Exists(zipparam.inpath))
                {
                    Directory.Delete(Path.GetDirectoryName(zipparam.inpath));
                }
            }

            // This job was already removed, so index 0 is now the next waiting job.
            if (ziparams.Count > 0)
            {
                ZIPParam nextparam = ziparams[0];
                if (nextparam.isAsync)
                {
                    ThreadsHelper.StartThread(nextparam.id, AsyncDecompressFile, nextparam, false);
                }
                else
                {
                    DecompressFile(nextparam);
                }
            }
        },0.1f);
    }

    /// <summary>
    /// 解压任务是否已满
    /// </summary>
    /// <returns></returns>
    public bool isFullCapacity()
    {
        // True when the list holds more than maxtask jobs, counting the one that is running.
        return ziparams.Count > maxtask;
    }
}
