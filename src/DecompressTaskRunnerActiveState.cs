/*
 * Runs the extraction when the runner enters the active state and retries failures before giving
 * up. DoEnter calls ZIPManager.Decompress with the task's fields and a callback. A state of 1
 * marks the task successful and moves to finish. Any other state is retried, and after three
 * retries the runner goes to error.
 */
using UnityEngine;
using System;

public class DecompressTaskRunnerActiveState : ResTaskRunnerActiveState
{

    public DecompressTaskRunnerActiveState()
    {
        this.stateID = ResHandlerStateID.activestate;
    }

    public override void Act()
    {
    }

    public override void Reason()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    /// <summary>
    /// Kept on the state, so the count carries across retries; it returns to 0 only when the state
    /// gives up.
    /// </summary>
    int errorCount;
    public override void DoEnter()
    {
        DecompressTask tasktmp = this.target.task as DecompressTask;

        // Declared as null first so the lambda can pass itself back to Decompress for a retry.
        Action<int> onDecompressFinish = null;
        onDecompressFinish = (state =>
        {
            if (state == 1)
            {
                tasktmp.successful = true;
                target.ChangeState(ResHandlerTranID.finish);
            }
            else
            {
                // Four calls in all: the first try and three retries. The fourth failure sees
                // errorCount 3, clears it, marks the task failed and goes to error.
                if (this.errorCount < 3)
                {
                    this.errorCount++;

                    ThreadsHelper.QueueOnMainThread(() =>
                    {
                        Debug.Log("decompress reset " + tasktmp.inpath);
                        ZIPManager.Instance.Decompress(tasktmp.ziptype, tasktmp.inpath, tasktmp.outpath, tasktmp.CreatorID, onDecompressFinish, true, tasktmp.once);

                    }, 2f);

                }
                else
                {
                    this.errorCount = 0;
                    tasktmp.successful = false;
                    
                    target.ChangeState(ResHandlerTranID.error);
                }
           
            }
        });

        ZIPManager.Instance.Decompress(tasktmp.ziptype, tasktmp.inpath, tasktmp.outpath, tasktmp.CreatorID, onDecompressFinish, true, tasktmp.once);


    }

}
