/*
 * Sends usage counters and per-user app data to web endpoints, and stores failed sends so they can
 * be sent again later. Every network step runs as a coroutine started through
 * ObsavelBehaviourTools. Each step uses a BestHTTP request and reads the JSON reply with LitJson,
 * counting it as success only when errno is 0. Failed or rejected count and user-info uploads are
 * stored as CountBean rows through saveCache, and uploadSaveCountInfo resends them, deleting each
 * row once the server accepts it. The user-info upload depends on state left by other calls:
 * getAppUserInfo fills appUserInfoBean, countUsedTime sets the minutes to add, and
 * countUserProgress may supply a newer progress string.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BestHTTP;
using LitJson;
using UnityEngine;

public class CountManager
{
    /// <summary>
    /// Completion callback; the methods here pass an empty string or null for success and an error
    /// text otherwise.
    /// </summary>
    public delegate void onEvent(string msg);

    /// <summary>
    /// Single shared instance, created lazily by Instance and cleared by Exit.
    /// </summary>
    private static CountManager g_this;
    private static readonly object padlock = new object();
    /// <summary>
    /// Whole minutes computed by countUsedTime; _updateAppUserInfo adds them to the usedTime the
    /// server returned.
    /// </summary>
    private int usedtime;

    /// <summary>
    /// Filled field by field from the getAppUserInfo reply; fields missing from a reply keep their
    /// earlier values.
    /// </summary>
    ResponseBean.GetAppInfoBean appUserInfoBean = new ResponseBean.GetAppInfoBean();

    /// <summary>
    /// Progress text read from temp.txt; while it is empty, the progress stored on the server is
    /// sent back instead.
    /// </summary>
    string curAppProgress = string.Empty;

    /// <summary>
    /// Read once when the instance is built, so a later change to WebConfig.uploadLogFile is not
    /// seen until Exit runs and Instance builds a new object.
    /// </summary>
    string updatelogurl = WebConfig.uploadLogFile.rooturl;

    private CountManager()
    {
    }

    /// <summary>
    /// Clearing g_this makes the next Instance access build a fresh object, so every field above
    /// starts over.
    /// </summary>
    public static void Exit()
    {
        g_this.Destory();
        g_this = null;
    }

    /// <summary>
    /// Creates the instance on first access and returns that same object until Exit clears it.
    /// </summary>
    public static CountManager Instance
    {
        get
        {
            if (g_this == null)
            {
                lock (padlock)
                {
                    g_this = new CountManager();
                }
            }
            return g_this;
        }
    }

    public ResponseBean.GetAppInfoBean AppUserInfoBean
    {
        get { return appUserInfoBean; }
        set { appUserInfoBean = value; }
    }

    private void Destory()
    {
    }

    /// <summary>
    /// Reports one download of bookmodel's app. The request runs later in a coroutine, and onfinish
    /// receives the request's exception text or an empty string.
    /// </summary>
    public void updateAppDownloadCount(SubAppBean bookmodel, CountManager.onEvent onfinish)
    {

        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_updateAppDownloadCount(bookmodel, onfinish));
    }

    IEnumerator _updateAppDownloadCount(SubAppBean bookmodel, CountManager.onEvent onfinish)
    {
        // Request type 0: the query string is appended to the URL, and this same url and param
        // pair is what gets cached for replay.
        string url = WebConfig.updateAppDownloadCount.rooturl;
        string param = "mid=" + ExtConfig.APPID + "&cid=" + bookmodel.appid + "&deviceId=" + SystemInfo.deviceUniqueIdentifier + "&device=" + Config.DEVICE;
        Debug.Log(url + param);
        HTTPRequest request = new HTTPRequest(new Uri(url + param));
        request.IsCookiesEnabled = false;

        request.Send();

        yield return request;
        Debug.Log("update count = " + (request.Response != null ? request.Response.DataAsText : string.Empty));



        // A request that did not finish, for example after a timeout or a connection failure, is
        // cached with a fixed error text so that uploadSaveCountInfo can resend it.
        if (request.State != HTTPRequestStates.Finished)
        {
            CountBean cb = new CountBean();
            // The tag is a prefix plus the seconds since the Unix epoch, fractional part included,
            // e.g. the prefix followed by 1234567.25.
            cb.tag = "uploadAppDownloadCount" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
            cb.url = url;
            cb.paramsstr = param;
            cb.requesttype = 0;
            cb.errormsg = "connect error";
            saveCache(cb);
        }
        else
        {
            try
            {
                JsonData json = JsonMapper.ToObject(request.Response.DataAsText);
                // Only a reply that has errno is judged; a reply without it is neither logged as
                // success nor cached.
                if (((IDictionary)json).Contains("errno"))
                {
                    int errno = (int)json["errno"];
                    if (errno == 0)
                    {
                        Debug.Log("success");
                    }
                    else
                    {
                        // A rejection is cached only when the server sent errmsg; a nonzero errno
                        // without errmsg is dropped.
                        if (((IDictionary)json).Contains("errmsg"))
                        {
                            CountBean cb = new CountBean();
                            cb.tag = "uploadAppDownloadCount" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                            cb.url = url;
                            cb.paramsstr = param;
                            cb.requesttype = 0;
                            cb.errormsg = (string)json["errmsg"];
                            saveCache(cb);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A reply that is not JSON, or whose errno or errmsg has another type, ends up
                // here and is only logged, not cached.
                Debug.Log(e.Message);
            }
        }
        // onfinish runs on every path, but only a transport exception reaches it; server
        // rejections show up only in the cache.
        if (request.Exception != null)
        {
            onfinish.Invoke(request.Exception.Message);
        }
        else
        {
            onfinish.Invoke(string.Empty);
        }
    }

    /// <summary>
    /// Its signature matches onEvent, so it can be passed in as a callback. A non-empty error from
    /// the step before is logged and nothing is counted.
    /// </summary>
    public void updateShareVideoCount(string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log(error);
            return;
        }
        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_updateShareVideoCount());
    }

    IEnumerator _updateShareVideoCount()
    {
        string url = WebConfig.updateShareVCount.rooturl;
        // Same endpoint as the image share count; type=1 marks a video share and cid is left
        // empty.
        string param = "mid=" + ExtConfig.APPID + "&cid=&type=1" + "&deviceId=" + SystemInfo.deviceUniqueIdentifier + "&device=" + Config.DEVICE;
        Debug.Log(url + param);
        HTTPRequest request = new HTTPRequest(new Uri(url + param));
        request.IsCookiesEnabled = false;

        request.Send();
        yield return request;
        

        if (request.State != HTTPRequestStates.Finished)
        {
            CountBean cb = new CountBean();
            cb.tag = "uploadShareVideoCount" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
            cb.url = url;
            cb.paramsstr = param;
            cb.requesttype = 0;
            // Unlike the download count, the stored error is the exception text or, when there is
            // none, the name of the request state.
            cb.errormsg = request.Exception != null ? request.Exception.Message : request.State.ToString();
            saveCache(cb);
        }
        else
        {
            try
            {
                JsonData json = JsonMapper.ToObject(request.Response.DataAsText);
                if (((IDictionary)json).Contains("errno"))
                {
                    int errno = (int)json["errno"];
                    if (errno == 0)
                    {
                        Debug.Log("success");
                    }
                    else
                    {
                        if (((IDictionary)json).Contains("errmsg"))
                        {
                            CountBean cb = new CountBean();
                            cb.tag = "uploadAppDownloadCount" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                            cb.url = url;
                            cb.paramsstr = param;
                            cb.requesttype = 0;
                            cb.errormsg = (string)json["errmsg"];
                            saveCache(cb);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }
    /// <summary>
    /// Image counterpart of updateShareVideoCount: the same guard on error, then a coroutine that
    /// sends type=0 to the same endpoint.
    /// </summary>
    public void updateShareImgCount(string error)
    {
        if (!string.IsNullOrEmpty(error))
        {
            Debug.Log(error);
            return;
        }
        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_updateShareImgCount());
    }

    IEnumerator _updateShareImgCount()
    {
        string url = WebConfig.updateShareVCount.rooturl;
        string param = "mid=" + ExtConfig.APPID + "&cid=&type=0"+ "&deviceId=" + SystemInfo.deviceUniqueIdentifier + "&device=" + Config.DEVICE;
        Debug.Log(url + param);
        HTTPRequest request = new HTTPRequest(new Uri(url + param));
        request.IsCookiesEnabled = false;

        request.Send();
        yield return request;


        if (request.State != HTTPRequestStates.Finished)
        {
            CountBean cb = new CountBean();
            cb.tag = "uploadShareImgCount" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
            cb.url = url;
            cb.paramsstr = param;
            cb.requesttype = 0;
            cb.errormsg = request.Exception != null ? request.Exception.Message : request.State.ToString();
            saveCache(cb);
        }
        else
        {
            try
            {
                JsonData json = JsonMapper.ToObject(request.Response.DataAsText);
                if (((IDictionary)json).Contains("errno"))
                {
                    int errno = (int)json["errno"];
                    if (errno == 0)
                    {
                        Debug.Log("success");
                    }
                    else
                    {
                        if (((IDictionary)json).Contains("errmsg"))
                        {
                            CountBean cb = new CountBean();
                            cb.tag = "uploadAppDownloadCount" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                            cb.url = url;
                            cb.paramsstr = param;
                            cb.requesttype = 0;
                            cb.errormsg = (string)json["errmsg"];
                            saveCache(cb);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// Stores the time elapsed since curtime, a Time.time value, as whole minutes, at least 1. For
    /// example, 90.5 s rounds up to 91 s and 91 / 60 gives 1; 45 s gives 0, which is raised to 1;
    /// 150 s gives 2.
    /// </summary>
    public void countUsedTime(float curtime)
    {
        usedtime = (int)Math.Ceiling(Time.time - curtime);
        // Integer division drops the partial minute left after the seconds were rounded up.
        usedtime = usedtime / 60;

        if (usedtime == 0)
        {
            usedtime = 1;
        }
    }

    /// <summary>
    /// onfinish runs whether or not the progress file could be read.
    /// </summary>
    public void countUserProgress(Action onfinish)
    {
        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_loadproress(onfinish));
    }

    IEnumerator _loadproress(Action onfinish)
    {
        yield return new WaitForSeconds(1);

        string txturl = Config.CACHE_PATH + "/" + Config.PlatformPacketid(string.Empty) + "/temp.txt";
        txturl = "file:///" + txturl;
        Debug.Log(txturl);
        WWW www = new WWW(txturl);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            Debug.Log("读取progress文件成功" + www.text);

            // Line breaks and spaces at either end are removed, so only the file's text is stored
            // as progress.
            string progress = www.text.Trim(new char[] { '\r', '\n', ' ' });

            curAppProgress = progress;
            onfinish();
        }
        else
        {
            // On a read error curAppProgress keeps its previous value.
            onfinish();
            Debug.Log("读取progress文件失败");
        }
    }

    /// <summary>
    /// Loads this user's stored data for the app into appUserInfoBean; onfinish gets null on
    /// success or an error text otherwise.
    /// </summary>
    public void getAppUserInfo(CountManager.onEvent onfinish)
    {
        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_getAppUserInfo(onfinish));
    }
    IEnumerator _getAppUserInfo(CountManager.onEvent onfinish)
    {

        string url = WebConfig.getAppUserInfo.rooturl;

        RequestBean.GetAppUserInfoBean appinfo = new RequestBean.GetAppUserInfoBean();
        appinfo.mid = ExtConfig.APPID;
        // Needs a UserInfoBean stored under "userbean"; its unionid identifies the user to the
        // server.
        DataBase data = new DataBase("userbean");
        UserInfoBean userinfo = data.Value as UserInfoBean; 
        appinfo.union_id = userinfo.unionid;
        appinfo.cid = string.Empty;

        string json = JsonMapper.ToJson(appinfo);
        Debug.Log(url + json);
        HTTPRequest request = new HTTPRequest(new Uri(url));
        request.IsCookiesEnabled = false;
        // The JSON request is sent as a UTF-8 raw body rather than as URL parameters.
        request.RawData = Encoding.GetEncoding("utf-8").GetBytes(json);

        request.Send();
        yield return request;
        // A request that did not finish reports the exception text, or the request state name when
        // there is no exception; nothing is cached here.
        if (request.State != HTTPRequestStates.Finished)
        {
            onfinish(request.Exception != null ? request.Exception.Message : request.State.ToString());
        }
        else
        {
            try
            {
                JsonData response = JsonMapper.ToObject(request.Response.DataAsText);
                if (((IDictionary)response).Contains("errno"))
                {
                    int errno = (int)response["errno"];

                    // onfinish is called only in these cases: errno is 0 and data is present,
                    // errmsg comes with a nonzero errno, the request did not finish, or an
                    // exception was thrown. Any other reply leaves the callback uncalled.
                    if (errno == 0)
                    {
                        if (((IDictionary)response).Contains("data"))
                        {
                            JsonData appdata = response["data"];
                            // An empty data object is treated as no stored record for this user.
                            if (appdata.Count == 0)
                            {
                                onfinish("data is empty");
                            }
                            else
                            {
                                // Each field is copied only when present and is cast to string, so
                                // a non-string value in the reply throws and goes to the catch
                                // below.
                                if (((IDictionary)appdata).Contains("openId"))
                                {
                                    appUserInfoBean.openId = (string)appdata["openId"];
                                }
                                if (((IDictionary)appdata).Contains("activateTime"))
                                {
                                    appUserInfoBean.activateTime = (string)appdata["activateTime"];
                                }
                                if (((IDictionary)appdata).Contains("lastUseTime"))
                                {
                                    appUserInfoBean.lastUseTime = (string)appdata["lastUseTime"];
                                }
                                if (((IDictionary)appdata).Contains("usedTime"))
                                {
                                    appUserInfoBean.usedTime = (string)appdata["usedTime"];
                                }
                                if (((IDictionary)appdata).Contains("useProgress"))
                                {
                                    appUserInfoBean.useProgress = (string)appdata["useProgress"];
                                }
                                if (((IDictionary)appdata).Contains("percent"))
                                {
                                    appUserInfoBean.percent = (string)appdata["percent"];
                                }
                                if (((IDictionary)appdata).Contains("other"))
                                {
                                    appUserInfoBean.other = (string)appdata["other"];
                                }

                                onfinish(null);
                            }
                        }
                    }
                    else
                    {
                        if (((IDictionary)response).Contains("errmsg"))
                        {
                            Debug.Log((string)response["errmsg"]);
                            onfinish((string)response["errmsg"]);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                onfinish(e.Message);
            }
        }
    }

    /// <summary>
    /// Sends the stored user record back with time and progress updated. Call getAppUserInfo first
    /// so that appUserInfoBean.usedTime holds a number.
    /// </summary>
    public void updateAppUserInfo()
    {
        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_updateAppUserInfo());
    }

    IEnumerator _updateAppUserInfo() {

        string url = WebConfig.updateAppUserInfo.rooturl;

        RequestBean.UploadAppUserInfoBean appinfo = new RequestBean.UploadAppUserInfoBean();
        appinfo.mid = ExtConfig.APPID;
        DataBase data = new DataBase("userbean");
        UserInfoBean userinfo = data.Value as UserInfoBean; 
        appinfo.unionId = userinfo.unionid;
        appinfo.cid = string.Empty;
        appinfo.openId = appUserInfoBean.openId;
        // Adds this session's minutes to the server total: usedTime "30" with usedtime 2 sends
        // "32". A null or non-numeric usedTime makes long.Parse throw before any request is sent.
        appinfo.usedTime = (long.Parse(appUserInfoBean.usedTime) + usedtime).ToString();
        // Progress read by countUserProgress takes priority; otherwise the value fetched by
        // getAppUserInfo is sent back unchanged.
        appinfo.useProgress = string.IsNullOrEmpty(curAppProgress) ? appUserInfoBean.useProgress : curAppProgress;
        appinfo.other = appUserInfoBean.other;

        string json = JsonMapper.ToJson(appinfo);
        Debug.Log(url + json);

        HTTPRequest request = new HTTPRequest(new Uri(url));
        request.RawData = Encoding.GetEncoding("utf-8").GetBytes(json);
        request.IsCookiesEnabled = false;
        request.Send();
        yield return request;
        if (request.State != HTTPRequestStates.Finished)
        {
            CountBean cb = new CountBean();
            cb.tag = "uploadAppUserInfo" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
            cb.url = url;
            cb.paramsstr = json;
            // Type 1 means the cached paramsstr is the JSON body, so a replay sends it as raw data
            // instead of appending it to the URL.
            cb.requesttype = 1;
            cb.errormsg = request.Exception != null ? request.Exception.Message : request.State.ToString();
            saveCache(cb);
        }
        else
        {
            try
            {
                JsonData response = JsonMapper.ToObject(request.Response.DataAsText);
                if (((IDictionary)response).Contains("errno"))
                {
                    int errno = (int)response["errno"];

                    if (errno == 0)
                    {
                        Debug.Log("success");
                    }
                    else
                    {
                        if (((IDictionary)response).Contains("errmsg"))
                        {
                            Debug.Log(response["errmsg"]);
                            CountBean cb = new CountBean();
                            cb.tag = "uploadAppUserInfo" + (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds;
                            cb.url = url;
                            cb.paramsstr = json;
                            cb.requesttype = 1;
                            cb.errormsg = (string)response["errmsg"];
                            saveCache(cb);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// Stores one failed upload; the row stays until _uploadSaveCountInfo gets errno 0 for it.
    /// </summary>
    public void saveCache(CountBean cb)
    {
        DBHelper.saveCountCache(cb);
    }

    /// <summary>
    /// Replays every cached upload at once, starting one coroutine per row without waiting for the
    /// previous one to finish.
    /// </summary>
    public void uploadSaveCountInfo()
    {
        List<CountBean> cachelist = DBHelper.getAllCountCache();

        foreach (CountBean cb in cachelist) {
            ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_uploadSaveCountInfo(cb));
        }
    }

    IEnumerator _uploadSaveCountInfo(CountBean cb) {

        HTTPRequest request = null;

        // requesttype chooses how the stored pair is rebuilt: 0 joins url and paramsstr into one
        // URL, and 1 sends paramsstr as the UTF-8 body.
        switch (cb.requesttype) { 
            case 0:
                request = new HTTPRequest(new Uri(cb.url + cb.paramsstr));
                break;
            case 1:
                request = new HTTPRequest(new Uri(cb.url));
                request.RawData = Encoding.GetEncoding("utf-8").GetBytes(cb.paramsstr);
                break; 
        }

        request.IsCookiesEnabled = false;
        request.Send();
        yield return request;
        // A failed replay is only logged, so the row stays cached for the next call.
        if (request.State != HTTPRequestStates.Finished)
        {
            Debug.Log("update count faild = " + (request.Exception != null ? request.Exception.Message : request.State.ToString()));
        }
        else
        {
            try
            {
                JsonData response = JsonMapper.ToObject(request.Response.DataAsText);
                if (((IDictionary)response).Contains("errno"))
                {
                    int errno = (int)response["errno"];

                    if (errno == 0)
                    {
                        // The row is removed only after the server accepts it, so a replay can be
                        // retried until that happens.
                        DBHelper.DelCountCache(cb);
                    }
                    else
                    {
                        if (((IDictionary)response).Contains("errmsg"))
                        {
                            Debug.Log("upadta count faild" + response["errmsg"].ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }

    /// <summary>
    /// Reads the file at path, uploads it, and once the upload is accepted records it against the
    /// user through saveUpdatelog.
    /// </summary>
    public void uploadLogFile(string path)
    {
        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_uploadLogFile(path));
    }

    IEnumerator _uploadLogFile(string path)
    {

        string filepath = "file:///" + path;
        WWW logwww = new WWW(filepath);

        yield return logwww;
        if (logwww.error == null)
        {
            HTTPRequest request = new HTTPRequest(new Uri(updatelogurl));
            // The bytes are sent in a form field named "file".
            request.AddBinaryData("file", logwww.bytes);
            request.IsCookiesEnabled = false;
            request.Send();
            yield return request;
            if (request.State != HTTPRequestStates.Finished)
            {
                Debug.Log("update log faild = " + (request.Exception != null ? request.Exception.Message : request.State.ToString()));
            }
            else
            {
                try
                {
                    JsonData response = JsonMapper.ToObject(request.Response.DataAsText);

                    if (((IDictionary)response).Contains("errno"))
                    {
                        int errno = (int)response["errno"];

                        if (errno == 0)
                        {
                            // id, size and md5 are copied only when present; the follow-up save
                            // request uses only id.
                            ResponseBean.UploadLogFileBean logfilebean = new ResponseBean.UploadLogFileBean();

                            if (((IDictionary)response).Contains("id"))
                            {
                                Debug.Log("upadta log id" + response["id"].ToString());
                                logfilebean.id = (int)response["id"];
                            }
                            if (((IDictionary)response).Contains("size"))
                            {
                                Debug.Log("upadta log size" + response["size"].ToString());
                                logfilebean.size = (int)response["size"];
                            }
                            if (((IDictionary)response).Contains("md5"))
                            {
                                Debug.Log("upadta log md5" + response["md5"].ToString());
                                logfilebean.md5 = response["md5"].ToString();
                            }

                            // Chained only on errno 0, so a rejected upload never creates a log
                            // record.
                            saveUpdatelog(logfilebean);
                        }
                        else
                        {
                            if (((IDictionary)response).Contains("errmsg"))
                            {
                                Debug.Log("upadta log faild" + response["errmsg"].ToString());
                                Debug.Log(updatelogurl);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message);
                }
            }
        }
        else
        {
            Debug.Log("load log faild = " + logwww.error);
        }
    }

    /// <summary>
    /// Links an uploaded log file to the current user by sending mid, union_id and the file id.
    /// </summary>
    public void saveUpdatelog(ResponseBean.UploadLogFileBean upb)
    {
        ObsavelBehaviourTools.getInstance().QuickStartCoroutine(_saveUpdatelog(upb));
    }

    IEnumerator _saveUpdatelog(ResponseBean.UploadLogFileBean upb)
    {

        RequestBean.SaveLogBean sb = new RequestBean.SaveLogBean();
        sb.mid = ExtConfig.APPID;
        DataBase data = new DataBase("userbean");
        UserInfoBean userinfo = data.Value as UserInfoBean; 

        sb.union_id = userinfo.unionid;
        Debug.Log("sb.union_id = " + sb.mid);
        // Appending an empty string turns the numeric id into text, e.g. 57 becomes "57".
        sb.file_id = upb.id + string.Empty;
        string json = JsonMapper.ToJson(sb);
        Debug.Log(json);

        HTTPRequest request = new HTTPRequest(new Uri(WebConfig.saveUpdateLog.rooturl));
        request.RawData = Encoding.GetEncoding("utf-8").GetBytes(json);
        request.IsCookiesEnabled = false;
        request.Send();
        yield return request;
        // Failures here are only logged; unlike the count uploads, this request is not cached for
        // replay.
        if (request.State != HTTPRequestStates.Finished)
        {
            Debug.Log("save update log faild = " + (request.Exception != null ? request.Exception.Message : request.State.ToString()));
        }
        else
        {
            try
            {
                JsonData jd = JsonMapper.ToObject(request.Response.DataAsText);
                if (((IDictionary)jd).Contains("errno"))
                {
                    int errno = (int)jd["errno"];

                    if (errno == 0)
                    {
                        Debug.Log("upadta save log success");
                    }
                    else
                    {
                        if (((IDictionary)jd).Contains("errmsg"))
                        {
                            Debug.Log("upadta log faild" + jd["errmsg"].ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
            }
        }
    }
}
