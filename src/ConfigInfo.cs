using System;

/// <summary>
/// A text unit whose "key:value" lines fill fields; consumers call handleText after loading.
/// </summary>
public class ConfigInfo : ResloadInfo
{
    public string appname;
    public string Version;
    public string sizeinfo;

    public ConfigInfo()
    {
        // Loaded as text, so handleData leaves a string in data for handleText.
        type = InfoType.TextInfo;
    }

    public virtual void handleText()
    {
    }
}

/// <summary>
/// The app's own update info (config/appinfo.txt): lines "build:&lt;int&gt;" and "platform:&lt;name&gt;".
/// </summary>
public class AppConfigInfo : ConfigInfo
{
    public int Build;
    public string platform;

    public AppConfigInfo() : base() { }

    public override void handleText()
    {
        string context = data as string;
        if (string.IsNullOrEmpty(context))
            return;
        string[] txts = context.Split(new string[] { "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries);
        foreach (string item in txts)
        {
            string line = item.Trim();
            if (line.IndexOf("build:") == 0)
            {
                int build;
                // A value that is not a number leaves Build as it was.
                if (int.TryParse(line.Substring("build:".Length).Trim(), out build))
                    Build = build;
            }
            if (line.IndexOf("platform:") == 0)
            {
                platform = line.Substring("platform:".Length).Trim();
            }
        }
    }
}
