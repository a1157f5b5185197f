/***
 * 维护了一个GameObject的字典 方便ui对象通过响应消息来获得对应的ui物体
 * **/
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MsgManagerBase<UIManager>
{
    /// <summary>
    /// Maps registered names to UI behaviours. A duplicate name is rejected with an error, and the
    /// first registration is kept.
    /// </summary>
    private Dictionary<string, MsgUIBehaviour> objdic = new Dictionary<string, MsgUIBehaviour>(); 

    /// <summary>
    /// Open panels in opening order, the last being topmost. The list is created in init, which
    /// must run before Update or setCurPanel.
    /// </summary>
    List<PanelUIBehaviour> curPanels;
    public override void init()
    {
        base.init();
        curPanels = new List<PanelUIBehaviour>();
    }
    public override void Update()
    {
        ///使用返回键 关闭最上面的界面
        if (curPanels.Count > 0 && Input.GetKeyUp(KeyCode.Escape))
        {
            // Only the topmost panel is considered, and it is closed only if it enables the back
            // button.
            PanelUIBehaviour curpanel = curPanels[curPanels.Count - 1];
            ///检查是不是开启了返回
            if (curpanel.isEnableBackButton)
            {
                curPanels[curPanels.Count - 1].close(true);
            }
        }
    }

    //发出指令
    public void SendMsg(MessageBase msg)
    {
        //消息为UIMsg 类型，直接让本管理器处理
        if (msg.getMessageID() == MessageID.UIMsg)
        {
            HandleMessage(msg);
        }
        else//否则传递给消息中心
        {
            MessageCenter.Instance.SendMsg(msg);
        }
    }
    ///专门处理管理器的异常消息，抛出消息
    public override bool HandleError(MessageException me)
    {
        // The exception is reposted as a RESP_THROWEXCEPTION message before the base handling
        // runs.
        SendMsg(new ObjectMessage(MessageConst.RESP_THROWEXCEPTION, me));
        return base.HandleError(me);
    }
    public void RegisterUI(string name,MsgUIBehaviour obj)
    {
        if (objdic.ContainsKey(name))
        {
            Debug.LogError("The GameObejct: " + name + " has already register");
        }
        else
        {
            objdic.Add(name, obj);
        }

    }
    public void UnRegisterUI(string name, MsgUIBehaviour obj)
    {
        if (objdic.ContainsKey(name))
        {
            objdic.Remove(name);
        }
        else
        {
            // Unregistering an unknown name only logs an error.
            Debug.LogError("The GameObejct: " + name + " has not be registered");
        }
    }
    public MsgUIBehaviour GetUI(string path)
    {
        if (objdic.ContainsKey(path))
        {
            return objdic[path];
        }
        else
        {
            //如果检测不到该ui 可能已经销毁了
            Debug.LogError("The GameObejct: " + path + " has not be registered");
            return null;
        }
    }
    /// <summary>
    /// No check is made, so the same panel can be added more than once.
    /// </summary>
    public void setCurPanel(PanelUIBehaviour panel)
    {
        curPanels.Add(panel);
    }

    public void BackCurPanel()
    {
        // Drops the top panel from the list; nothing happens when the list is empty.
        if(curPanels.Count>0)
        {
            curPanels.Remove(curPanels[curPanels.Count-1]);
        }
      
    }
}
