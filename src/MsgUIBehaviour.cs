using UnityEngine;

/// <summary>
/// A UI element its controller finds by path: it registers with UIManager under
/// "<nearest ancestor UIControllerBase name>/<path from that ancestor>".
/// </summary>
public class MsgUIBehaviour : CustomUIBehaviour
{
    private string key;

    void Awake()
    {
        key = getKey();
        UIManager.Instance.RegisterUI(key, this);
    }

    void OnDestroy()
    {
        if (key != null)
        {
            UIManager.Instance.UnRegisterUI(key, this);
        }
    }

    private string getKey()
    {
        string path = name;
        Transform t = transform.parent;
        while (t != null)
        {
            if (t.GetComponent<UIControllerBase>() != null)
            {
                return t.name + "/" + path;
            }
            path = t.name + "/" + path;
            t = t.parent;
        }
        // no controller above: the path from the root
        return path;
    }

    public void open()
    {
        setVisible(true);
    }

    public void close()
    {
        setVisible(false);
    }

    public void unableInteract()
    {
        getCanvasGroup().interactable = false;
    }

    public void enableInteract()
    {
        getCanvasGroup().interactable = true;
    }
}
