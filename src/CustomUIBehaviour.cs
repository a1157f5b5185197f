using UnityEngine;

/// <summary>
/// A UI element shown and hidden through its CanvasGroup, so it stays active (and keeps its
/// components reachable) while hidden.
/// </summary>
public class CustomUIBehaviour : MonoBehaviour
{
    // animated: whether the change is to be animated; here it is always immediate
    public virtual void show(bool animated = false)
    {
        setVisible(true);
    }

    public virtual void hide(bool animated = false)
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
