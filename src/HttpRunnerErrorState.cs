/*
 * Handles a failed download for an HttpDownTaskRunner. On entry it detaches and aborts the
 * whole-file request and every range request, then clears the part list. While the task's
 * autoresettime is above zero it retries by moving back to download. Otherwise it maps the task's
 * errorid to a tip text and sends a task-error message through the DownloadManager.
 */
using UnityEngine;
using UnityEngine.Networking;
using BestHTTP;

//下载请求错误
public class HttpRunnerErrorState : FSMStateBase
{
    public HttpDownTaskRunner target;
    public HttpRunnerErrorState()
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
    }

    public override void DoEnter()
    {
        // Aborted requests (the whole-file one and the parts) get a callback that only logs and a
        // progress handler that checks for null, so late events cannot reach the active state.
        if (target.request != null)
        {
            target.request.Callback = errorCallback;
            target.request.OnProgress = onProgress;
            target.request.Abort();
        }
        target.request = null;
        for (int i = 0; i < target.rangeRequests.Count; i++)
        {
            if (target.rangeRequests[i] != null)
            {
                target.rangeRequests[i].Callback = errorCallback;
                target.rangeRequests[i].OnProgress = onProgress;
				target.rangeRequests[i].Abort();
            }
        }
        // Clearing the list means a retry starts with no parts left over from the failed attempt.
        target.rangeRequests.Clear();
        // Each retry uses up one unit of autoresettime: with 2, the first two failures retry and
        // the third reaches the error message. The count goes down after ChangeState returns.
        if(target.task.autoresettime>0)
        {
            target.ChangeState(DownloaderTranID.download);
            target.task.autoresettime--;
            return;
        }

		string errormsg = string.Empty;

		//根据错误类型获取错误原因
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

		//工厂业务消息
        ObjectMessage taskloss = new ObjectMessage(OpCode.CMD_DowmloadControllerRequestTaskForSError, target.task);
        DownloadManager.Instance.SendMsg(taskloss);
    }

    public void errorCallback(HTTPRequest req, HTTPResponse resp)
    {
        Debug.Log("error");
    }

    /// <summary>
    /// 侦听下载进度
    /// </summary>
    /// <param name="request"></param>
    /// <param name="downloaded"></param>
    /// <param name="downloadlength"></param>
    private void onProgress(HTTPRequest request, long downloaded, long downloadlength)
    {
        if (!WebConfig.SUPPORT_STREAM_RES)
        {
            if (target.task.size != 0 && downloadlength != target.task.size)
            {
                Debug.Log("downloadlength = " + downloadlength);
                Debug.Log("task.resinfo.size = " + target.task.size);
            }
        }
        // An aborted request may have no response, and then progress is left as it was.
        if (request == null || request.Response == null)
            return;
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
