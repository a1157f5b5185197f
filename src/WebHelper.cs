/*
 * Builds and sends BestHTTP requests and turns the answers into typed lists or raw byte fragments.
 * Five entry points, from wxreqAccessToken to getFreeUserApp, each read a URL and request type
 * from a WebConfig entry and attach a RequestBean as the request Tag before calling quickRequest.
 * quickRequest serializes the parameter object into a query string, form fields or a JSON body
 * according to RequestType. Its finish callback runs quickResponse, which parses the JSON reply
 * into a List of the wanted type and hands it to the caller's action. The remaining methods fetch
 * resources directly: one streams fragments, one sends a ranged HEAD request and one reports only
 * completion and progress.
 */
using BestHTTP;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System;
using System.Text;
using LitJson;
using BestHTTP.Decompression.Zlib;

public class WebHelper
{
    /// <summary>
    /// Chooses how quickRequest sends the parameter object: get appends it to the URL, post sends
    /// form fields and rawpost sends a JSON body.
    /// </summary>
    public enum RequestType
    {
        get,
        post,
        rawpost
    }

    //这个地方为什么用action，而不用delegate，因为作为参数传入使用。
    public static void wxreqAccessToken<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string url = WebConfig.wxreqAccessToken.rooturl;
        RequestType rt = WebConfig.wxreqAccessToken.reqType;

        // The bean becomes request.Tag, so the finished request still carries reqid. All five
        // entry points set errorPriority to exception and use T2 as the element type of the parsed
        // reply.
        RequestBean rb = new RequestBean();
        rb.errorPriority = ErrorPriority.exception;
        rb.reqid = reqid;

        quickRequest(param, rt, rb, url, onreponse);
    }

    public static void wxrefreshToken<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string url = WebConfig.wxrefreshToken.rooturl;
        RequestType rt = WebConfig.wxrefreshToken.reqType;

        RequestBean rb = new RequestBean();
        rb.errorPriority = ErrorPriority.exception;
        rb.reqid = reqid;

        quickRequest(param, rt, rb, url, onreponse);
    }

    public static void wxreqUserInfo<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string url = WebConfig.wxreqUserInfo.rooturl;
        RequestType rt = WebConfig.wxreqUserInfo.reqType;

        RequestBean rb = new RequestBean();
        rb.errorPriority = ErrorPriority.exception;
        rb.reqid = reqid;

        quickRequest(param, rt, rb, url, onreponse);
    }

    public static void getAllUserApp<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string url = WebConfig.getAllUserApp.rooturl;
        RequestType rt = WebConfig.getAllUserApp.reqType;

        RequestBean rb = new RequestBean();
        rb.errorPriority = ErrorPriority.exception;
        rb.reqid = reqid;

        quickRequest(param, rt, rb, url, onreponse);
    }
    public static void getFreeUserApp<T, T2>(string reqid, T param, Action<List<T2>> onreponse)
    {
        string url = WebConfig.getFreeUserApp.rooturl;
        RequestType rt = WebConfig.getFreeUserApp.reqType;

        RequestBean rb = new RequestBean();
        rb.errorPriority = ErrorPriority.exception;
        rb.reqid = reqid;

        quickRequest(param, rt, rb, url, onreponse);
    }

    /// <summary>
    /// T is the parameter object's type and T2 is the element type quickResponse parses into. param
    /// must not be null, because its runtime type is read by reflection.
    /// </summary>
    public static HTTPRequest quickRequest<T, T2>(T param, RequestType rqtype, System.Object tag, string urlstring, Action<List<T2>> onreponse)
    {
        OnRequestFinishedDelegate ofd = (req, resp) =>
        {
            quickResponse<T2>(req, resp, onreponse);
        };

        HTTPRequest request = null;
        Debug.Log(param.GetType());
        // Only public fields of param's runtime type are used; properties are not, so a parameter
        // class with only properties sends nothing.
        FieldInfo[] fis = param.GetType().GetFields();
        Debug.Log(fis.Length);
        switch (rqtype)
        {
            case RequestType.get:
                for (int i = 0; i < fis.Length; i++)
                {
                    // Pairs are appended as they are, so urlstring must already end in "?" or "&".
                    // For example, fields appid = 7 and code = "ab" turn "base?" into
                    // "base?appid=7&code=ab&", and a null field gives an empty value.
                    urlstring += fis[i].Name + "=" + fis[i].GetValue(param) + "&";
                }

                Debug.Log(urlstring);
                request = new HTTPRequest(new Uri(urlstring), ofd);
                break;
            case RequestType.post:
                request = new HTTPRequest(new Uri(urlstring), HTTPMethods.Post, ofd);
                for (int i = 0; i < fis.Length; i++)
                {
                    // Concatenating with string.Empty turns a null field into an empty form value
                    // instead of throwing.
                    request.AddField(fis[i].Name, fis[i].GetValue(param) + string.Empty);
                }
                break;
            case RequestType.rawpost:
                request = new HTTPRequest(new Uri(urlstring), HTTPMethods.Post, ofd);
                // Here fields are not sent one by one. LitJson serializes the whole object, and
                // its UTF-8 bytes become the request body.
                string rawstr = JsonMapper.ToJson(param);
                request.RawData = Encoding.GetEncoding("utf-8").GetBytes(rawstr);
                break;
        }
        // The tag travels with the request object that the finish callback receives.
        request.Tag = tag;
        Debug.Log("urlstring = " + urlstring);
        request.Send();
        return request;
    }

    /// <summary>
    /// Reads public properties of param's runtime type, which is always string here; its indexer
    /// takes an index and is left out.
    /// </summary>
    public static HTTPRequest quickRequest<T>(string param, RequestType rqtype, System.Object tag, string urlstring, Action<List<T>> onreponse)
    {
        OnRequestFinishedDelegate ofd = (req, resp) =>
        {
            quickResponse<T>(req, resp, onreponse);
        };


        HTTPRequest request = null;
        PropertyInfo[] pfs = Array.FindAll(param.GetType().GetProperties(), p => p.GetIndexParameters().Length == 0);
        switch (rqtype)
        {
            case RequestType.get:
                for (int i = 0; i < pfs.Length; i++)
                {
                    urlstring += pfs[i].Name + "=" + pfs[i].GetValue(param, null) + "&";
                }

                UnityEngine.Debug.Log(urlstring);
                request = new HTTPRequest(new Uri(urlstring), ofd);
                break;
            case RequestType.post:
                request = new HTTPRequest(new Uri(urlstring), HTTPMethods.Post, ofd);
                for (int i = 0; i < pfs.Length; i++)
                {
                    request.AddField(pfs[i].Name, pfs[i].GetValue(param, null).ToString());
                }
                break;
            case RequestType.rawpost:
                request = new HTTPRequest(new Uri(urlstring), HTTPMethods.Post, ofd);
                string rawstr = LitJson.JsonMapper.ToJson(param);
                request.RawData = Encoding.GetEncoding("utf-8").GetBytes(rawstr);
                break;
        }
        request.Tag = tag;
        request.Send();
        return request;
    }

    /// <summary>
    /// Always invokes onfinish, with an empty list when the request did not finish or the server
    /// answered an error status.
    /// </summary>
    public static void quickResponse<T>(HTTPRequest req, HTTPResponse resp, Action<List<T>> onfinish)
    {
        T item = default(T);
        List<T> rets = new List<T>();
        // resp is read only after the state check passes, because a request that did not finish
        // may have no response.
        if (req.State == HTTPRequestStates.Finished && resp.IsSuccess)
        {
            Debug.Log("resp data" + resp.DataAsText);

            string json = Encoding.GetEncoding("utf-8").GetString(resp.Data);

            JsonData jd = JsonMapper.ToObject(json);

            JsonData jdatas = null;
            // The payload is taken from "data" first, then from "datas", and otherwise the whole
            // reply is used. For example, {"data":[{…},{…}]} yields two items and {"datas":{…}}
            // yields one.
            if (jd.IsObject && ((IDictionary)jd).Contains("data"))
            {
                jdatas = jd["data"];
            }
            else if (jd.IsObject && ((IDictionary)jd).Contains("datas"))
            {
                jdatas = jd["datas"];
            }
            else
            {
                jdatas = jd;
            }
            // Each array element is re-serialized and mapped to T on its own, while a non-array
            // value becomes a one-item list.
            if (jdatas.IsArray)
            {
                jdatas.SetJsonType(JsonType.Array);
                foreach (JsonData x in (IEnumerable)jdatas)
                {
                    item = JsonMapper.ToObject<T>(x.ToJson());
                    rets.Add(item);
                }
            }
            else
            {
                item = JsonMapper.ToObject<T>(jdatas.ToJson());
                rets.Add(item);
            }
        }
        else
        {
            Debug.Log(req.State);
        }
        Debug.Log("request finish");
        onfinish.Invoke(rets);
    }
    public static HTTPRequest quickGetHttpStreamingRes(string url, RequestBean rb, Action<List<byte[]>> onGetRes,Action onfinish)
    {
        HTTPRequest request;
        request = new HTTPRequest(new Uri(url), (req, resp) =>{
        // Reading the fragments takes them from the response, so they are handed to onGetRes; a
        // request that failed has no response.
        List<byte[]> fragments = resp != null ? resp.GetStreamedFragments() : null;
        string error = string.Empty;
        // With UseStreaming set, this callback is reached in the Processing state as fragments
        // arrive and once more when Finished. Each time, the fragments read above go to onGetRes.
        switch (req.State)
        {
            case HTTPRequestStates.Processing:
                // These status and header checks only log; a 416 or "accept-ranges: none" does not
                // stop fragments from being passed on.
                if (resp.StatusCode == 416)
                {//断电后重新请求，返回这个状态码，超出请求范围,拆分视频的时候多次加载带上range也会有416问题
                    Debug.Log("416");
                }

                if (resp.StatusCode == 200)
                {
                    Debug.Log("200");
                }

                if (resp.HasHeaderWithValue("accept-ranges", "none"))
                {
                    Debug.Log("accept -ragnes");
                }
                onGetRes(fragments);
                break;
            case HTTPRequestStates.Finished:
                if (resp.IsSuccess)
                {
                    onGetRes(fragments);
                    // onfinish runs only when the response reports that streaming is complete; a
                    // success without that flag only delivers fragments.
                    if (resp.IsStreamingFinished)
                    {
                        request = null;
                        Debug.Log("finish isstreamingfinished");
                        onfinish();
                    }
                }
                else
                {
                    // An error status is only logged, and neither onGetRes nor onfinish is called;
                    // the default branch behaves the same for failed requests.
                    error = string.Format("Request finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        resp.StatusCode,
                        resp.Message,
                        resp.DataAsText
                        );
                    Debug.LogWarning(error);
                }
                break;
            default:
                Debug.LogWarning("http连接失败");
                break;
        }
       });
        // Fragments are sized by STREAM_RES_MINSIZE, and the cache is disabled so the bytes come
        // from the server rather than BestHTTP's cache.
        request.UseStreaming = true;
        request.StreamFragmentSize = WebConfig.STREAM_RES_MINSIZE;
        request.DisableCache = true;
        request.Send();
        return request;
    }

    public static HTTPRequest quickGetHttpRangeRes(string url,string id, Action<HTTPRequest, HTTPResponse> DownloadCallback)
    {
        // A HEAD request returns headers only, so the callback sees the status and headers the
        // server gives for the range set below.
        HTTPRequest request = new HTTPRequest(new Uri(url), HTTPMethods.Head, (r, resp) =>
        {
            DownloadCallback(r, resp);
        });

        int begin = 0;
        // HTTP range ends are inclusive, so this asks for bytes 0 through STREAM_RES_MINSIZE, one
        // more byte than STREAM_RES_MINSIZE.
        request.SetRangeHeader(begin, begin + WebConfig.STREAM_RES_MINSIZE);
        request.DisableCache = true;
        request.Send();
        return request;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    public static HTTPRequest quickGetHttpRes(string url, OnDownloadProgressDelegate onProgress, Action onfinish)
    {
        HTTPRequest Request;
        Uri uri = new Uri(url);
            // onfinish runs on any outcome and receives neither request nor response, so it cannot
            // tell success from failure.
            Request = new HTTPRequest(uri, (req, resp) =>
            {
                onfinish();
            });
          Debug.Log(uri.AbsoluteUri);
        Request.DisableCache = true;
        Request.Send();
        Request.OnProgress = onProgress;
        Request.Timeout = TimeSpan.FromSeconds(20);
        return Request;
    }
}
