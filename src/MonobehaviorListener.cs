using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every controller that listens for messages. It declares no Unity message methods:
/// the subclasses declare their own private Awake/Start/OnDestroy, which would hide them.
/// </summary>
public class MonobehaviorListener : MonoBehaviour, IMessageListener
{
    // the live converted instance of each type
    private static Dictionary<Type, MonobehaviorListener> instances = new Dictionary<Type, MonobehaviorListener>();

    public virtual bool HandleMessage(MessageBase msg)
    {
        return true;
    }

    public virtual int MessagePriority()
    {
        return 0;
    }

    /// <summary>
    /// Keeps this controller alive across scene loads: marks its root with InstanceMonoBehavior
    /// and makes it DontDestroyOnLoad. A second instance of the same type destroys itself.
    /// </summary>
    public void ConvertInstance()
    {
        MonobehaviorListener live;
        if (instances.TryGetValue(GetType(), out live) && live != null && live != this)
        {
            Debug.Log("ConvertInstance: " + GetType().Name + " already exists, destroying the copy");
            Destroy(this);
            return;
        }
        instances[GetType()] = this;
        GameObject root = transform.root.gameObject;
        if (root.GetComponent<InstanceMonoBehavior>() == null)
        {
            root.AddComponent<InstanceMonoBehavior>();
        }
        DontDestroyOnLoad(root);
    }
}
