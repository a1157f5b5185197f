/*
 * Cloud state of a sub-app list item: entering gives its icon a greyed material, and Reason moves
 * the item to the download state once its data type is DOWNLOAD.
 */
using UnityEngine;
using UnityEngine.UI;

public class SubAppUICloudState : FSMStateBase
{
    public SubAppMsgUI target;

    public SubAppUICloudState(SubAppMsgUI ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppUIStateID.Cloud;
    }

    public override void DoEnter()
    {
        var icon = target.icon.GetComponent<RawImage>();
        // Instantiating gives this icon its own copy of the Shaders/grey material, so changes to
        // it do not touch the loaded resource.
        icon.material = GameObject.Instantiate(Resources.Load<Material>("Shaders/grey"));
    }

    public override void DoBeforeLeaving()
    {
       
    }

    public override void CopyStateData(FSMStateBase state)
    {
        
    }

    public override void Reason()
    {
        if (target.data.type == AppType.DOWNLOAD)
        {
            target.ChangeState(SubAppUITranID.download);
        }
    }

    public override void Act()
    {
        
    }
}
