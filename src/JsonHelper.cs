/*
 * Reads and writes, with LitJson, the JSON files behind app and build settings. getStringsByAppid
 * and ReadPacketResConfig read per-app data. The save methods write a freshly built WebConfig,
 * ExtConfig or TipString.TipsBean as UTF-8 into BuildSupport, and the load methods parse such text
 * back, with loadErrorStrConfigJSON storing its result in TipString.errors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

public class JsonHelper
{
    /// <summary>
    /// Looks up the requested keys in the cached JSON for appid and passes the callback a
    /// dictionary of the keys found. The callback gets null when the file is absent or when reading
    /// or parsing throws.
    /// </summary>
    public static void getStringsByAppid(string appid, string[] datas, readJsonFinish onfinsh)
    {
        string pid = Config.PlatformPacketid(appid);
        // CACHE_PATH is joined to the packet id with no separator added here.
        string path = Config.CACHE_PATH + pid + "/" + appid + ".json";
        try
        {
            if (File.Exists(path))
            {
                string text = string.Empty;
                using (FileStream fs = File.OpenRead(path))
                {
                    byte[] bytes = new byte[fs.Length];
                    fs.Read(bytes, 0, bytes.Length);
                    text = System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                }

                JsonData json = JsonMapper.ToObject(text);

                Dictionary<string, string> dic = new Dictionary<string, string>();

                foreach (string d in datas)
                {
                    if (((IDictionary)json).Contains(d))
                    {
                        // Values are cast to string, so a non-string value throws and the callback
                        // receives null instead of a partial dictionary.
                        dic[d] = (string) json[d];
                    }
                    else
                    {
                        // A missing key is only logged and left out, so callers must check the
                        // dictionary for each key.
                        Debug.Log("error json not find this appname---" + pid);
                    }
                }
                onfinsh.Invoke(dic);
            }
            else
            {
                onfinsh.Invoke(null);
                Debug.LogWarning("JSON flie not find =" + path);
            }
        }
        catch (Exception)
        {
            onfinsh.Invoke(null);
        }
    }

    /// <summary>
    /// Fills and returns the config passed in; maxver and minver go through int.Parse, so
    /// non-integer text in either throws to the caller.
    /// </summary>
    public static PacketResConfig ReadPacketResConfig(string text, PacketResConfig config)
    {
        Debug.Log("text = " + text);
        JsonData json = JsonMapper.ToObject(text);
        config.packetid = json["appid"].ToString();
        config.packetname = json["appname"].ToString();
        config.scenetemplate = json["template"].ToString();
        config.packeticonpath = json["icon"].ToString();
        config.maxver = int.Parse(json["maxver"].ToString());
        config.minver = int.Parse(json["minver"].ToString());
        return config;
    }
    
    public static void saveHttpConfigToJson()
    {
        // The path is relative, so it resolves against the process's working directory;
        // File.Create replaces any existing file.
        string path = "BuildSupport/httpconfig.json";
        string json = "";

        WebConfig c = new WebConfig();

        json += JsonMapper.ToJson(c);

        using (FileStream fs = File.Create(path))
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
            fs.Write(bytes, 0, bytes.Length);
        }
    }
    public static void saveExtConfigToJson()
    {
        string path = "BuildSupport/extconfig.json";
        string json = "";

        ExtConfig c = new ExtConfig();

        json += JsonMapper.ToJson(c);

        using (FileStream fs = File.Create(path))
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
            fs.Write(bytes, 0, bytes.Length);
        }
    }
    public static void saveErrorStrToJson()
    {
        string json = JsonMapper.ToJson(new TipString.TipsBean());

        string path = "BuildSupport/errorstr.json";

        using (FileStream fs = File.Create(path))
        {
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(json);
            fs.Write(bytes, 0, bytes.Length);
        }
    }

    public static void loadExtConfigJSON(string text)
    {
        Debug.Log("text = " + text);
        JsonMapper.ToObject<ExtConfig>(text);
    }
    public static void loadHttpConfigJSON(string text)
    {
        Debug.Log("text = " + text);
        JsonMapper.ToObject<WebConfig>(text);       

    }
    public static void loadErrorStrConfigJSON(string text)
    {
        Debug.Log("text = " + text);
        // Of the three loaders, only this one keeps its parsed result, storing it in the static
        // TipString.errors.
        TipString.errors = JsonMapper.ToObject<TipString.TipsBean>(text);
    }
}
