using UnityEngine;

/// <summary>
/// A panel: open and close go through its CanvasGroup (never SetActive, since panels run
/// coroutines while opening) and keep UIManager's stack of open panels.
/// </summary>
public class PanelUIBehaviour : UIControllerBase
{
    // Escape closes this panel when it is on top
    public bool isEnableBackButton = true;
    private bool isOpened;

    public virtual void open(bool turnblockedRaycast = true)
    {
        CanvasGroup group = getCanvasGroup();
        group.alpha = 1;
        group.interactable = true;
        if (turnblockedRaycast)
        {
            group.blocksRaycasts = true;
        }
        if (!isOpened)
        {
            isOpened = true;
            UIManager.Instance.setCurPanel(this);
        }
    }

    public virtual void close(bool turnblockedRaycast = true)
    {
        CanvasGroup group = getCanvasGroup();
        group.alpha = 0;
        group.interactable = false;
        if (turnblockedRaycast)
        {
            group.blocksRaycasts = false;
        }
        if (isOpened)
        {
            isOpened = false;
            UIManager.Instance.BackCurPanel();
        }
    }

    private CanvasGroup getCanvasGroup()
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = gameObject.AddComponent<CanvasGroup>();
        }
        return group;
    }
}
