using UnityEngine;

/// <summary>
/// A UI element shown and hidden through its CanvasGroup, so it stays active (and keeps its
/// components reachable) while hidden.
/// </summary>
public class CustomUIBehaviour : MonoBehaviour
{
    // x: animated in the original; here the change is immediate
    public virtual void show(bool x = false)
    {
        setVisible(true);
    }

    public virtual void hide(bool x = false)
    {
        setVisible(false);
    }

    protected CanvasGroup getCanvasGroup()
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        if (group == null)
        {
            group = gameObject.AddComponent<CanvasGroup>();
        }
        return group;
    }

    protected void setVisible(bool visible)
    {
        CanvasGroup group = getCanvasGroup();
        group.alpha = visible ? 1 : 0;
        group.interactable = visible;
        group.blocksRaycasts = visible;
    }
}
