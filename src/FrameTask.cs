/*
 * Base load task whose Update reports FrameState.Finish at once; subclasses override it.
 */
using UnityEngine;

public class FrameTask : ResLoadTask
{
    public FrameTask()
    {
    }

    public virtual FrameState Update()
    {
        return FrameState.Finish;
    }
}
