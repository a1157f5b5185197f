// Stands in for the AndroidStatusBar plug-in script: stores the requested bar states, no effect.
using UnityEngine;

public enum AndroidBarStates { Visible, VisibleOverContent, TranslucentOverContent, Hidden }

public static class AndroidStatusBar
{
    public static AndroidJavaObject CurControlWindow { get; set; }
    public static AndroidBarStates statusBarState { get; set; } = AndroidBarStates.Visible;
    public static AndroidBarStates navigationBarState { get; set; } = AndroidBarStates.Visible;
}
