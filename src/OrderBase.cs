using System.Collections.Generic;

/// <summary>
/// An order: the resources one creator wants handled, the ids told about each finished resource
/// and about the whole order, and the order to run after it (next).
/// </summary>
public class OrderBase
{
    public long id;
    public string CreatorID;
    /// <summary>
    /// Also the PlayerPrefs key of a download order's progress.
    /// </summary>
    public string tag;
    public OrderType type { get; protected set; }
    public OrderBase next;
    public bool autoStartTask = true;
    public bool autoAssignTask;
    public bool needsave;
    public List<InfoBase> needhandleRes = new List<InfoBase>();
    public List<ushort> updateOrderTargetMsgID = new List<ushort>();
    public List<ushort> OrderFinishTargetMsgID = new List<ushort>();
    /// <summary>
    /// Resources already handled; needhandleRes keeps them, as finish listeners read the full list.
    /// </summary>
    protected List<InfoBase> handledRes = new List<InfoBase>();

    public OrderBase()
    {
        id = new IdWorker().nextId();
        tag = "@order" + id;
    }

    public InfoBase getInfo(long resid)
    {
        for (int i = 0; i < needhandleRes.Count; i++)
        {
            if (needhandleRes[i] != null && needhandleRes[i].id == resid)
                return needhandleRes[i];
        }
        return null;
    }

    /// <summary>
    /// Marks the resource as handled; a second call for the same one does nothing.
    /// </summary>
    public virtual void deleteHandleRes(InfoBase info)
    {
        if (info != null && !handledRes.Contains(info))
        {
            handledRes.Add(info);
        }
    }

    public virtual void deleteself()
    {
        needhandleRes.Clear();
        handledRes.Clear();
    }

    public virtual void deleteNeedHandleRes(string name)
    {
        for (int i = needhandleRes.Count - 1; i >= 0; i--)
        {
            if (needhandleRes[i].path == name)
            {
                handledRes.Remove(needhandleRes[i]);
                needhandleRes.RemoveAt(i);
            }
        }
    }
}

public class ResOrderBase : OrderBase
{
}

public class ResLoadOrder : ResOrderBase
{
    public ResLoadOrder()
    {
        type = OrderType.ResLoadOrder;
    }
}

public class StreamDataOrder : ResOrderBase
{
    public StreamDataOrder()
    {
        type = OrderType.StreamDataOrder;
    }
}

public class DecompressOrder : ResOrderBase
{
    public DecompressOrder()
    {
        type = OrderType.ResModifyOrder;
    }
}

public class DownloadOrderBase : ResOrderBase
{
    public DownloadOrderBase()
    {
        type = OrderType.downloadResOrder;
    }

    public float progress { get; protected set; }

    /// <summary>
    /// sum = progress * size summed over the tasks still running. Handled resources count in
    /// full, e.g. 100 of 400 bytes handled plus a running sum of 100 gives 0.5.
    /// </summary>
    public float CalcProgress(float sum)
    {
        long total = 0;
        long done = 0;
        for (int i = 0; i < needhandleRes.Count; i++)
        {
            total += needhandleRes[i].size;
        }
        for (int i = 0; i < handledRes.Count; i++)
        {
            done += handledRes[i].size;
        }
        if (total <= 0)
        {
            progress = 0;
            return progress;
        }
        float p = (sum + done) / total;
        if (p < 0) p = 0;
        if (p > 1) p = 1;
        progress = p;
        return progress;
    }

    public override void deleteHandleRes(InfoBase info)
    {
        base.deleteHandleRes(info);
        CalcProgress(0);
    }
}
