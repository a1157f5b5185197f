using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// State machine. The first state added becomes current and is entered once AddState has added
/// all its states. A transition the current state does not list is logged and ignored.
/// </summary>
public class FSMSystem
{
    private List<FSMStateBase> states = new List<FSMStateBase>();
    private FSMStateBase currentState;

    public FSMStateBase CurrentState
    {
        get { return currentState; }
    }

    public ushort CurrentStateID
    {
        get { return currentState == null ? (ushort)0 : currentState.ID; }
    }

    public void AddState(params FSMStateBase[] newstates)
    {
        bool first = states.Count == 0;
        for (int i = 0; i < newstates.Length; i++)
        {
            FSMStateBase s = newstates[i];
            if (s == null)
            {
                Debug.LogError("FSMSystem: null state");
                continue;
            }
            if (states.Exists(x => x.ID == s.ID))
            {
                Debug.LogError("FSMSystem: state " + s.ID + " already added");
                continue;
            }
            states.Add(s);
        }
        if (first && states.Count > 0)
        {
            currentState = states[0];
            currentState.DoEnter();
        }
    }

    /// <summary>
    /// DoBeforeLeaving(old), current = new, CopyStateData(old), DoEnter.
    /// </summary>
    public void PerformTransition(ushort trans)
    {
        if (currentState == null)
        {
            Debug.LogError("FSMSystem: no state for transition " + trans);
            return;
        }
        ushort id;
        if (!currentState.GetOutputState(trans, out id))
        {
            Debug.Log("FSMSystem: state " + currentState.ID + " has no transition " + trans);
            return;
        }
        FSMStateBase next = states.Find(x => x.ID == id);
        if (next == null)
        {
            Debug.LogError("FSMSystem: state " + id + " is not added");
            return;
        }
        FSMStateBase old = currentState;
        old.DoBeforeLeaving();
        currentState = next;
        next.CopyStateData(old);
        next.DoEnter();
    }

    /// <summary>
    /// Drops all states without calling their hooks; the current state becomes a no-op.
    /// </summary>
    public void release()
    {
        states.Clear();
        currentState = new ReleasedState();
    }

    private class ReleasedState : FSMStateBase
    {
    }
}
