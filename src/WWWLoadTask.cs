/*
 * Load task for a WWW fetch, built from a path and a tag, optionally with a finish callback, or
 * from a ResInfo. Each constructor assigns a fresh id and subscribes onupdate to a handler that
 * copies the WWW's progress into the task, so progress stays current whenever onupdate is invoked.
 */
using UnityEngine;
using System;

public class WWWLoadTask : ResLoadTask
{
    public Action<WWW, string> onupdate;
    public Action<WWW, string> onfinish;
    public WWWLoadTask(string path, string tag, Action<WWW, string> onfinish)
    {
        type = TaskType.WWWLoadTask;
        this.path = path;
        this.tag = tag;
        this.onfinish = onfinish;
        id = new IdWorker().nextId();

        Action<WWW, string> updatecb = (www, str) =>
        {
            this.progress = www.progress;
        };
        this.onupdate += updatecb;
        if (this.onupdate != null)
        {
            this.onupdate += this.onupdate;
        }

    }


    public WWWLoadTask(string path, string tag)
    {
        type = TaskType.WWWLoadTask;
        this.path = path;
        this.tag = tag;
        id = new IdWorker().nextId();

        Action<WWW, string> updatecb = (www, str) =>
        {
            this.progress = www.progress;
        };
        this.onupdate += updatecb;

        if (this.onupdate != null)
        {
            this.onupdate += this.onupdate;
        }

    }

    /// <summary>
    /// The ResInfo form sets only path and resid, leaving tag and onfinish unset.
    /// </summary>
    public WWWLoadTask(ResInfo resinfo)
    {
        type = TaskType.WWWLoadTask;
        path = resinfo.path;
        resid = resinfo.id;
        id = new IdWorker().nextId();

        Action<WWW, string> updatecb = (www, str) =>
        {
            this.progress = www.progress;
        };
        this.onupdate += updatecb;
        if (this.onupdate != null)
        {
            this.onupdate += this.onupdate;
        }
    }
}
