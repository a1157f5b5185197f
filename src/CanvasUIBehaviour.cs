/*
 * On message 15025 picks the CanvasScaler match value by screen orientation: landscape uses
 * matchWidth, anything else uses matchHeight.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasUIBehaviour : UIControllerBase
{
    public float matchHeight;
    public float matchWidth = 1f;

    public CanvasUIBehaviour()
    {
    }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        this.msgids = new ushort[]
        {
            15025
        };
        RegisterSelf(this, this.msgids);
    }

    public override bool HandleMessage(MessageBase msg)
    {
        if (msg.msgID == 15025)
        {
            // matchWidthOrHeight 0 scales by width and 1 by height, so with the defaults landscape
            // scales by height (1) and portrait by width (0).
            if (Screen.orientation == ScreenOrientation.LandscapeLeft || Screen.orientation == ScreenOrientation.LandscapeRight || Screen.orientation == ScreenOrientation.Landscape)
            {
                GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = this.matchWidth;
            }
            else
            {
                GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight = this.matchHeight;
            }
        }
        return true;
    }
}
