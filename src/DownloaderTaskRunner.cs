using System;
using System.IO;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Base of the HTTP, stream data and WWW download runners: request helpers, file save and the
/// stream data cache.
/// </summary>
public class DownloaderTaskRunner : DownTaskRunner
{
    public void SendMsg(MessageBase msg)
    {
        Singleton<DownloadManager>.Instance.SendMsg(msg);
    }

    /// <summary>
    /// GET of the whole body; onFinish runs for every outcome, the caller reads request.State.
    /// </summary>
    public HTTPRequest quickGetHttpRes(string url, OnDownloadProgressDelegate onProgress, Action onFinish)
    {
        HTTPRequest request = new HTTPRequest(new Uri(url), (req, resp) =>
        {
            onFinish();
        });
        request.DisableCache = true;
        request.OnProgress = onProgress;
        request.Timeout = TimeSpan.FromSeconds(20);
        request.Send();
        return request;
    }

    /// <summary>
    /// HEAD with the first range, to learn whether the server serves ranges; the callback tells
    /// it apart by MethodType == Head.
    /// </summary>
    public HTTPRequest quickGetHttpRangeRes(string url, string savepath, OnRequestFinishedDelegate callback)
    {
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Head, callback);
        // Inclusive end: 0 to STREAM_RES_MINSIZE.
        request.SetRangeHeader(0, WebConfig.STREAM_RES_MINSIZE);
        request.DisableCache = true;
        request.Send();
        return request;
    }

    /// <summary>
    /// Writes at once and calls back (null or the exception) before returning, so a runner never
    /// rests in its save state, which takes no pause or stop: one sent while a range was being
    /// written on a worker thread was dropped and the download went on.
    /// data shorter than length is one range of the file: it is written at the range start (or
    /// appended when the start is unknown); otherwise the file is replaced.
    /// </summary>
    public void saveFile(byte[] data, long length, string path, Action<Exception> onSaved)
    {
        long offset = -1;
        if (data != null && data.Length < length)
        {
            offset = rangeStart(data);
        }
        bool whole = data == null || data.Length >= length;
        Exception error = null;
        try
        {
            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            byte[] bytes = data ?? new byte[0];
            if (whole)
            {
                File.WriteAllBytes(path, bytes);
            }
            else
            {
                using (FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    long pos = offset >= 0 ? offset : fs.Length;
                    fs.Seek(pos, SeekOrigin.Begin);
                    fs.Write(bytes, 0, bytes.Length);
                    // Drops anything an older file had past this range.
                    fs.SetLength(pos + bytes.Length);
                }
            }
        }
        catch (Exception e)
        {
            error = e;
            Debug.LogError("saveFile " + path + " " + e.Message);
        }
        if (onSaved != null)
            onSaved(error);
    }

    /// <summary>
    /// First byte of the range response that carries data, or -1.
    /// </summary>
    long rangeStart(byte[] data)
    {
        HttpDownTaskRunner http = this as HttpDownTaskRunner;
        if (http == null || http.rangeRequests == null)
            return -1;
        HTTPRequest[] requests = http.rangeRequests.ToArray();
        for (int i = 0; i < requests.Length; i++)
        {
            HTTPResponse resp = requests[i] == null ? null : requests[i].Response;
            if (resp != null && resp.Data == data)
            {
                HTTPRange range = resp.GetRange();
                if (range != null)
                    return range.FirstBytePos;
            }
        }
        return -1;
    }

    /// <summary>
    /// Reads the stream data cache (RESCACHE_PATH/streamdata/CreatorID/resinfoname) into the task.
    /// </summary>
    public void loadCookies(Action<bool> onLoaded)
    {
        StreamDataHttpRunner stream = this as StreamDataHttpRunner;
        bool loaded = false;
        if (stream != null && stream.task != null)
        {
            string path = Config.RESCACHE_PATH + "streamdata/" + stream.task.CreatorID + "/" + stream.task.resinfoname;
            try
            {
                if (File.Exists(path))
                {
                    stream.task.data = File.ReadAllBytes(path);
                    loaded = true;
                }
            }
            catch (Exception e)
            {
                Debug.LogError("loadCookies " + path + " " + e.Message);
            }
        }
        if (onLoaded != null)
            onLoaded(loaded);
    }
}
