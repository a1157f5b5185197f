using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A state: its id and the transitions it accepts (transition id -> target state id).
/// </summary>
public abstract class FSMStateBase
{
    protected ushort stateID;
    private Dictionary<ushort, ushort> transitions = new Dictionary<ushort, ushort>();

    public ushort ID
    {
        get { return stateID; }
    }

    public void AddTransition(ushort trans, ushort stateId)
    {
        if (transitions.ContainsKey(trans))
        {
            Debug.LogWarning("State " + stateID + " already has transition " + trans);
            return;
        }
        transitions.Add(trans, stateId);
    }

    public void AddTransition(Enum trans, Enum stateId)
    {
        AddTransition(Convert.ToUInt16(trans), Convert.ToUInt16(stateId));
    }

    /// <summary>
    /// The target state of trans, or false if this state does not list it.
    /// </summary>
    public bool GetOutputState(ushort trans, out ushort stateId)
    {
        return transitions.TryGetValue(trans, out stateId);
    }

    public virtual void DoEnter()
    {
    }
    public virtual void DoBeforeLeaving()
    {
    }
    // runs before DoEnter, with the state being left
    public virtual void CopyStateData(FSMStateBase previous)
    {
    }
    public virtual void Reason()
    {
    }
    public virtual void Act()
    {
    }
}

public enum FrameState
{
    Running,
    Finish,
}
