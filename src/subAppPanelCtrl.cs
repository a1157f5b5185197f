/*
 * Detail panel for one sub-app, the bean in curAppbean. It fills text and icon from that bean and
 * runs a finite state machine with states for init, open, close, local, cloud, update, download,
 * pending download, loading, zip and error. initFSM builds the states and their allowed
 * transitions and then enters close. Update calls Reason and then Act on the current state every
 * frame. Download actions bundle bus messages into a MsgTransction whose onCheck may stop them
 * being sent and show a tips dialog that carries them instead. Scrolling down builds tweens once,
 * and Update then scrubs them by scroll position to shrink the icon and cross-fade the info
 * blocks.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
/// <summary>
/// 子应用资源包里面结构例子 子app包/子app的id/videos/音视频文件  如果有新的目录，通过update 更新
/// </summary>
public class SubAppPanelCtrl : PanelUIBehaviour , IDragHandler
{
    [HideInInspector]
    public ScrollRect scrollrect;

    /// <summary>
    /// Stays null until MoreInfoAnim runs. Once set, Update starts scrubbing all four tweens, and
    /// OnDrag stops building new ones.
    /// </summary>
    private Tweener iconanim = null;//信息隐藏动画，当用户滚动时，主页盒子图标 自动缩小
    private Tweener iconmoveanim = null;

    /// <summary>
    /// Fades out the main info text.
    /// </summary>
    private Tweener infoanim = null;
    /// <summary>
    /// Fades in the animated copy of the info text.
    /// </summary>
    private Sequence ainfoanim = null;
    private void Awake()
    {
        scrollrect = GetComponent<ScrollRect>();
        // These are the only message IDs HandleMessage sees, so a new ID must be added here as
        // well as to the switch.
        msgids = new ushort[]{
            MsgID.SUBAPPOPEN,
            MsgID.SUBAPPBEANCHANGE,
            MsgID.DOWNICONFIN,
            MsgID.SUBAPPCHANGETRAN,
            MsgID.SUBAPPREFRESH
        };
        RegisterSelf(this, msgids);

    }
    void Start()
    {
        // The machine is created here, and Update uses it every frame, so it must not be touched
        // before Start.
        initFSM();
    }

    void initFSM()
    {
        fsm = new FSMSystem();

        // Each state gets this panel so it can call back into it. In each AddTransition below, the
        // transition ID and the target state ID are the same SubAppPanelTranID value, so a
        // transition is named after the state it leads to.
        SubAppPanelInitState initstate = new SubAppPanelInitState(this);          //初始化
        SubAppPanelOpenState openstate = new SubAppPanelOpenState(this);
        SubAppPanelLocalState localstate = new SubAppPanelLocalState(this);      //本地状态
        SubAppPanelCloudState cloudstate = new SubAppPanelCloudState(this);       //云端状态
        SubAppPanelCloseState closestate = new SubAppPanelCloseState(this);
        SubAppPanelUpdateState updatestate = new SubAppPanelUpdateState(this);
        SubAppPanelDownloadState downloadstate = new SubAppPanelDownloadState(this);
        SubAppPendingDownState pendindownloadstate = new SubAppPendingDownState(this);  //等待下载状态
        SubAppPanelLoadingState loadingstate = new SubAppPanelLoadingState(this);
        SubAppPanelZipState zipstate = new SubAppPanelZipState(this);
        SubAppPanelErrorState errorstate = new SubAppPanelErrorState(this);

        //初始化状态........................
        initstate.AddTransition((ushort)SubAppPanelTranID.cloud, (ushort)SubAppPanelTranID.cloud);                               //初始化->云端
        initstate.AddTransition((ushort)SubAppPanelTranID.update, (ushort)SubAppPanelTranID.update);                             //初始化->更新
        initstate.AddTransition((ushort)SubAppPanelTranID.local, (ushort)SubAppPanelTranID.local);                             //初始化->本地
        initstate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);                               //初始化->关闭

        //正在压缩包中
        zipstate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);                                //压缩包->关闭
        // From the zip state the panel can go to close, download, update, local or error. Any
        // other request from zip is not among its transitions.
        zipstate.AddTransition((ushort)SubAppPanelTranID.download, (ushort)SubAppPanelTranID.download);                          //压缩包->下载
        zipstate.AddTransition((ushort)SubAppPanelTranID.update, (ushort)SubAppPanelTranID.update);                               //压缩包->更新
        zipstate.AddTransition((ushort)SubAppPanelTranID.local, (ushort)SubAppPanelTranID.local);
        zipstate.AddTransition((ushort)SubAppPanelTranID.error, (ushort)SubAppPanelTranID.error);
        //本地状态............................
        localstate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);                               //本地->关闭
        // The local state can also lead to loading, which start() enters before installing.
        localstate.AddTransition((ushort)SubAppPanelTranID.update, (ushort)SubAppPanelTranID.update);                                //本地->更新
        localstate.AddTransition((ushort)SubAppPanelTranID.cloud, (ushort)SubAppPanelTranID.cloud);                                  //本地->云端
        localstate.AddTransition((ushort)SubAppPanelTranID.loading, (ushort)SubAppPanelTranID.loading);                           //本地->载入

        //云端状态...................................
        cloudstate.AddTransition((ushort)SubAppPanelTranID.download, (ushort)SubAppPanelTranID.download);                           //云端->下载
        cloudstate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);                                 //云端->关闭

        //下载状态...................................
        downloadstate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);                                 //下载->关闭
        downloadstate.AddTransition((ushort)SubAppPanelTranID.local, (ushort)SubAppPanelTranID.local);                               //下载->本地
        // Download can drop back to pending, cloud or local, or go on to zip or error.
        downloadstate.AddTransition((ushort)SubAppPanelTranID.pendingdownload, (ushort)SubAppPanelTranID.pendingdownload);                                   //下载->等位下载
        downloadstate.AddTransition((ushort)SubAppPanelTranID.zip, (ushort)SubAppPanelTranID.zip);
        downloadstate.AddTransition((ushort)SubAppPanelTranID.cloud, (ushort)SubAppPanelTranID.cloud);
        downloadstate.AddTransition((ushort)SubAppPanelTranID.error, (ushort)SubAppPanelTranID.error);

        //更新
        updatestate.AddTransition((ushort)SubAppPanelTranID.download, (ushort)SubAppPanelTranID.download);
        updatestate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);
        updatestate.AddTransition((ushort)SubAppPanelTranID.local, (ushort)SubAppPanelTranID.local);
        updatestate.AddTransition((ushort)SubAppPanelTranID.cloud, (ushort)SubAppPanelTranID.cloud);
        updatestate.AddTransition((ushort)SubAppPanelTranID.error, (ushort)SubAppPanelTranID.error);
        //等待下载...........................
        pendindownloadstate.AddTransition((ushort)SubAppPanelTranID.local, (ushort)SubAppPanelTranID.local);
        pendindownloadstate.AddTransition((ushort)SubAppPanelTranID.cloud, (ushort)SubAppPanelTranID.cloud);
        pendindownloadstate.AddTransition((ushort)SubAppPanelTranID.download, (ushort)SubAppPanelTranID.download);
        pendindownloadstate.AddTransition((ushort)SubAppPanelTranID.update, (ushort)SubAppPanelTranID.update);
        pendindownloadstate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);
        //关闭状态...................................
        closestate.AddTransition((ushort)SubAppPanelTranID.open, (ushort)SubAppPanelTranID.open);

        //打开状态...................................
        openstate.AddTransition((ushort)SubAppPanelTranID.update, (ushort)SubAppPanelTranID.update);
        // Open is where every visit starts. From it the panel can reach update, download, local,
        // cloud, pending download, zip or error, but not close, init or loading.
        openstate.AddTransition((ushort)SubAppPanelTranID.download, (ushort)SubAppPanelTranID.download);
        openstate.AddTransition((ushort)SubAppPanelTranID.local, (ushort)SubAppPanelTranID.local);
        openstate.AddTransition((ushort)SubAppPanelTranID.cloud, (ushort)SubAppPanelTranID.cloud);
        openstate.AddTransition((ushort)SubAppPanelTranID.pendingdownload, (ushort)SubAppPanelTranID.pendingdownload);
        openstate.AddTransition((ushort)SubAppPanelTranID.zip, (ushort)SubAppPanelTranID.zip);
        openstate.AddTransition((ushort)SubAppPanelTranID.error, (ushort)SubAppPanelTranID.error);

        //错误。。。。。
        errorstate.AddTransition((ushort)SubAppPanelTranID.update, (ushort)SubAppPanelTranID.update);
        errorstate.AddTransition((ushort)SubAppPanelTranID.download, (ushort)SubAppPanelTranID.download);
        errorstate.AddTransition((ushort)SubAppPanelTranID.zip, (ushort)SubAppPanelTranID.zip);
        errorstate.AddTransition((ushort)SubAppPanelTranID.close, (ushort)SubAppPanelTranID.close);
        errorstate.AddTransition((ushort)SubAppPanelTranID.cloud, (ushort)SubAppPanelTranID.cloud);
        //载入列表
        RegisterState(initstate, localstate, cloudstate, closestate, openstate, updatestate, downloadstate, pendindownloadstate, loadingstate,zipstate,errorstate);

        // Puts the machine into close, where the only transition is open. The panel stays there
        // until open() is called.
        ChangeState(SubAppPanelTranID.close);
    }

    public override void close(bool turnblockedRaycast = true)
    {
        // While loading, close requests are ignored completely: the panel stays visible and its
        // state does not change.
        if (fsm.CurrentStateID == (ushort)SubAppPanelTranID.loading)
        {
            return;
        }
        // The panel is hidden first and then moved to the close state. open() below does the same
        // in the other direction.
        base.close(turnblockedRaycast);
        ChangeState(SubAppPanelTranID.close);
    }


    public override void open(bool turnblockedRaycast = true)
    {

        base.open(turnblockedRaycast);

        ChangeState(SubAppPanelTranID.open);

    }

    /// <summary>
    /// Set by SUBAPPOPEN. Every download action checks it for null and only logs if it is missing.
    /// </summary>
    public SubAppBean curAppbean = null;

    public override bool HandleMessage(MessageBase msg)
    {
        switch (msg.msgID)
        {
            case MsgID.SUBAPPOPEN: //打开一个资源
                ObjectMessage om = msg as ObjectMessage;
                // The bean must be set before refreshUI and open, since both the text fill and the
                // states read it.
                curAppbean = om.value as SubAppBean;
                Debug.Log(curAppbean.intruduction);
                refreshUI();
                GetUI("viewport/content/info/icon").GetComponent<RawImage>().texture = curAppbean.iconTexture;
                open();
                break;

            case MsgID.SUBAPPBEANCHANGE: //资源状态改变
                ObjectMessage changeMsg = msg as ObjectMessage;
                var curbean = changeMsg.value as SubAppBean;
                // Compares references, so a change event only refreshes the panel for the bean
                // object it is currently showing.
                if (curbean != curAppbean)
                {
                    break;
                }
                refreshUI();
                break;
            case MsgID.DOWNICONFIN: //icon下载完成
                ObjectMessage iconMsg = msg as ObjectMessage;
                var icontexture = (iconMsg.value as SubAppBean).iconTexture;
                GetUI("viewport/content/info/icon").GetComponent<RawImage>().texture = curAppbean.iconTexture;
                break;
            case MsgID.SUBAPPCHANGETRAN:
                ObjectMessage tranMsg = msg as ObjectMessage;
                // Lets queued transactions, such as StopDown's final message, drive this panel's
                // state through the message bus. The boxed value is cast straight back to
                // SubAppPanelTranID.
                ChangeState((SubAppPanelTranID)tranMsg.value);
                break;
            case MsgID.SUBAPPREFRESH:
                break;
        }


        return true;
    }

    /// <summary>
    /// 刷新ui
    /// </summary>
    public void refreshUI()
    {

        // Fills two copies of the same fields: the "text" block, which fades out on scroll, and
        // the "anim" block, which fades in. Both must change together or the cross-fade shows
        // stale values.
        MsgUIBehaviour font = GetUI("viewport/content/info/text");
        font.transform.Find("SubApptitle").GetComponent<Text>().text = curAppbean.name;
        font.transform.Find("subappversion").GetComponent<Text>().text = curAppbean.version;
        font.transform.Find("subappsize").GetComponent<Text>().text = curAppbean.sizeinfo;
        font.transform.Find("subappreleaseid").GetComponent<Text>().text = "书号:" + curAppbean.releaseid;
        font.transform.Find("subappreleasedate").GetComponent<Text>().text = "出版时间:" + curAppbean.releasedate;
        font.transform.Find("subappauthorname").GetComponent<Text>().text = "作者:" + curAppbean.authorname;

        var insp = GetUI("viewport/content/insScrollView/Viewport/intruduction");
        insp.GetComponent<Text>().text = curAppbean.intruduction;

        MsgUIBehaviour infoanim = GetUI("viewport/content/info/anim");
        infoanim.transform.Find("SubApptitle").GetComponent<Text>().text = curAppbean.name;
        infoanim.transform.Find("subappversion").GetComponent<Text>().text = curAppbean.version;
        infoanim.transform.Find("subappsize").GetComponent<Text>().text = curAppbean.sizeinfo;
        infoanim.transform.Find("subappreleaseid").GetComponent<Text>().text = "书号:" + curAppbean.releaseid;
        infoanim.transform.Find("subappreleasedate").GetComponent<Text>().text = "出版时间:" + curAppbean.releasedate;
        infoanim.transform.Find("subappauthorname").GetComponent<Text>().text = "作者:" + curAppbean.authorname;

        // The download button's label is only changed here when the D_INSTALL tag is present.
        if (curAppbean.tags.hasType(SubAppTag.D_INSTALL))
        {
            GetUI("bottom/DownButton").GetComponentInChildren<Text>().text = "安装";
        }
    }

    /// <summary>
    /// 更多信息动画
    /// </summary>
    public void MoreInfoAnim()
    {
        RectTransform iconrt = GetUI("viewport/content/info/icon").GetComponent<RectTransform>();
        MsgUIBehaviour anim = GetUI("viewport/content/info/anim");
        // t_icon is a layout target whose size and position the icon grows or shrinks toward.
        RectTransform rt = transform.Find("viewport/content/info/t_icon").GetComponent<RectTransform>();
        var text = GetUI("viewport/content/info/text");

        iconanim = iconrt.DOSizeDelta(rt.sizeDelta, 0.5f);
        iconmoveanim = iconrt.DOLocalMove(rt.localPosition, 0.5f);
        // The getter always returns 1, so the text alpha goes from 1 to 0 over 0.3 s no matter
        // what its current value is.
        infoanim = DOTween.To(() => 1f, x => { text.GetComponent<CanvasGroup>().alpha = x; }, 0f, 0.3f);

        // The sequence lasts 1.0 s: it holds alpha at 0 for 0.7 s and then fades to 1 over 0.3 s.
        // Update seeks to 1 - verticalNormalizedPosition. Example: 0.2 gives 0.8, a third of the
        // way through the fade, so alpha is about 0.33.
        ainfoanim = DOTween.Sequence()
            .Append(DOTween.To(() => 0f, x => { anim.GetComponent<CanvasGroup>().alpha = x; }, 0f, 0.7f))
            .Append(DOTween.To(() => 0f, x => { anim.GetComponent<CanvasGroup>().alpha = x; },1f, 0.3f));
    }

    /// <summary>
    /// 滑动时候的处理
    /// </summary>
    /// <param name="data"></param>
    public void OnDrag(PointerEventData data)
    {
        // Tweens are built only once. After the first build, later drags leave them alone and
        // Update keeps scrubbing them.
        if (iconanim == null || iconmoveanim == null)
        {
            if (data.IsPointerMoving())
            {
                // Triggers once the content has moved above y = 270 and the normalized scroll
                // position is 0.5 or lower.
                if (scrollrect.content.localPosition.y > 270 && scrollrect.verticalNormalizedPosition <= 0.5f)
                {
                    MoreInfoAnim();
                }
            }
        }
    }

    #region 下载相关


    //暂停
    public void PauseDown()
    {
        // Marks the bean paused locally before asking the downloader to pause that appid.
        if (curAppbean == null) { Debug.LogError("This SubAppbean is null"); return; }
        curAppbean.type = SubAppType.PAUSE;
        SendMsg(new StringMessage(MsgID.PAUSEDOWNLOAD, curAppbean.appid));
    }

    //停止下载
    public void StopDown()
    {
        if (curAppbean == null) { Debug.LogError("This SubAppbean is null"); return; }
        // onCheck always sets allow to false, so these messages are never sent straight away. They
        // become the confirm button's messages in the dialog, and the last one sends this panel
        // back to cloud.
        MsgTransction trans = new MsgTransction();
        trans.AddMessage(
            new StringMessage(MsgID.PAUSEDOWNLOADONE, curAppbean.appid),
            new StringMessage(MsgID.DELADDZIPIDNET, curAppbean.appid),
            new StringMessage(MsgID.CANCELDOWNTASK, curAppbean.appid),
            new StringMessage(MsgID.DELUNLIST, curAppbean.appid),
            new StringMessage(MsgID.PAUSEDOWNLOADONE, curAppbean.appid),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.cloud)//自身转换云端状态
            );
        trans.onCheck += () =>
        {
            trans.allow = false;
            TipsBean tipsbean = new TipsBean();
            tipsbean.buttonNames = new string[] { "结束", "取消" };
            tipsbean.title = "结束下载?";
            tipsbean.message = "结束下载将无法断点续传";
            // Copies the queued messages into an array, so the dialog holds its own list of them.
            tipsbean.yesmsgs = trans.messageQueen.ToArray();
            SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
        };
        trans.Start();
    }


    //停止安装
    public void StopInstall()
    {
        if (curAppbean == null) { Debug.LogError("This SubAppbean is null"); return; }
        // Sends the same message set as StopDown, shown behind a different confirmation text.
        MsgTransction trans = new MsgTransction();
        trans.AddMessage(
            new StringMessage(MsgID.PAUSEDOWNLOADONE, curAppbean.appid),
            new StringMessage(MsgID.DELADDZIPIDNET, curAppbean.appid),
            new StringMessage(MsgID.CANCELDOWNTASK, curAppbean.appid),
            new StringMessage(MsgID.DELUNLIST, curAppbean.appid),
            new StringMessage(MsgID.PAUSEDOWNLOADONE, curAppbean.appid),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.cloud)//自身转换云端状态
            );
        trans.onCheck += () =>
        {
            trans.allow = false;
            TipsBean tipsbean = new TipsBean();
            tipsbean.buttonNames = new string[] { "结束", "取消" };
            tipsbean.title = "结束安装";
            tipsbean.message = "结束安装将会删除这本书已下载的文件";
            tipsbean.yesmsgs = trans.messageQueen.ToArray();
            SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
        };
        trans.Start();
    }


    //停止更新
    public void StopUpdate()
    {
        if (curAppbean == null) { Debug.LogError("This SubAppbean is null"); return; }
        // This transaction has no onCheck, so its messages go out at once. It returns the panel to
        // local and sends resconfig with ADZIPRESPARA.
        MsgTransction trans = new MsgTransction();
        trans.AddMessage(
            new StringMessage(MsgID.PAUSEDOWNLOADONE, curAppbean.appid),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.local),
            new ObjectMessage(MsgID.ADZIPRESPARA, resconfig),
            new StringMessage(MsgID.CANCELUPDATE, curAppbean.appid)
            );
        trans.Start();

    }

    //开始下载
    public void StartDown()
    {
        if (curAppbean == null) { Debug.LogError("This SubAppbean is null"); return; }

        MsgTransction trans = new MsgTransction();
        // Registers the bean, queues its zip download and moves the panel to download. onCheck
        // below can hold these messages back.
        trans.AddMessage(
            new StringMessage(MsgID.SUBAPPADDSUBBEAN, curAppbean.appid),
            new ObjectMessage(MsgID.ADDZIPIDNET, curAppbean),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.download)//自身转换下载状态
            );
        // With net state 0, the dialog only offers NETWORKSETTING, and the download messages are
        // dropped. With only-wifi set and a net state other than 2, the dialog's confirm button
        // carries the queued messages. Otherwise allow is left unchanged.
        trans.onCheck += () =>
        {
            // The user settings are loaded under the "userbean" key to read the isonlywifi flag.
            DataBase data = new DataBase("userbean");
            UserInfoBean userbean = data.Value as UserInfoBean;
            if (Config.getNetState() == 0)     //网络状态判断   没网络直接返回
            {
                trans.allow = false;
                TipsBean tipsbean = new TipsBean();
                tipsbean.buttonNames = new string[] { "检查设置", "取消" };
                tipsbean.title = "无法连接网络";
                tipsbean.message = "网络失去连接，请检查网络设置并重试";
                tipsbean.yesmsgs = new MessageBase[] { new MessageBase(MsgID.NETWORKSETTING) };
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
            }
            else if (userbean.isonlywifi == 1 && Config.getNetState() != 2)
            {
                trans.allow = false;
                TipsBean tipsbean = new TipsBean();
                tipsbean.buttonNames = new string[] { "继续", "取消" };
                tipsbean.title = "使用运营商网络下载？";
                tipsbean.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tipsbean.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
            }
        };
        trans.Start();
    }





    //恢复下载
    public void ResumeDown()
    {
        if (curAppbean == null)
        {
            Debug.LogError("This SubAppbean is null");
            return;
        }
        MsgTransction trans = new MsgTransction();
        // Same checks as StartDown. The only difference is that RESUMEDOWNLOAD continues the
        // existing task instead of queuing a new zip download.
        trans.AddMessage(
            new StringMessage(MsgID.SUBAPPADDSUBBEAN, curAppbean.appid),
            new StringMessage(MsgID.RESUMEDOWNLOAD, curAppbean.appid),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.download)
            );
        trans.onCheck += () =>
        {
            DataBase data = new DataBase("userbean");
            UserInfoBean userbean = data.Value as UserInfoBean;
            if (Config.getNetState() == 0)     //网络状态判断   没网络直接返回
            {
                trans.allow = false;
                TipsBean tipsbean = new TipsBean();
                tipsbean.buttonNames = new string[] { "检查设置", "取消" };
                tipsbean.title = "无法连接网络";
                tipsbean.message = "网络失去连接，请检查网络设置并重试";
                tipsbean.yesmsgs = new MessageBase[] { new MessageBase(MsgID.NETWORKSETTING) };
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
            }
            else if (userbean.isonlywifi == 1 && Config.getNetState() != 2)
            {
                trans.allow = false;
                TipsBean tipsbean = new TipsBean();
                tipsbean.buttonNames = new string[] { "下载", "取消" };
                tipsbean.title = "使用运营商网络下载？";
                tipsbean.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tipsbean.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
            }

        };
        trans.Start();
    }




    //重新开始下载
    public void RestartDown()
    {
        if (curAppbean == null) { Debug.LogError("This SubAppbean is null"); return; }
        MsgTransction trans = new MsgTransction();
        // Clears the existing task records for this appid before ADDZIPIDNET queues the bean
        // again, so the download starts over.
        trans.AddMessage(
            new StringMessage(MsgID.DELADDZIPIDNET, curAppbean.appid),
            new StringMessage(MsgID.CANCELDOWNTASK, curAppbean.appid),
            new StringMessage(MsgID.DELUNLIST, curAppbean.appid),
            new StringMessage(MsgID.PAUSEDOWNLOADONE, curAppbean.appid),
            new ObjectMessage(MsgID.ADDZIPIDNET, curAppbean),
            new ObjectMessage(MsgID.SUBAPPCHANGETRAN, SubAppPanelTranID.download)//自身转换下载状态
            );
        trans.onCheck += () =>
        {
            DataBase data = new DataBase("userbean");
            UserInfoBean userbean = data.Value as UserInfoBean;
            if (Config.getNetState() == 0)     //网络状态判断   没网络直接返回
            {
                trans.allow = false;
                TipsBean tipsbean = new TipsBean();
                tipsbean.buttonNames = new string[] { "检查设置", "取消" };
                tipsbean.title = "无法连接网络";
                tipsbean.message = "网络失去连接，请检查网络设置并重试";
                tipsbean.yesmsgs = new MessageBase[] { new MessageBase(MsgID.NETWORKSETTING) };
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
            }
            else if (userbean.isonlywifi == 1 && Config.getNetState() != 2)
            {
                trans.allow = false;
                TipsBean tipsbean = new TipsBean();
                tipsbean.buttonNames = new string[] { "继续", "取消" };
                tipsbean.title = "使用运营商网络下载？";
                tipsbean.message = "已开启流量提醒，运营商网络下载会产生超额流量费";
                tipsbean.yesmsgs = trans.messageQueen.ToArray();
                SendMsg(new ObjectMessage(MsgID.SENDTIPS, tipsbean));
            }
        };
        trans.Start();
    }




    //开始安装
    public void start()
    {
        if (curAppbean == null) { Debug.LogError("This SubAppbean is null"); return; }

        // Entering loading first means close() is ignored while the install request is in
        // progress.
        ChangeState(SubAppPanelTranID.loading);
        SendMsg(new ObjectMessage(MsgID.ADINSTALLZIP, resconfig));
    }

    







    #endregion

    public override int MessagePriority()
    {
        return base.MessagePriority();
    }

    /// <summary>
    /// Sent by StopUpdate and start. This class never assigns it itself.
    /// </summary>
    public PacketResConfig resconfig = null;

    #region// fsm

    FSMSystem fsm;
    public void RegisterState(params FSMStateBase[] states)
    {
        // States keep their transition tables. Register them only after their AddTransition calls,
        // as initFSM does.
        fsm.AddState(states);

    }

    public void ChangeState(SubAppPanelTranID tranID)
    {
        // The FSM works with ushort IDs, so the enum value is cast here. Callers pass the target
        // state's ID.
        fsm.PerformTransition((ushort)tranID);
    }

    public ushort getCurState()
    {
        return fsm.CurrentStateID;
    }
    #endregion




    private void Update()
    {
        // iconanim is created in the same call as the other three tweens, so checking it alone is
        // enough. Example: a normalized position of 0.5 seeks to 0, and 0 seeks to 0.5, the end of
        // the icon tweens.
        if (iconanim != null)
        {
            iconanim.Goto(0.5f - scrollrect.verticalNormalizedPosition);
            iconmoveanim.Goto(0.5f - scrollrect.verticalNormalizedPosition);
            infoanim.Goto(0.5f - scrollrect.verticalNormalizedPosition);
            ainfoanim.Goto(1 - scrollrect.verticalNormalizedPosition);
        }
        // Every frame the current state first checks for a transition (Reason) and then runs its
        // behaviour (Act).
        fsm.CurrentState.Reason();
        fsm.CurrentState.Act();
    }
}
