/*
 * Runs downloads as state machines. Each runner (HTTP with optional byte ranges through BestHTTP,
 * stream data over HTTP, or Unity WWW) holds its current task and request. A set of state classes,
 * each with a target field pointing at that runner, moves it through init 51, active 52, pause 53,
 * stop 54, save 55, finish 56 and error 57. An active state fetches, checks the result and goes on
 * to save, finish or error, and the stream and WWW error states retry while the task's
 * autoresettime lasts. Finish states tell DownloadManager, then either take the task's next and
 * download again on the same runner or unregister it. Most states copy target only from an active
 * state (ID 52).
 */
using System;
using System.Collections.Generic;
using BestHTTP;
using UnityEngine;

/// <summary>
/// Whole-body downloads use request. Ranged downloads keep one HTTPRequest per range in
/// rangeRequests, which the pause and stop states abort and clear and the save state reads back
/// range by range.
/// </summary>
public class HttpDownTaskRunner : DownloaderTaskRunner
{
    public HttpDownTaskRunner()
    {
    }

    public HttpDownTask task
    {
        get;
        set;
    }

    public HTTPRequest request
    {
        get;
        set;
    }

    public List<HTTPRequest> rangeRequests
    {
        get;
        set;
    }
}
public class HttpRunnerFinishState : FSMStateBase
{
    public HttpDownTaskRunner target;
    public HttpRunnerFinishState()
    {
        stateID = 56;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    /// <summary>
    /// Reports the finished task and decides whether the runner lives on. On success it sends
    /// CMD_DowmloadControllerRequestTask; if the task has a next, the runner adopts it and
    /// re-enters download, otherwise the runner is unregistered. On failure it sends
    /// RESDOWNLOAD_DISPOSE_ORDER for the CreatorID and unregisters, so no chained next task is
    /// started here.
    /// </summary>
    public override void DoEnter()
    {
        HttpDownTask tasktmp = target.task;
        if (tasktmp.successful)
        {
            // Built from target.task before that field is replaced below, so the message carries
            // the task that just finished, not its successor.
            ObjectMessage msg = new ObjectMessage(OpCode.CMD_DowmloadControllerRequestTask, target.task);
            Debug.Log("successful");
            if (tasktmp.next != null)
            {
                // The old request is dropped so the next task starts without it; runnerid then
                // ties the new task back to this runner.
                target.task = null;
                target.request = null;
                target.task = tasktmp.next as HttpDownTask;
                tasktmp.next.runnerid = target.id;
                Singleton<DownloadManager>.Instance.SendMsg(msg);
                target.ChangeState(DownloaderTranID.download);
            }
            else
            {
                Debug.Log("UnRegisterDownloader");
                Singleton<DownloadManager>.Instance.SendMsg(msg);
                Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
            }
        }
        else
        {
            StringMessage msg = new StringMessage(QUAROVEL.MsgIDs.RESDOWNLOAD_DISPOSE_ORDER, tasktmp.CreatorID);
            Singleton<DownloadManager>.Instance.SendMsg(msg);
            Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
        }
    }
}
public class HttpRunnerInitState : FSMStateBase
{
    public HttpDownTaskRunner target;
    public HttpRunnerInitState()
    {
        stateID = 51;
    }

    public override void Act()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    public override void DoEnter()
    {
    }
    public override void DoBeforeLeaving()
    {

    }
}
public class HttpRunnerPauseState : FSMStateBase
{
    public HttpDownTaskRunner target;
    public HttpRunnerPauseState()
    {
        stateID = 53;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
        // The runner is taken only from the active state (ID 52); coming from any other state,
        // target keeps whatever it already held.
        if (state.ID != 52)
        {
        }
        else
        {
            target = (state as HttpRunnerActiveState).target;
        }
    }

    /// <summary>
    /// Each range request gets this state's callback and progress handler before Abort, so the
    /// abort's completion reaches pauseCallback and onProgress here rather than the handlers set
    /// when the request was made. The list is then emptied, and rangeStartindex stays as the save
    /// state last set it.
    /// </summary>
    public override void DoEnter()
    {
        for (int i = 0; i < target.rangeRequests.Count; i++)
        {
            HTTPRequest req = target.rangeRequests[i];
            req.Callback = new OnRequestFinishedDelegate(pauseCallback);
            req.OnProgress = new OnDownloadProgressDelegate(onProgress);
            req.Abort();
        }
        target.rangeRequests.Clear();
    }

    public void pauseCallback(HTTPRequest req, HTTPResponse resp)
    {
        Debug.Log("pause");
    }

    /// <summary>
    /// The size mismatch check only logs. A null request or response leaves progress unchanged.
    /// Without a range, 500 of 1000 bytes gives 0.5; with a range, its LastBytePos is added to
    /// downloaded before dividing by size.
    /// </summary>
    private void onProgress(HTTPRequest request, long downloaded, long downloadlength)
    {
        if (!WebConfig.SUPPORT_STREAM_RES && target.task.size != 0 && downloadlength != target.task.size)
        {
            Debug.Log("downloadlength = " + downloadlength);
            Debug.Log("task.resinfo.size = " + target.task.size);
        }
        if (request == null || request.Response == null)
        {
            return;
        }
        HTTPRange range = request.Response.GetRange();
        if (range != null)
        {
            target.task.progress = (float)(downloaded + request.Response.GetRange().LastBytePos) / target.task.size;
        }
        else
        {
            target.task.progress = (float)downloaded / target.task.size;
        }
    }
}
/// <summary>
/// Writes the downloaded bytes to task.savepath, then chooses between finishing, downloading the
/// remaining bytes, or error.
/// </summary>
public class HttpRunnerSaveState : FSMStateBase
{
    public HttpDownTaskRunner target;
    /// <summary>
    /// Counts the saves completed in the current round; every exit from savefinish after the count
    /// is reached, and every error, sets it back to 0.
    /// </summary>
    private ushort curNumberParallelOperations;


    public HttpRunnerSaveState()
    {
        stateID = 55;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    /// <summary>
    /// Called once per save; the range check only runs after numberParallelOperations saves have
    /// completed. A range that could not be written sends the runner to its error state, whose
    /// retry asks again from the last range saved.
    /// </summary>
    void savefinish(Exception e)
    {
        if (e != null)
        {
            curNumberParallelOperations = 0;
            target.task.errorid = DownloaderErrorID.reserror;
            target.ChangeState(DownloaderTranID.error);
            return;
        }
        curNumberParallelOperations++;
        // With the default numberParallelOperations of 1, the first completed save goes straight
        // to the check; with 3, the first two calls only count and return.
        if (curNumberParallelOperations < target.task.numberParallelOperations)
        {
            return;
        }
        for (int i = 0; i < target.rangeRequests.Count; i++)
        {
            HTTPRange range = target.rangeRequests[i].Response.GetRange();
            Debug.LogWarning("Range save--" + i);
            Debug.Log("range.LastBytePos = " + range.LastBytePos);
            Debug.Log("range.ContentLength = " + range.ContentLength);
            // A range ending at the last byte means the file is complete. For ContentLength 1000,
            // LastBytePos 999 finishes, while LastBytePos 499 sets rangeStartindex to 500 so the
            // next request resumes there. The first complete range found ends the loop as a
            // success.
            if (range.LastBytePos == range.ContentLength - 1)
            {
                target.task.successful = true;
                curNumberParallelOperations = 0;
                target.rangeRequests.Clear();
                target.ChangeState(DownloaderTranID.downfinish);
                return;
            }
            else
            {
                // With several incomplete ranges, each one overwrites rangeStartindex, so the last
                // range in the list decides where the retry starts.
                target.task.rangeStartindex = range.LastBytePos + 1;
            }
        }
        curNumberParallelOperations = 0;
        target.rangeRequests.Clear();
        // No range reached the end, so the runner downloads again from rangeStartindex.
        target.ChangeState(DownloaderTranID.download);
    }

    /// <summary>
    /// isSupportRange chooses between saving each range response, with one saveFile call and one
    /// savefinish callback per response, and saving the single request's body once.
    /// </summary>
    public override void DoEnter()
    {
        if (target.task.isSupportRange)
        {

            for (int i = 0; i < target.rangeRequests.Count; i++)
            {
                HTTPRange range = target.rangeRequests[i].Response.GetRange();
                // A response without a range is neither saved nor counted by savefinish.
                if (range != null)
                {
                    Debug.Log("range.LastBytePos = " + range.LastBytePos);
                    Debug.Log("range.ContentLength = " + range.ContentLength);
                    target.saveFile(target.rangeRequests[i].Response.Data, range.ContentLength, target.task.savepath, savefinish);
                }
            }
        }
        else
        {
            // A file that could not be written goes to the error state, not on as a success.
            Action<Exception> savecb = (e =>
            {
                if (e != null)
                {
                    target.task.errorid = DownloaderErrorID.reserror;
                    target.ChangeState(DownloaderTranID.error);
                    return;
                }
                target.task.successful = true;
                target.ChangeState(DownloaderTranID.downfinish);
            });
            target.saveFile(target.request.Response.Data, target.request.Response.Data.Length, target.task.savepath, savecb);
        }
    }
}
/// <summary>
/// The abort happens in CopyStateData and only when arriving from the active state. DoEnter always
/// passes straight to downfinish, where the finish state takes its failure branch unless the task
/// was already marked successful.
/// </summary>
public class HttpRunnerStopState : FSMStateBase
{
    public HttpDownTaskRunner target;
    public HttpRunnerStopState()
    {
        stateID = 54;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
        if (state.ID != 52)
        {

        }
        else
        {
            target = (state as HttpRunnerActiveState).target;
            for (int i = 0; i < target.rangeRequests.Count; i++)
            {
                HTTPRequest req = target.rangeRequests[i];
                // The callbacks are swapped before Abort so the cancelled requests end in
                // stopCallback and this onProgress instead of their original handlers.
                req.Callback = new OnRequestFinishedDelegate(stopCallback);
                req.OnProgress = new OnDownloadProgressDelegate(onProgress);
                req.Abort();
            }
            target.rangeRequests.Clear();
        }
    }

    public override void DoEnter()
    {
        target.ChangeState(DownloaderTranID.downfinish);
    }

    public void stopCallback(HTTPRequest req, HTTPResponse resp)
    {
        Debug.Log("stop");
    }

    /// <summary>
    /// This works the same way as the pause state's handler, so any progress event from an aborted
    /// request still updates task.progress.
    /// </summary>
    private void onProgress(HTTPRequest request, long downloaded, long downloadlength)
    {
        if (!WebConfig.SUPPORT_STREAM_RES && target.task.size != 0 && downloadlength != target.task.size)
        {
            Debug.Log("downloadlength = " + downloadlength);
            Debug.Log("task.resinfo.size = " + target.task.size);
        }

        if (request == null || request.Response == null)
        {
            return;
        }
        HTTPRange range = request.Response.GetRange();
        if (range != null)
        {
            target.task.progress = (float)(downloaded + request.Response.GetRange().LastBytePos) / target.task.size;
        }
        else
        {
            target.task.progress = (float)downloaded / target.task.size;
        }
    }
}
/// <summary>
/// Runner for downloads kept in memory: one request at a time, with the body stored in task.data
/// and, for cookie tasks, also written to the cache.
/// </summary>
public class StreamDataHttpRunner : DownloaderTaskRunner
{
    public StreamDataHttpRunner()
    {
    }

    public StreamDataTask task
    {
        get;
        set;
    }

    public HTTPRequest request
    {
        get;
        set;
    }
}
public class StreamDataHttpRunnerActiveState : FSMStateBase
{

    public StreamDataHttpRunner target;
    public StreamDataHttpRunnerActiveState()
    {
        stateID = 52;
    }

    public override void Act()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    /// <summary>
    /// With cookies disabled the request is sent at once; otherwise loadCookies runs first. If the
    /// cookies load and Config.getNetState() returns 0, the task is marked successful and no
    /// request is made. If they load and the state is anything else,
    /// CMD_DowmloadControllerRequestTaskForNoOrder is sent before the request. If they fail to
    /// load, the request is sent as in the plain case.
    /// </summary>
    public override void DoEnter()
    {
        if (target.task.IsCookiesEnabled)
        {
            target.loadCookies((loaded) =>
            {
                if (loaded)
                {
                    if (Config.getNetState() == 0)
                    {
                        target.task.successful = true;
                        target.ChangeState(DownloaderTranID.downfinish);
                    }
                    else
                    {
                        ObjectMessage msg = new ObjectMessage(OpCode.CMD_DowmloadControllerRequestTaskForNoOrder, target.task);
                        target.SendMsg(msg);
                        target.request = target.quickGetHttpRes(target.task.url, new OnDownloadProgressDelegate(onProgress), onDownloadFinish);
                    }
                }
                else
                {
                    target.request = target.quickGetHttpRes(target.task.url, new OnDownloadProgressDelegate(onProgress), onDownloadFinish);
                }

            });
        }
        else
        {
            target.request = target.quickGetHttpRes(target.task.url, new OnDownloadProgressDelegate(onProgress), onDownloadFinish);
        }
    }

    /// <summary>
    /// When checkError returns true it has already sent the runner to error, so nothing else may
    /// run. The body is stored and the task marked successful before any save, so cookie tasks
    /// reach downfinish from the save callback whether or not the write raised an exception.
    /// </summary>
    void onDownloadFinish()
    {
        if (checkError(target.request))
        {
            return;
        }
        target.task.data = target.request.Response.Data;
        target.task.successful = true;
        if (target.task.IsCookiesEnabled)
        {
            // The cache path is RESCACHE_PATH plus streamdata/, then a folder per CreatorID, with
            // the file named by resinfoname.
            target.saveFile(target.task.data, target.request.Response.Data.Length, Config.RESCACHE_PATH + "streamdata/" + target.task.CreatorID + "/" + target.task.resinfoname, (e =>
            {
                target.ChangeState(DownloaderTranID.downfinish);
            }));
        }
        else
        {
            target.ChangeState(DownloaderTranID.downfinish);
        }

    }

    /// <summary>
    /// Returns true, after sending the runner to error, for three cases checked in order. The first
    /// is a request that is not Finished: both timeout states map to timeout, Error and every other
    /// state to httperror. The others are a Finished request with no response, and status 404. Any
    /// other status code, 500 included, counts as success.
    /// </summary>
    bool checkError(HTTPRequest req)
    {
        bool ret = false;
        if (req.State != HTTPRequestStates.Finished)
        {
            Debug.LogWarning("Download not Finished!");
            Debug.LogWarning("URL = " + target.task.url);
            ret = true;
            switch (req.State)
            {
                case HTTPRequestStates.Error:
                    {

                        Debug.LogWarning("Download not Finished! Error");
                        OnError(DownloaderErrorID.httperror);
                        break;
                    }
                case HTTPRequestStates.ConnectionTimedOut:
                    OnError(DownloaderErrorID.timeout);
                    Debug.LogWarning("Download not Finished! ConnectionTimedOut");
                    break;
                case HTTPRequestStates.TimedOut:
                    OnError(DownloaderErrorID.timeout);
                    Debug.LogWarning("Download not Finished! TimedOut");
                    break;
                default:
                    OnError(DownloaderErrorID.httperror);
                    Debug.LogWarning("Download not Finished! httperror");
                    break;


            }


        }
        else if (req.Response == null)
        {
            ret = true;
            OnError(DownloaderErrorID.httperror);
            Debug.LogWarning("Download error!");
        }
        else if (req.Response.StatusCode == 404)
        {
            Debug.LogWarning("Requested  not found:" + req.Uri.AbsoluteUri);
            ret = true;
            OnError(DownloaderErrorID.httperror);
        }
        return ret;
    }

    /// <summary>
    /// Stores the cause on the task for the error state, then switches to that state.
    /// </summary>
    void OnError(DownloaderErrorID id)
    {
        target.task.errorid = id;
        target.ChangeState(DownloaderTranID.error);
    }

    /// <summary>
    /// Progress is the fraction of the response's own length, so 300 of 1200 bytes gives 0.25. When
    /// SUPPORT_STREAM_RES is off and the length differs from a known task.size, the runner goes to
    /// error with reserror, and progress is still written afterwards.
    /// </summary>
    void onProgress(HTTPRequest request, long downloaded, long downloadlength)
    {
        if (!WebConfig.SUPPORT_STREAM_RES && target.task.size != 0 && downloadlength != target.task.size)
        {
            Debug.Log("downloadlength = " + downloadlength);
            Debug.Log("task.resinfo.size = " + target.task.size);
            OnError(DownloaderErrorID.reserror);
        }

        target.task.progress = (float)downloaded / downloadlength;
    }

    public override void DoBeforeLeaving()
    {

    }
}
public class StreamDataHttpRunnerErrorState : FSMStateBase
{

    public StreamDataHttpRunner target;
    public StreamDataHttpRunnerErrorState()
    {
        stateID = 57;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
        if (state.ID != 52)
        {
        }
        else
        {
            target = (state as StreamDataHttpRunnerActiveState).target;
        }
    }

    /// <summary>
    /// While autoresettime is above 0, the request is cleared and download re-entered, and the
    /// count is decremented after the transition. With autoresettime 2, two errors retry and the
    /// third falls through. A cookie task whose cookies then load counts as successful and
    /// finishes; every other task goes to stop.
    /// </summary>
    public override void DoEnter()
    {
        if (target.task.autoresettime > 0)
        {
            target.request = null;
            target.ChangeState(DownloaderTranID.download);
            target.task.autoresettime--;
        }
        else
        {
            if (target.task.IsCookiesEnabled)
            {
                target.loadCookies((loaded) =>
                {
                    if (loaded)
                    {
                        target.task.successful = true;
                        target.ChangeState(DownloaderTranID.downfinish);
                    }
                    else
                    {
                        target.ChangeState(DownloaderTranID.stop);
                    }
                });
            }
            else
            {
                target.ChangeState(DownloaderTranID.stop);
            }


        }
    }
}
public class StreamDataHttpRunnerFinishState : FSMStateBase
{

    public StreamDataHttpRunner target;

    public StreamDataHttpRunnerFinishState()
    {
        stateID = 56;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    /// <summary>
    /// The runner can come from the active state (52) or the stop state (54); from any other state,
    /// target is left unchanged.
    /// </summary>
    public override void CopyStateData(FSMStateBase state)
    {
        switch (state.ID)
        {
            case 52:
                target = (state as StreamDataHttpRunnerActiveState).target;
                break;
            case 54:
                target = (state as StreamDataHttpRunnerStopState).target;
                break;
            default:
                break;
        }
    }

    bool isfinish;
    /// <summary>
    /// Unlike the HTTP and WWW finish states, a failed task still hands over to next when one is
    /// linked, sending CMD_DowmloadControllerRequestTask for the failed task. Only a failed task
    /// with no next sends STREAMRESDOWNLOAD_DISPOSE_ORDER. The message is built before target.task
    /// is replaced, so it names the finished task.
    /// </summary>
    public override void DoEnter()
    {
        StreamDataTask tasktmp = target.task;


        ObjectMessage msg = new ObjectMessage(OpCode.CMD_DowmloadControllerRequestTask, tasktmp);
        if (tasktmp.successful)
        {
            if (tasktmp.next != null)
            {
                target.task = tasktmp.next as StreamDataTask;
                tasktmp.next.runnerid = target.id;
                Singleton<DownloadManager>.Instance.SendMsg(msg);
                target.ChangeState(DownloaderTranID.download);
            }
            else
            {

                Singleton<DownloadManager>.Instance.SendMsg(msg);
                Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
            }
        }
        else
        {
            if (tasktmp.next != null)
            {
                target.task = tasktmp.next as StreamDataTask;
                tasktmp.next.runnerid = target.id;
                Singleton<DownloadManager>.Instance.SendMsg(msg);
                target.ChangeState(DownloaderTranID.download);
            }
            else
            {
                StringMessage failMsg = new StringMessage(QUAROVEL.MsgIDs.STREAMRESDOWNLOAD_DISPOSE_ORDER, tasktmp.CreatorID);
                Singleton<DownloadManager>.Instance.SendMsg(failMsg);
                Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
            }
        }
    }
}
public class StreamDataHttpRunnerInitState : FSMStateBase
{

    public StreamDataHttpRunner target;
    public StreamDataHttpRunnerInitState()
    {
        stateID = 51;
    }

    public override void Act()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    public override void DoEnter()
    {
    }
    public override void DoBeforeLeaving()
    {

    }
}
public class StreamDataHttpRunnerPauseState : FSMStateBase
{

    public StreamDataHttpRunner target;
    public StreamDataHttpRunnerPauseState()
    {
        stateID = 53;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
        if (state.ID != 52)
        {
        }
        else
        {
            target = (state as StreamDataHttpRunnerActiveState).target;
        }
    }

    /// <summary>
    /// Only aborts the request; the runner stays registered so it can be resumed. The callback is
    /// replaced before Abort so the aborted request does not run the active state's finish handling.
    /// </summary>
    public override void DoEnter()
    {
        target.request.Callback = new OnRequestFinishedDelegate(pauseCallback);
        target.request.Abort();
    }

    public void pauseCallback(HTTPRequest req, HTTPResponse resp)
    {
        Debug.Log("pause");
    }
}
public class StreamDataHttpRunnerStopState : FSMStateBase
{

    public StreamDataHttpRunner target;
    public StreamDataHttpRunnerStopState()
    {
        stateID = 54;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    /// <summary>
    /// Takes nothing from the previous state, so target must already be set on this state before it
    /// is entered.
    /// </summary>
    public override void CopyStateData(FSMStateBase state)
    {
    }

    /// <summary>
    /// A request still running is aborted, its callback replaced first, so it cannot finish the
    /// stopped task later.
    /// </summary>
    public override void DoEnter()
    {
        if (target.request != null)
        {
            target.request.Callback = new OnRequestFinishedDelegate(stopCallback);
            target.request.Abort();
        }
        target.ChangeState(DownloaderTranID.downfinish);
    }

    public void stopCallback(HTTPRequest req, HTTPResponse resp)
    {
        Debug.Log("stop");
    }
}
public class WWWDownTaskRunner : DownloaderTaskRunner
{
    public WWWDownTaskRunner()
    {
    }

    public WWWDownTask task
    {
        get;
        set;
    }

    public WWW www
    {
        get;
        set;
    }
}
public class WWWDownRunnerActiveState : FSMStateBase
{
    public WWWDownTaskRunner target;
    /// <summary>
    /// Time of the last observed progress change; together with beforeProgress it measures stalls,
    /// not the whole download.
    /// </summary>
    private float beforeTime;

    private float beforeProgress;

    public WWWDownRunnerActiveState()
    {
        stateID = 52;
    }

    public override void Act()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    /// <summary>
    /// The WWW is polled through onProgress on each Reason call, since no completion callback is
    /// attached.
    /// </summary>
    public override void Reason()
    {
        onProgress();
    }

    public override void DoEnter()
    {
        beforeTime = Time.time;
        beforeProgress = 0;
        Debug.Log("target.task.url = " + target.task.url);
        target.www = new WWW(target.task.url);

    }

    void onDownloadFinish()
    {
        if (checkError(target.www))
        {
            return;
        }
        target.ChangeState(DownloaderTranID.save);
    }

    /// <summary>
    /// Checks the WWW error text and, when task.size is non-zero, the byte count; size 2048 with
    /// 2000 bytes received fails. Either failure reports httperror, never timeout.
    /// </summary>
    bool checkError(WWW www)
    {
        bool ret = false;
        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log("!finish errormsg" + www.error);
            ret = true;

        }
        if (target.task.size != 0 && target.task.size != target.www.bytes.Length)
        {
            Debug.Log("!finish target.task.size" + target.task.url);
            Debug.Log("!finish target.task.size" + target.task.size);
            Debug.Log("!finish target.www.bytes.Length" + target.www.bytes.Length);
            ret = true;
        }
        if (ret)
        {
            OnError(DownloaderErrorID.httperror);
        }
        return ret;
    }

    void OnError(DownloaderErrorID id)
    {
        target.task.errorid = id;
        target.ChangeState(DownloaderTranID.error);
    }

    /// <summary>
    /// A done download is finished, not timed out: only one still running goes through
    /// checkTimeout.
    /// </summary>
    private void onProgress()
    {
        target.task.progress = target.www.progress;
        if (target.www.isDone)
        {
            onDownloadFinish();
            Debug.Log(target.task.resid + "ISDONE");
        }
        else if (checkTimeout())
        {
            Debug.Log("Timeout");
        }
    }

    /// <summary>
    /// Times out only when progress has not changed for more than WebConfig.TIME_OUT seconds,
    /// because any change restarts beforeTime. With a limit of 10, progress that last changed at
    /// t=5 and is still equal at t=15.5 raises the error.
    /// </summary>
    private bool checkTimeout()
    {
        float now = Time.time;
        if (now - beforeTime > WebConfig.TIME_OUT)
        {
            OnError(DownloaderErrorID.timeout);
            // Restarted so a later poll does not count from the old time.
            beforeTime = now;
            return true;
        }
        if (target.task.progress != beforeProgress)
        {
            beforeTime = now;
            beforeProgress = target.task.progress;
        }
        return false;
    }
    public override void DoBeforeLeaving()
    {

    }
}
public class WWWDownRunnerErrorState : FSMStateBase
{
    public WWWDownTaskRunner target;
    public WWWDownRunnerErrorState()
    {
        stateID = 57;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
        if (state.ID != 52)
        {
        }
        else
        {
            target = (state as WWWDownRunnerActiveState).target;
        }
    }

    /// <summary>
    /// While autoresettime is above 0, the old WWW is disposed and download re-entered, and the
    /// count is decremented after the transition; with 3 retries, the fourth error is reported.
    /// Once the retries are used up, the task goes to DownloadManager in
    /// CMD_DowmloadControllerRequestTaskForSError, and this state makes no further transition.
    /// </summary>
    public override void DoEnter()
    {
        if (target.task.autoresettime > 0)
        {

            if (target.www != null)
            {
                target.www.Dispose();
                target.www = null;
            }
            target.ChangeState(DownloaderTranID.download);
            target.task.autoresettime--;
        }
        else
        {
            string errormsg = string.Empty;
            switch (target.task.errorid)
            {
                case DownloaderErrorID.reserror:
                    errormsg = TipString.errors.HTTP_RES_ERROR;
                    break;
                case DownloaderErrorID.httperror:
                    errormsg = TipString.errors.HTTP_ERROR;
                    break;
                case DownloaderErrorID.timeout:
                    errormsg = TipString.errors.HTTP_TIMEOUT;
                    break;
                case DownloaderErrorID.rangeerror:
                    errormsg = TipString.errors.HTTP_RANGE_ERROR;
                    break;
                default:
                    break;
            }
            ObjectMessage msg = new ObjectMessage(OpCode.CMD_DowmloadControllerRequestTaskForSError, target.task);
            Singleton<DownloadManager>.Instance.SendMsg(msg);
        }
    }
}
public class WWWDownRunnerFinishState : FSMStateBase
{
    public WWWDownTaskRunner target;
    public WWWDownRunnerFinishState()
    {
        stateID = 56;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    /// <summary>
    /// Same flow as the HTTP finish state. Success reports CMD_DowmloadControllerRequestTask, built
    /// from the finished task, then moves to next or unregisters. Failure sends
    /// RESDOWNLOAD_DISPOSE_ORDER and unregisters without starting next.
    /// </summary>
    public override void DoEnter()
    {
        WWWDownTask tasktmp = target.task;
        if (tasktmp.successful)
        {
            ObjectMessage msg = new ObjectMessage(OpCode.CMD_DowmloadControllerRequestTask, target.task);
            Debug.Log("successful");
            if (tasktmp.next != null)
            {
                target.task = tasktmp.next as WWWDownTask;
                tasktmp.next.runnerid = target.id;
                Singleton<DownloadManager>.Instance.SendMsg(msg);
                target.ChangeState(DownloaderTranID.download);
            }
            else
            {
                Debug.Log("UnRegisterDownloader");
                Singleton<DownloadManager>.Instance.SendMsg(msg);
                Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
            }
        }
        else
        {
            StringMessage failMsg = new StringMessage(QUAROVEL.MsgIDs.RESDOWNLOAD_DISPOSE_ORDER, tasktmp.CreatorID);
            Singleton<DownloadManager>.Instance.SendMsg(failMsg);
            Singleton<DownloadManager>.Instance.UnRegisterDownloader(target.id);
        }
    }
}
public class WWWDownRunnerInitState : FSMStateBase
{
    public WWWDownTaskRunner target;
    public WWWDownRunnerInitState()
    {
        stateID = 51;
    }

    public override void Act()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void Reason()
    {
    }

    public override void DoEnter()
    {
    }
    public override void DoBeforeLeaving()
    {

    }
}
public class WWWDownRunnerPauseState : FSMStateBase
{
    public WWWDownTaskRunner target;
    public WWWDownRunnerPauseState()
    {
        stateID = 53;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
        if (state.ID != 52)
        {
        }
        else
        {
            target = (state as WWWDownRunnerActiveState).target;
        }
    }

    /// <summary>
    /// Nothing of the partial download is kept, so a later download starts a new WWW from the
    /// beginning.
    /// </summary>
    public override void DoEnter()
    {
        if (target.www != null)
        {
            target.www.Dispose();
            target.www = null;
        }
    }
}
public class WWWDownRunnerSaveState : FSMStateBase
{
    public WWWDownTaskRunner target;
    public WWWDownRunnerSaveState()
    {
        stateID = 55;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {

    }

    public override void DoEnter()
    {
        // Captured in a local so the save callback disposes the WWW whose bytes it saved, even if
        // target.www changes meanwhile.
        WWW www = target.www;
        // A file that could not be written goes to the error state, not on as a success.
        Action<Exception> savecb = (e =>
        {
            if (e != null)
            {
                target.task.errorid = DownloaderErrorID.reserror;
                target.ChangeState(DownloaderTranID.error);
                return;
            }
            // Saved: the WWW is done with, before a chained task starts its own.
            www.Dispose();
            target.www = null;
            target.task.successful = true;
            target.ChangeState(DownloaderTranID.downfinish);
        });
        // Saves the whole byte array; the active state has already checked its length against
        // task.size.
        target.saveFile(www.bytes, www.bytes.Length, target.task.savepath, savecb);
    }
}
public class WWWDownRunnerStopState : FSMStateBase
{
    public WWWDownTaskRunner target;
    public WWWDownRunnerStopState()
    {
        stateID = 54;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    /// <summary>
    /// The WWW is disposed here, and only when coming from the active state. DoEnter then goes
    /// straight to downfinish, where an unsuccessful task is disposed and the runner unregistered.
    /// </summary>
    public override void CopyStateData(FSMStateBase state)
    {
        if (state.ID != 52)
        {
        }
        else
        {
            target = (state as WWWDownRunnerActiveState).target;
            if (target.www != null)
            {
                target.www.Dispose();
                target.www = null;
            }
        }
    }

    public override void DoEnter()
    {
        target.ChangeState(DownloaderTranID.downfinish);
    }
}
