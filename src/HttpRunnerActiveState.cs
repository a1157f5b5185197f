/*
 * Runs the active download of an HttpDownTaskRunner as one state of its state machine. On entry it
 * either requests the whole file with progress and finish handlers, or, for range-capable tasks,
 * sends a request through quickGetHttpRangeRes. When that request's callback answers a HEAD
 * request, it starts numberParallelOperations range requests on worker threads, and each one takes
 * the next slice from a shared cursor. Finished parts are counted, and when the count reaches
 * numberParallelOperations the runner moves to save. checkError turns request states and status
 * codes into a DownloaderErrorID on the task and moves the runner to error.
 */
using System;
using UnityEngine;
using BestHTTP;
using BestHTTP.Extensions;
using System.Runtime.InteropServices;

//下载执行器的运行状态
public class HttpRunnerActiveState : FSMStateBase
{
	public HttpDownTaskRunner target;
	/// <summary>
	/// Shared cursor for range requests; advanced as each range starts, so parallel parts take
	/// consecutive ranges.
	/// </summary>
	Range nextrange;
	/// <summary>
	/// Set by CopyStateData when the previous state has id 55; DoEnter then restarts range requests
	/// from nextrange instead of sending a new first request.
	/// </summary>
	bool resumebroken = false;
	/// <summary>
	/// Counts range responses that passed checkError; it is compared with numberParallelOperations
	/// to decide when every part has arrived.
	/// </summary>
	ushort curNumberParallelOperations;
	public HttpRunnerActiveState()
	{
		stateID = 52;
	}

	public override void Act()
	{

	}

	public override void CopyStateData(FSMStateBase state)
	{
		switch (state.ID)
		{
			case 55:
				resumebroken = true;
				break;
			default:
				break;
		}
	}

	public override void Reason()
	{

	}


	public override void DoEnter()
	{
		// Each attempt counts its own finished parts.
		curNumberParallelOperations = 0;
		if (resumebroken)
		{
			resumebroken = false;
			// Each iteration passes the current cursor, and startNextRange moves it on before
			// returning, so the restarted parts take consecutive ranges after the last one issued.
			Uri url = new Uri(target.task.url);

			for (int i = 0; i < target.task.numberParallelOperations; i++)
			{
				startNextRange(url, nextrange);
				Debug.LogWarning("Range ReStart--" + i);
			}
		}
		else
		{
			if (target.task.isSupportRange)
			{
				// Range downloads report through DownloadCallback alone, while a whole-file
				// download gets separate progress and completion handlers.
				target.request = target.quickGetHttpRangeRes(target.task.url, target.task.savepath, DownloadCallback);
			}
			else
			{
				target.request = target.quickGetHttpRes(target.task.url, onProgress, onDownloadFinish);
			}
		}
	}

	private void onDownloadFinish()
	{
		if (checkError(target.request))
		{
			return;
		}

		// A length that does not match task.size is only logged; the data still goes to the save
		// state.
		if (target.task.size == target.request.Response.Data.Length)
		{
			Debug.Log(target.id + " downloadfinish");
		}
		else
		{  
			Debug.Log(target.id + " downloadfinish\n But size error");
		}
		target.ChangeState(DownloaderTranID.save);

	}

	void DownloadCallback(HTTPRequest req, HTTPResponse resp)
	{
		if (checkError(req))
		{
			return;
		}
		Debug.Log("req methodtpye = " + req.MethodType);
		// A HEAD response only starts the parts; any other response counts as one finished part.
		if (req.MethodType != HTTPMethods.Head)
		{
			curNumberParallelOperations++;
			// With numberParallelOperations 3, the third successful part resets the count and
			// switches the runner to save.
			if (curNumberParallelOperations == target.task.numberParallelOperations)
			{
				curNumberParallelOperations = 0;
				target.ChangeState(DownloaderTranID.save);
			}

		}
		else
		{
			// The first range starts at rangeStartindex and ends at rangeStartindex +
			// STREAM_RES_MINSIZE. Both ends of an HTTP range are inclusive, so each part covers
			// STREAM_RES_MINSIZE + 1 bytes.
			nextrange = new Range(target.task.rangeStartindex, target.task.rangeStartindex + WebConfig.STREAM_RES_MINSIZE);
			for (int i = 0; i < target.task.numberParallelOperations; i++)
			{
				Debug.LogWarning("Range Start--" + nextrange.FirstBytePos +"---->"+ nextrange.LastBytePos);
				startNextRange(req.Uri, nextrange);
				Debug.LogWarning("Range Start--" + i);
			}
		}
	}

	public void startNextRange(Uri uri, Range range)
	{
		// A part that would start past task.size is not sent, and the cursor is left unchanged.
		if (range.FirstBytePos > target.task.size)
		{
			Debug.Log("nextrange.FirstBytePos > target.task.size");
			return;
		}
		// The cursor moves on before the thread starts, so the next call in the same loop gets the
		// following range: range 0..N leads to N+1..2N+1.
		nextrange = new Range(range.LastBytePos + 1, range.LastBytePos + 1 + WebConfig.STREAM_RES_MINSIZE);
		// The lambda uses the range parameter, not nextrange, so it sends the range chosen before
		// the cursor moved.
		ThreadsHelper.StartThread(target.task.id + string.Empty, () =>
		{
			HTTPRequest httprequest = new HTTPRequest(uri, HTTPMethods.Get, true, DownloadCallback);
			httprequest.SetRangeHeader(range.FirstBytePos, range.LastBytePos);
			httprequest.DisableCache = true;
			httprequest.OnProgress = onProgress;
			// Kept so the error state can abort every part that is still running, and so the save
			// state finds the part: it is listed before it is sent, as its callback may run first.
			target.rangeRequests.Add(httprequest);
			httprequest.Send();
		});
	}

	/// <summary>
	/// 检查请求错误
	/// </summary>
	/// <param name="req"></param>
	/// <returns></returns>
	private bool checkError(HTTPRequest req)
	{
		bool iserror = false;
		// Any state other than Finished is an error. The request state picks the error id, and
		// both kinds of timeout map to timeout.
		if (req.State != HTTPRequestStates.Finished)
		{
			iserror = true;
			switch (req.State)
			{
				case HTTPRequestStates.Error:
					Debug.Log("error");
					OnError(DownloaderErrorID.httperror);
					break;
				case HTTPRequestStates.ConnectionTimedOut:
					Debug.Log("ConnectionTimedOut");
					OnError(DownloaderErrorID.timeout);
					break;
				case HTTPRequestStates.TimedOut:
					Debug.Log("TimedOut");
					OnError(DownloaderErrorID.timeout);
					break;
				default:
					OnError(DownloaderErrorID.httperror);
					Debug.Log("httperror");
					break;
			}
			Debug.Log("!finish");
			return iserror;
		}
		else
		if (req.Response == null)
		{
			// the server is unreachable or some other error - network ways
			iserror = true;
			OnError(DownloaderErrorID.httperror);
			Debug.LogWarning("Download error!");
			return iserror;
		}
		else
		if (req.Response.StatusCode == 404)
		{
			Debug.LogWarning("Requested  not found");
			iserror = true;
			OnError(DownloaderErrorID.httperror);
			return iserror;
		}
		else
		{
			// Range checks apply only to range-capable tasks. A 416 status or an "accept-ranges:
			// none" header is an error, and a 200 status is accepted as whole content. Any other
			// reply must carry a range that GetRange can read and that is valid.
			if (target.task.isSupportRange)
			{
				if (req.Response.StatusCode == 416)
				{
					Debug.LogWarning("Requested range not satisfiable");
					iserror = true;
					OnError(DownloaderErrorID.rangeerror);
				}
				else if (req.Response.StatusCode == 200)
				{
					Debug.LogWarning("Partial content doesn't supported by the server, content can be downloaded as a whole.");
				}
				else if (req.Response.HasHeaderWithValue("accept-ranges", "none"))
				{
					Debug.LogWarning("Server doesn't supports the 'Range' header! The file  can't be downloaded in parts.");
					iserror = true;
					OnError(DownloaderErrorID.rangeerror);
				}
				else
				{
					HTTPRange range = req.Response.GetRange();
					if (range == null)
					{
						iserror = true;
						Debug.Log("range is null");
						// A missing or invalid range also clears isSupportRange, so a later
						// non-resume DoEnter asks for the whole file.
						target.task.isSupportRange = false;
						OnError(DownloaderErrorID.rangeerror);
					}
					else
					{
						if (!range.IsValid)
						{
							iserror = true;
							target.task.isSupportRange = false;
							Debug.Log("range not Valid");
							OnError(DownloaderErrorID.rangeerror);
						}
					}
				}
			}
		}
		return iserror;
	}

	void OnError(DownloaderErrorID id)
	{
		// The error id is stored on the task before the transition so that the error state can
		// read it.
		target.task.errorid = id;
		target.ChangeState(DownloaderTranID.error);
	}
	/// <summary>
	/// 侦听下载进度
	/// </summary>
	/// <param name="request"></param>
	/// <param name="downloaded"></param>
	/// <param name="downloadlength"></param>
	private void onProgress(HTTPRequest request, long downloaded, long downloadlength)
	{
		// When streamed resources are off, a total length that differs from a known task.size
		// raises a resource error, and the progress update below still runs.
		if (!WebConfig.SUPPORT_STREAM_RES)
		{
			if (target.task.size != 0 && downloadlength != target.task.size)
			{
				Debug.Log("downloadlength = " + downloadlength);
				Debug.Log("task.resinfo.size = " + target.task.size);
				OnError(DownloaderErrorID.reserror);
			}
		}
		// An unknown size (0) is taken from the first total length that is reported.
		if (target.task.size == 0)
		{
			target.task.size = downloadlength;
		}
		HTTPRange range = request.Response.GetRange();
		if (range != null)
		{
			// For a range response the part's offset is added: a part starting at byte 1000 with
			// 500 bytes received and a size of 4000 gives (500 + 1000) / 4000 = 0.375. Parallel
			// parts overwrite each other's value.
			target.task.progress = (float)(downloaded + request.Response.GetRange().FirstBytePos) / target.task.size;
		}
		else
		{
			target.task.progress = (float)downloaded / target.task.size;
		}

	}

	public override void DoBeforeLeaving()
	{


	}
	/// <summary>
	/// Holds the first and last byte positions of one part request, both inclusive.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 1)]
	public struct Range
    {
        internal Range(int firstBytePosition, int lastBytePosition)
        {
            this.FirstBytePos = firstBytePosition;
            this.LastBytePos = lastBytePosition;
        }

        public int FirstBytePos { get; private set; }
        public int LastBytePos { get; private set; }
    }
}
