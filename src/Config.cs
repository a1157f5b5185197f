/*
 * Builds the local paths and remote URLs used for packets. Each one is keyed by the appid joined
 * with "_" and DEVICE, under the vercache folder in persistent data. It also rewrites version
 * segments in URLs and wraps the platform checks for free storage and network state.
 */
using UnityEngine;
using System.IO;

public class Config
{
    public static string PlatformPacketid(string appid)
    {
        // For example, appid "abc" becomes "abc_android".
        return appid + "_" + DEVICE;
    }

    public static string urlToGroupUrlBase(string url, string appid)
    {
        return Path.Combine(url, appid + "_" + DEVICE);
    }

    public static string packetidToConfig(string appid)
    {
        return appid + "_" + CONFIG;
    }

    public static string packetidToTempPath(string appid)
    {
        // Ends with a slash so that file names can be appended directly.
        return TEMP_PATH + appid + "_" + DEVICE + "/";
    }

    public static string packetidToCachePath(string appid)
    {
        return CACHE_PATH + appid + "_" + DEVICE + "/";
    }

    public static string packetidToConfigPath(string appid)
    {
        return CACHE_PATH + appid + "_" + DEVICE + "/subapp_config.json";
    }

    public static string packetidToVerInfoPath(string appid)
    {
        // A sibling file next to the packet folder, not inside it: "<cache>abc_android.ver.txt".
        return CACHE_PATH + appid + "_" + DEVICE + ".ver.txt";
    }

    public static string packetidToListInfoPath(string appid)
    {
        return CACHE_PATH + appid + "_" + DEVICE + ".listfile.txt";
    }

    public static string appidToSceneFile(string appid)
    {
        return CACHE_PATH + appid + "_" + DEVICE + "/scene.unity3d";
    }

    public static string appidToHotfixFile(string appid)
    {
        return CACHE_PATH + appid + "_" + DEVICE + "/xlua.bundle";
    }

    public static string baseURLToUpdateURL(string url)
    {
        // Replace changes every "vercache" in the URL, not only the first.
        return url.Replace("vercache", "update_vercache");
    }

    public static string baseURLToNewestURL(string url)
    {

        // When VERSION is empty or "1", the URL is returned unchanged.
        if (!string.IsNullOrEmpty(ExtConfig.VERSION) && !ExtConfig.VERSION.Equals("1"))
        {
            if (url.Contains("vercache_"))
            {
                string before = url.Substring(0, url.LastIndexOf("vercache_"));
                string after = url.Substring(url.LastIndexOf("vercache_"));
                Debug.Log(before);
                int appendindex = after.IndexOf('/');
                if (appendindex >= 0)
                {
                    after = after.Substring(appendindex);
                }
                else
                {
                    after = string.Empty;
                }

                string newstr = before + "vercache_" + ExtConfig.VERSION + after;
                Debug.Log("newstr = " + newstr);
                return newstr;
            }
            else
            {
                return url.Replace("vercache", "vercache_" + ExtConfig.VERSION);
            }
        }
        else
        {
            return url;
        }
    }

    public static string PlatformStreamingAssetPath(string custompath)
    {
        // Path.Combine is used on every platform; the log text is a constant.
        string filePath = Path.Combine(Application.streamingAssetsPath, custompath);


        Debug.Log("UNITY_ANDROID");


        return filePath;
    }

    /// <summary>
    /// 判断能否足够存储下下载文件
    /// </summary>
    /// <param name="filelength">byte</param>
    /// <returns></returns>
    public static bool hasEnoughMemory(long filelength)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // Only Android checks free space; all other platforms report enough.
            return AndroidHelper.hasEnoughMemory(CACHE_PATH, filelength);
        }
        else
        {
            return true;
        }
    }

    public static int getNetState()
    {

        // Calls the Android helper whatever the platform is.
        return AndroidHelper.GetNetState();
    }

    public static string DEVICE = "android";
    public static string CONFIG = "config";
    /// <summary>
    /// Static initializers read persistentDataPath the first time Config is touched.
    /// </summary>
    public static string CACHE_PATH = Application.persistentDataPath + "/vercache/";
    public static string CACHE_ROOTPATH = Application.persistentDataPath;
    public static string RESCACHE_PATH = Application.persistentDataPath + "/res_cache/";
    public static string TEMP_PATH = Application.persistentDataPath + "/vercache_temp/";

}
