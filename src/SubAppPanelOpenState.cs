/*
 * Open state of the sub-app panel: entering fills the preview strip from the current app's image
 * URLs and asks for its packet config, then picks the next state when the reply arrives.
 * CreateSubAppConfigdataOrder reuses the existing SteamDataImage children in order, instantiates
 * the prefab for extra URLs, destroys surplus children and then sends RESP_DATAM_SHOW_BASE64ICON.
 */
using UnityEngine;

public class SubAppPanelOpenState : FSMStateBase
{
    public SubAppPanelCtrl target;

    public SubAppPanelOpenState(SubAppPanelCtrl ctrl)
    {
        target = ctrl;
        stateID = (ushort)SubAppPanelTranID.open;
    }

    public override void DoEnter()
    {
        CreateSubAppConfigdataOrder(target.curAppbean);
        // The checks run in order and the first match wins: ERRPR type, then the download and
        // pending-download tags, a NET_UPDATE config, then the preview, display and decompress
        // tags; an app that matches none stays in the open state.
        target.SendMsg(new EventMessage(OpCode.CMD_Packetdatagetpacketconfig, configdata =>
        {
            target.resconfig = configdata[0] as PacketResConfig;
            Debug.Log("SubAppPanelOpenState onEnter");
            if (target.curAppbean.type == AppType.ERRPR)
            {
                target.ChangeState(SubAppPanelTranID.error);
            }
            else if (target.curAppbean.tags.hasType(ExtConfig.TAG_DOWNLOAD))
            {
                target.ChangeState(SubAppPanelTranID.download);
            }
            else if (target.curAppbean.tags.hasType(ExtConfig.TAG_PENDINGDOWN))
            {
                target.ChangeState(SubAppPanelTranID.pendingdown);
            }
            else if (target.resconfig!=null&&target.resconfig.Tags.hasType(ResConfigTag.NET_UPDATE))
            {
                target.ChangeState(SubAppPanelTranID.update);
            }
            else if (target.curAppbean.tags.hasType(ExtConfig.TAG_PREVIEW))
            {
                target.ChangeState(SubAppPanelTranID.cloud);
            }
            else if (target.curAppbean.tags.hasType(ExtConfig.TAG_DISPLAY))
            {
                target.ChangeState(SubAppPanelTranID.local);
            }
            else if (target.curAppbean.tags.hasType(ExtConfig.TAG_DECOMPRESS))
            {
                target.ChangeState(SubAppPanelTranID.decompress);
            }

        }, target.curAppbean.appid));
    }

    public override void DoBeforeLeaving()
    {
    }

    public override void CopyStateData(FSMStateBase state)
    {
    }

    public override void Reason()
    {
        
    }

    public override void Act()
    {

    }

    void CreateSubAppConfigdataOrder(SubAppBean bean)
    {
        Debug.Log("CreateSubAppPreviewdataOrder");
        // With no URLs the strip is left as it is, so previews from the app shown before stay and
        // no icon message is sent.
        if (bean.previewImageUrls == null || bean.previewImageUrls.Length == 0)
         return;
        
        var previewList = target.GetUI("preview/list").transform;
        var prelists = previewList.GetComponentsInChildren<SteamDataImage>();
        // Example: with 5 URLs and 3 existing images, the first 3 get new uris and 2 prefabs are
        // added; with 2 URLs and 3 images, the third image is destroyed.
        for(int i = 0; i< bean.previewImageUrls.Length; i++)
        {
            if (i < prelists.Length && prelists[i] != null)
            {
                prelists[i].uri = bean.previewImageUrls[i];
            }
            else
            {
                var pre = GameObject.Instantiate(Resources.Load("Prefabs/controllers/UI/SteamDataImage") as GameObject,previewList);
                pre.GetComponent<SteamDataImage>().uri = bean.previewImageUrls[i];
            }
        }
        if (prelists.Length > bean.previewImageUrls.Length)
        {
            for (int i = bean.previewImageUrls.Length; i < prelists.Length; i++)
            {
                // DestroyImmediate removes the child during this call instead of at the end of the
                // frame.
                GameObject.DestroyImmediate(prelists[i].gameObject);
            }
        }
        target.SendMsg(new MessageBase(MessageConst.RESP_DATAM_SHOW_BASE64ICON));
    }
}
