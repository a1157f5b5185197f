/*
 * Parses key:value text from the inherited data into sub-app config fields, and SubAppReleaseInfo
 * does the same for release details. Each line is matched against fixed keys, and a matching line
 * sets its field, with later lines overwriting earlier ones.
 */
using UnityEngine;

public class SubAppConfigInfo : ConfigInfo
{
    public string[] previewImageUrls;
    public SubAppConfigInfo()
        : base() { }
    public override void handleText()
    {
        // Data that is not a string, or that is empty, leaves every field unchanged.
        string context = data as string;
        if (string.IsNullOrEmpty(context))
            return;
        // Lines are split on \n and \r with empties dropped, so CRLF text yields no blank lines.
        string[] txts = context.Split(new string[] { "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string item in txts)
        {
            // Keys must start the line; the value is the rest of it, and a key with nothing after it
            // reads as an empty value.
            if (item.IndexOf("appname:") == 0)
            {
                // Splitting on the key removes it; if the value holds the key text again, only the
                // part before that is kept, so "appname:aappname:b" gives "a".
                string[] temp = item.Split(new string[] { "appname:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.appname = temp.Length > 0 ? temp[0] : string.Empty;
            }
            if (item.IndexOf("appver:") == 0)
            {
                string[] temp = item.Split(new string[] { "appver:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.Version = temp.Length > 0 ? temp[0] : string.Empty;
            }
            if (item.IndexOf("appsize:") == 0)
            {
                string[] temp = item.Split(new string[] { "appsize:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.sizeinfo = temp.Length > 0 ? temp[0] : string.Empty;
            }
            // appsize and android_size both fill sizeinfo, so whichever line comes later wins.
            if (item.IndexOf("android_size:") == 0)
            {
                string[] temp = item.Split(new string[] { "android_size:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.sizeinfo = temp.Length > 0 ? temp[0] : string.Empty;
            }
            if (item.IndexOf("preview_imageurls:") == 0)
            {
                string[] temp = item.Split(new string[] { "preview_imageurls:" }, System.StringSplitOptions.RemoveEmptyEntries);
                string urlText = temp.Length > 0 ? temp[0] : string.Empty;
                // Splitting on ';' turns "a;b" into two URLs, while an empty value gives one empty
                // string.
                this.previewImageUrls = urlText.Split(';');
            }
        }
    }
}

/// <summary>
/// Release counterpart of SubAppConfigInfo that reads the author, release date and release id under
/// the same line rules.
/// </summary>
public class SubAppReleaseInfo : ConfigInfo
{
    public string authorname;
    public string releasedate;
    public string releaseid;
    public SubAppReleaseInfo() : base() { }
    public override void handleText()
    {
        string context = data as string;
        if (string.IsNullOrEmpty(context))
            return;
        string[] txts = context.Split(new string[] { "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string item in txts)
        {
            if (item.IndexOf("authorname:") == 0)
            {
                string[] temp = item.Split(new string[] { "authorname:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.authorname = temp.Length > 0 ? temp[0] : string.Empty;
            }
            // The key read is "releasedata:", and its value goes to releasedate.
            if (item.IndexOf("releasedata:") == 0)
            {
                string[] temp = item.Split(new string[] { "releasedata:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.releasedate = temp.Length > 0 ? temp[0] : string.Empty;
            }
            if (item.IndexOf("releaseid:") == 0)
            {
                string[] temp = item.Split(new string[] { "releaseid:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.releaseid = temp.Length > 0 ? temp[0] : string.Empty;
            }
        }
    }
}
