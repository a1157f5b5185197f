/*
 * Base of every task: type, id, owning runner id, creator id, priority, success flag, and next,
 * which links tasks into a chain run one after another.
 */
using UnityEngine;


public class TaskBase
{
    public TaskBase()
    {
    }

    public TaskType type
    {
        get;
        protected set;
    }

    public TaskBase next;

    public string tag;

    public long id;

    public long runnerid;

    public string CreatorID;

    public ushort Priority
    {
        get;
        set;
    }

    public bool successful;

}
