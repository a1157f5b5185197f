using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The scenes the start builds, and the UI code running on them.
public class SceneAndUiTests
{
    // Sends the message that asks BrowserApplicationCtrl for a scene and runs frames until that
    // scene's controller has sent `last`; returns the scene-chain ids heard on the way.
    static List<ushort> Load(MessageBase ask, string scene, ushort last)
    {
        // a load still running (an earlier test's) drops a new ask: let it end first
        Assert.True(FrameLoop.RunUntil(World.SceneSettled, 20));
        var probe = new Probe(21003, 15025, 21002, 18082, 18085, last);
        MessageCenter.Instance.SendMsg(ask);
        bool done = FrameLoop.RunUntil(() => SceneManager.GetActiveScene().name == scene && probe.Has(last), 20);
        FrameLoop.RunFrames(3);
        probe.Stop();
        Assert.True(done, "the scene " + scene + " did not reach its active state");
        return probe.Ids().ToList();
    }

    static void InBrowserScene()
    {
        World.Boot();
        if (SceneManager.GetActiveScene().name != "BrowserSceneugui")
            Load(new MessageBase(27018), "BrowserSceneugui", 18085);
    }

    static DialogTipUI OpenTip(TipsBean tip)
    {
        InBrowserScene();
        var group = GameObject.Find("Canvas/DialogTipUI").GetComponent<CanvasGroup>();
        // a tip still opening or closing is let finish and closed first, so this one opens from rest
        DialogTipUI dialog = group.GetComponent<DialogTipUI>();
        System.Func<string, object> field = name => typeof(DialogTipUI).GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
        Assert.True(FrameLoop.RunUntil(() => field("coroutine") == null, 10));
        if ((bool)field("isopen")) dialog.close(true);
        Assert.True(FrameLoop.RunUntil(() => !(bool)field("isopen") && !group.blocksRaycasts, 10));
        MessageCenter.Instance.SendMsg(new ObjectMessage(15004, tip));
        // open: the fade-in and the 0.4 s slide of "div" run, then the dialog counts as open
        Assert.True(FrameLoop.RunUntil(() => (bool)field("isopen") && field("coroutine") == null && group.blocksRaycasts, 5));
        return group.GetComponent<DialogTipUI>();
    }

    [Fact]
    public void SceneLoadReachesTheBookshelfActiveState()
    {
        World.Boot();
        if (SceneManager.GetActiveScene().name == "BrowserSceneugui")
            Load(new ObjectMessage(27014, new SceneBean("mainSceneugui", SceneType.inbulid)), "mainSceneugui", 15048);
        var heard = Load(new MessageBase(27018), "BrowserSceneugui", 18085);
        // old scene told (21003), new scene loaded and fitted (15025), its controller activated
        // (21002), which asks for the local then the cloud book lists (then fits the UI again)
        heard.RemoveAll(id => id == 15048);
        Assert.Equal(new ushort[] { 21003, 15025, 21002, 18082, 18085 }, heard.GetRange(0, 5).ToArray());

        // with time paused (27011) a load still ends, so the next one is not dropped
        Load(new ObjectMessage(27014, new SceneBean("mainSceneugui", SceneType.inbulid)), "mainSceneugui", 15048);
        MessageCenter.Instance.SendMsg(new MessageBase(27011));
        try
        {
            Load(new MessageBase(27018), "BrowserSceneugui", 18085);
            Assert.True(FrameLoop.RunUntil(World.SceneSettled, 20));
        }
        finally
        {
            Time.timeScale = 1;
        }
    }

    [Fact]
    public void DetailPanelFindsItsBottomButtonsThroughGetUI()
    {
        InBrowserScene();
        var panel = GameObject.Find("Canvas/SubAppPanelCtrl").GetComponent<SubAppPanelCtrl>();
        foreach (string path in new[] { "bottom/DownButton", "bottom/UpdateButton", "bottom/StartButton" })
        {
            MsgUIBehaviour ui = panel.GetUI(path);
            Assert.NotNull(ui);
            Assert.Equal("Canvas/SubAppPanelCtrl/" + path, StandIn.PathOf(ui.gameObject));
            Assert.NotNull(ui.GetComponent<Button>());
        }
    }

    [Fact]
    public void TipYesButtonSendsTheTipsMessages()
    {
        var probe = new Probe(30931, 30932);
        OpenTip(new TipsBean
        {
            title = "t", message = "m", buttonNames = new[] { "yes", "no" },
            yesmsgs = new[] { new MessageBase(30931), new MessageBase(30932) }
        });
        Assert.Equal("m", GameObject.Find("Canvas/DialogTipUI/div/errormsg").GetComponent<Text>().text);
        Assert.Empty(probe.heard);
        StandInInput.Execute("click Canvas/DialogTipUI/div/YesButton");
        probe.Stop();
        Assert.Equal(new ushort[] { 30931, 30932 }, probe.Ids());
    }

    [Fact]
    public void TipCloseTweenEndsAndItsOnCompleteClosesThePanel()
    {
        var probe = new Probe(30933);
        DialogTipUI tip = OpenTip(new TipsBean { buttonNames = new[] { "yes", "no" }, yesmsgs = new[] { new MessageBase(30933) } });
        var group = tip.GetComponent<CanvasGroup>();
        tip.close(true);
        // the 0.2 s slide down of "div" is still running: the panel still takes clicks
        Assert.True(group.blocksRaycasts);
        Assert.True(FrameLoop.RunUntil(() => !group.blocksRaycasts, 5));
        Assert.Equal(0f, group.alpha);
        StandInInput.Execute("click Canvas/DialogTipUI/div/YesButton");
        probe.Stop();
        Assert.Empty(probe.heard);
    }
}
