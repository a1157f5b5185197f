using UnityEngine;

/// <summary>
/// Marks a root that survives scene loads (see MonobehaviorListener.ConvertInstance).
/// </summary>
public class InstanceMonoBehavior : MonoBehaviour
{
}
