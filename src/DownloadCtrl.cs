/*
 * Controls download runners. DownloadCtrlBase registers message ids with the DownloadManager
 * singleton and turns create, start, pause and stop requests into runner state transitions.
 * DownloadManager keeps runners keyed by id, hands them out by id and forwards messages other than
 * download messages to MessageCenter. Its Update calls every runner on a copied array, so adding
 * or removing runners during an update does not break the loop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BestHTTP;
using BestHTTP.Extensions;
using System.IO;

/// <summary>
/// 下载任务控制器，负责注册消息以及创建、开始、暂停、停止下载任务
/// </summary>
public class DownloadCtrlBase : MonobehaviorListener
{
    /// <summary>
    /// Starts as an empty array so that the Union and Except calls have an array to work on from
    /// the first registration.
    /// </summary>
    public ushort[] msgids = new ushort[0];
    public DownloadCtrlBase()
    {

    }

    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = this.msgids.Union(msgids).ToArray();
        DownloadManager.Instance.RegisterMessage(listener, msgids);
    }
    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        this.msgids = this.msgids.Except(msgids).ToArray();
        DownloadManager.Instance.UnRegisterMessage(listener, msgids);
    }

    public void SendMsg(MessageBase msg)
    {
        DownloadManager.Instance.SendMsg(msg);
    }

    public void CreateTask(DownResTask task)
    {
        DownResTask temptask = task;
        // The i < 1 bound allows a single pass, so only the given task gets a runner; its next
        // task is read but not processed.
        for (int i = 0; temptask != null && i < 1; i++)
        {
            // The runner is not kept here. Later calls find runners again in DownloadManager by
            // temptask.runnerid.
            TaskRunner runner = TaskRunnerFactory.Create(temptask);
            Debug.Log("create downloader" + runner.id);
            temptask = temptask.next as DownResTask;
        }
    }

    public void PauseTask(DownResTask task)
    {
        DownResTask temptask = task;
        for (int i = 0; temptask != null && i < 1; i++)
        {
            // GetDownloader returns null for an unknown id (a runner already finished or stopped
            // and unregistered): there is nothing left to pause, start or stop.
            DownTaskRunner runner = DownloadManager.Instance.GetDownloader(temptask.runnerid);
            if (runner != null)
                runner.ChangeState(DownloaderTranID.pause);
            temptask = temptask.next as DownResTask;
        }
    }

    public void StartTask(DownResTask task)
    {
        DownResTask temptask = task;
        for (int i = 0; temptask != null && i < 1; i++)
        {
            DownTaskRunner runner = DownloadManager.Instance.GetDownloader(temptask.runnerid);
            Debug.Log("start downloader id" + temptask.CreatorID);
            // Start switches the runner to its download transition. An unknown runnerid gets null
            // and an error log from GetDownloader, and nothing else happens.
            if (runner != null)
                runner.ChangeState(DownloaderTranID.download);
            temptask = temptask.next as DownResTask;
        }

    }

    public void StopTask(DownResTask task)
    {
        DownResTask temptask = task;
        for (int i = 0; temptask != null && i < 1; i++)
        {
            DownTaskRunner runner = DownloadManager.Instance.GetDownloader(temptask.runnerid);
            if (runner != null)
                runner.ChangeState(DownloaderTranID.stop);
            temptask = temptask.next as DownResTask;
        }

    }

    public void StopAll()
    {
        // Only asks every registered runner to stop; this call removes no entries from the
        // dictionary.
        DownloadManager.Instance.DestoryAllDownloaders();
    }

    void OnDestroy()
    {
        if (msgids != null)
            UnRegisterSelf(this, msgids);
    }

}
public class DownloadManager : MsgManagerBase<DownloadManager>
{
    private Dictionary<long, DownTaskRunner> downrunnners = new Dictionary<long, DownTaskRunner>();
    public DownloadManager()
    {
    }

    public void SendMsg(MessageBase msg)
    {
        // Download messages are handled by this manager's own listeners; every other message type
        // goes to the MessageCenter.
        if (msg.getMessageID() == MessageID.DownMsg)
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
        SendMsg(new ObjectMessage(QUAROVEL.MsgIDs.ERROR_CENTER_HANDLEDOWNLOAD_ERROR, me));//处理错误
        return base.HandleError(me);
    }

    public void RegisterDownloader(long id, DownTaskRunner runner)
    {
        if (runner == null)
        {
            Debug.LogError("The Downloader is null");
            return;
        }
        // A second runner with the same id is refused and logged, and the first one stays
        // registered.
        if (!downrunnners.ContainsKey(id))
        {
            downrunnners.Add(id, runner);
        }
        else
        {
            Debug.LogError("The Downloader has been registed");
        }
    }
    public void UnRegisterDownloader(long id)
    {
        if (downrunnners.ContainsKey(id))
        {
            downrunnners[id] = null;
            downrunnners.Remove(id);
        }
        else
        {
            Debug.LogError("The Downloader has been unregisted");
        }
    }

    IEnumerator _UnRegisterDownloadert(long id)
    {
        yield return new WaitForFixedUpdate();

    }


    public void DestoryAllDownloaders()
    {
        // The keys are copied first so the loop does not enumerate the dictionary while a stop
        // transition runs.
        List<long> keys = new List<long>(downrunnners.Keys);

        for (ushort i = 0; i < keys.Count; i++)
        {
            long key = keys[i];
            downrunnners[key].ChangeState(DownloaderTranID.stop);
        }
    }

    public DownTaskRunner GetDownloader(long id)
    {
        // Unknown ids log an error and return null, so callers must check the result, as
        // PauseTask, StartTask and StopTask do.
        if (downrunnners.ContainsKey(id))
        {
            return downrunnners[id];
        }
        Debug.LogError("The Downloader has been unregisted");
        return null;
    }
    public override void Update()
    {
        if (downrunnners.Count > 0)
        {
            // ToArray takes a snapshot of the values, so entries added or removed during a
            // runner's Update do not break the loop. Runners are visited from last to first.
            DownTaskRunner[] runners = downrunnners.Values.ToArray();
            for (int i = runners.Length - 1; i >= 0; i--)
            {
                runners[i].Update();
            }
        }
    }
}
