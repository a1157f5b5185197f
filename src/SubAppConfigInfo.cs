using UnityEngine;

public class SubAppConfigInfo : ConfigInfo
{
    public string[] previewImageUrls;
    public SubAppConfigInfo()
        : base() { }
    public override void handleText()
    {
        string context = data as string;
        if (string.IsNullOrEmpty(context))
            return;
        string[] txts = context.Split(new string[] { "\n", "\r" }, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (string item in txts)
        {
            // Keys must start the line; the value is the rest of it, so an empty value leaves temp
            // empty and temp[0] throws.
            if (item.IndexOf("appname:") == 0)
            {
                string[] temp = item.Split(new string[] { "appname:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.appname = temp[0];
            }
            if (item.IndexOf("appver:") == 0)
            {
                string[] temp = item.Split(new string[] { "appver:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.Version = temp[0];
            }
            if (item.IndexOf("appsize:") == 0)
            {
                string[] temp = item.Split(new string[] { "appsize:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.sizeinfo = temp[0];
            }
            // Whichever of appsize and android_size comes later wins.
            if (item.IndexOf("android_size:") == 0)
            {
                string[] temp = item.Split(new string[] { "android_size:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.sizeinfo = temp[0];
            }
            if (item.IndexOf("preview_imageurls:") == 0)
            {
                string[] temp = item.Split(new string[] { "preview_imageurls:" }, System.StringSplitOptions.RemoveEmptyEntries);
                string context2 = temp[0];
                // A trailing semicolon leaves an empty last URL.
                this.previewImageUrls = context2.Split(';');
            }
        }
    }
}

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
                this.authorname = temp[0];
            }
            // The key is spelled "releasedata:", so that is the key read into releasedate.
            if (item.IndexOf("releasedata:") == 0)
            {
                string[] temp = item.Split(new string[] { "releasedata:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.releasedate = temp[0];
            }
            if (item.IndexOf("releaseid:") == 0)
            {
                string[] temp = item.Split(new string[] { "releaseid:" }, System.StringSplitOptions.RemoveEmptyEntries);
                this.releaseid = temp[0];
            }
        }
    }
}
