using UnityEngine;

/// <summary>
/// SubApp Init State
/// </summary>
public class SubAppUIInitState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUIInitState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = 113;
    }

    public override void DoEnter()
    {

    }

    public override void DoBeforeLeaving()
    {

    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    /// <summary>
    /// Picks the first visible state from the bean type; types 3 and anything unlisted, or a null
    /// bean, keep the tile in init.
    /// </summary>
    public override void Reason()
    {
        if (target.data != null)
        {
            switch (target.data.type)
            {
                case 1:
                    target.ChangeState(SubAppUITranID.cloud);
                    break;
                case 4:
                    target.ChangeState(SubAppUITranID.download);
                    break;
                case 2:
                    target.ChangeState(SubAppUITranID.local);
                    break;
                case 5:
                    target.ChangeState(SubAppUITranID.update);
                    break;
                case 6:
                    target.ChangeState(SubAppUITranID.decompress);
                    break;
                case 7:
                    target.ChangeState(SubAppUITranID.error);
                    break;
            }
        }
    }

    public override void Act()
    {

    }
}
