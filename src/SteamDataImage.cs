/*
 * Shows a streamed texture in the attached RawImage, driven by messages from the UI message
 * system. On a base64-icon message it takes the string as its uri and sends a create-order request
 * for one texture stream task. The loader's RESP_DATAM_LOADED reply is matched by dataid, and its
 * texture is assigned. Show and hide messages fade the image's alpha, and the delete message
 * clears the texture and asks for the current order to be destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(RawImage))]
public class SteamDataImage : UIControllerBase {
    public string uri;
    long id;
    StreamDataOrder order;
    RawImage img;

    private void Awake()
    {
        // Assigned before RegisterSelf, which unions the ids into this array and would throw on
        // null.
        msgids = new ushort[] {
        MessageConst.RESP_DATAM_SHOW_URLICON,
        MessageConst.RESP_DATAM_SHOW_BASE64ICON,
        MessageConst.RESP_DATAM_LOADED,
        MessageConst.RESP_DATAM_SHOW,
        MessageConst.RESP_DATAM_DELTEE,
        MessageConst.RESP_DATAM_HINE
        };
        RegisterSelf(this, msgids);
        id = new IdWorker().nextId();
        img = GetComponent<RawImage>();
    }
    private void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MessageConst.RESP_DATAM_SHOW_URLICON:
                break;
            case MessageConst.RESP_DATAM_SHOW_BASE64ICON:
                StringMessage uriMsg = msg as StringMessage;
                if (uriMsg != null)
                {
                    uri = uriMsg.value;
                    
                }
                // Runs even when the message is not a StringMessage, and then reloads from the
                // previous uri.
                CreateSubAppConfigdataOrder();

                break;
            case MessageConst.RESP_DATAM_LOADED:
                ObjectMessage loadedMsg = msg as ObjectMessage;
                ResloadInfo info = loadedMsg.value as ResloadInfo;
                if (info.dataid.Equals(id + "@streamdataimage"))
                {
                    img.texture = info.data as Texture2D;
                }
                break;
            case MessageConst.RESP_DATAM_SHOW:
                img.CrossFadeColor(new Color(1, 1, 1, 1), 1f, false, true);
                break;
            case MessageConst.RESP_DATAM_HINE:
                img.CrossFadeColor(new Color(1, 1, 1,0), 1f, false, true);
                break;
            case MessageConst.RESP_DATAM_DELTEE:
                img.texture = null;
                if (order != null)
                {
                    SendMsg(new StringMessage(MessageConst.REQ_DATAM_DESTORYORDER, order.CreatorID));
                }
                break;
            default:
                break;
        }
        return true;
    }
    [ContextMenu("Load")]
    public void CreateSubAppConfigdataOrder()
    {
        Debug.Log("CreateSubAppPreviewdataOrder");
        // Only one order is kept per image: any earlier order is destroyed before the new one is
        // sent.
        if(order!=null)
        {
            SendMsg(new StringMessage(MessageConst.REQ_DATAM_DESTORYORDER, order.CreatorID));
        }
        order = new StreamDataOrder();
        order.CreatorID = id + "@streamdataimage";
        ResloadInfo info = new ResloadInfo();
        info.url = uri;
        info.dataid = id + "@streamdataimage";
        info.Tag += "&texture&" + id;
        info.type = InfoType.TextureInfo;
        info.taskType = TaskType.StreamDataTask;
        order.needhandleRes.Add(info);
        order.autoStartTask = true;
        order.autoAssignTask = true;
        order.updateOrderTargetMsgID.Add(MessageConst.RESP_DATAM_LOADED);
        SendMsg(new ObjectMessage(MessageConst.REQ_DATAM_CHREATEORDER, order));
    }

}
