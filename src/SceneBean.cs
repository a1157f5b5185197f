using UnityEngine;

/// <summary>
/// A scene to load: its name, how it loads and how it is shown.
/// </summary>
public class SceneBean
{
    public string name = string.Empty;
    public SceneType type = SceneType.inbulid;
    public bool isShowSystemUi = true;
    public ScreenOrientation screenOrientation = ScreenOrientation.Portrait;
    // set orientation directly, without asking the user to rotate
    public bool forceScreenOrientation = false;
    // packet id of an extend scene
    public string fid;

    public SceneBean()
    {
    }
    public SceneBean(string name, SceneType type)
    {
        this.name = name;
        this.type = type;
    }
}

public enum SceneType
{
    inbulid = 0,
    extend = 1,
}
