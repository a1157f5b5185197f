/*
 * Probe listeners append their tag to one shared list whenever a message reaches them, so each
 * test reads dispatch order straight from that list. MessageCenter.Instance and
 * DataManager.Instance are singletons shared across tests, so each test uses its own message id
 * and unregisters its probes before it returns. The error test passes a throw raised on a
 * DataManager listener through to a MessageCenter listener. Step states log each state-machine
 * hook, so the last test can check the order of entry and transition.
 */
using System.Collections.Generic;
using Xunit;

// Message dispatch and the state machine: the rules the rest of the program rests on.
public class MessagingTests
{
    /// <summary>
    /// Logs its tag before running onMessage and returns goOn; the dispatcher reads that return to
    /// decide whether lower-priority listeners still get the message.
    /// </summary>
    class Probe : IMessageListener
    {
        public readonly List<string> log;
        readonly string tag;
        readonly int priority;
        public bool goOn = true;
        public System.Action<MessageBase> onMessage;
        public Probe(List<string> log, string tag, int priority) { this.log = log; this.tag = tag; this.priority = priority; }
        public bool HandleMessage(MessageBase msg) { log.Add(tag); if (onMessage != null) onMessage(msg); return goOn; }
        public int MessagePriority() { return priority; }
    }

    [Fact]
    public void DispatchRunsByPriorityAndStopsOnFalse()
    {
        var log = new List<string>();
        var low = new Probe(log, "low", 1);
        var high = new Probe(log, "high", 10);
        var mid = new Probe(log, "mid", 5);
        MessageCenter.Instance.RegisterMessage(low, 30901);
        MessageCenter.Instance.RegisterMessage(high, 30901);
        MessageCenter.Instance.RegisterMessage(mid, 30901);
        MessageCenter.Instance.SendMsg(new MessageBase(30901));
        // Registered in the order 1, 10, 5, the probes still run highest priority first, giving
        // high, mid, low.
        Assert.Equal(new[] { "high", "mid", "low" }, log);

        log.Clear();
        // Once mid returns false, dispatch stops there and low (priority 1) is never reached.
        mid.goOn = false;
        MessageCenter.Instance.SendMsg(new MessageBase(30901));
        Assert.Equal(new[] { "high", "mid" }, log);
        // Without these removals, the probes would stay on the shared singleton after the test.
        MessageCenter.Instance.UnRegisterMessage(low, 30901);
        MessageCenter.Instance.UnRegisterMessage(high, 30901);
        MessageCenter.Instance.UnRegisterMessage(mid, 30901);
    }

    [Fact]
    public void ListenerThatUnregistersDuringDispatchLetsTheOthersRun()
    {
        var log = new List<string>();
        var first = new Probe(log, "first", 10);
        var second = new Probe(log, "second", 5);
        // First removes itself while handling the first send, so the second send reaches only
        // second: first, second, second.
        first.onMessage = m => MessageCenter.Instance.UnRegisterMessage(first, 30902);
        MessageCenter.Instance.RegisterMessage(first, 30902);
        MessageCenter.Instance.RegisterMessage(second, 30902);
        MessageCenter.Instance.SendMsg(new MessageBase(30902));
        MessageCenter.Instance.SendMsg(new MessageBase(30902));
        Assert.Equal(new[] { "first", "second", "second" }, log);
        MessageCenter.Instance.UnRegisterMessage(second, 30902);
    }

    [Fact]
    public void ExceptionGoesToTheBandsHandleError()
    {
        // A data-band listener throws; DataManager.HandleError reports it as 12007.
        var log = new List<string>();
        var thrower = new Probe(log, "thrower", 1);
        thrower.onMessage = m => { throw new MessageException(); };
        MessageException reported = null;
        var errors = new Probe(log, "errors", 1);
        errors.onMessage = m => reported = (m as ObjectMessage).value as MessageException;
        DataManager.Instance.RegisterMessage(thrower, 18999);
        MessageCenter.Instance.RegisterMessage(errors, QUAROVEL.MsgIDs.ERROR_CENTER_HANDLEDATA_ERROR);
        DataManager.Instance.SendMsg(new MessageBase(18999));
        Assert.NotNull(reported);
        // The reported exception carries the id of the message being handled when the throw
        // happened, here 18999.
        Assert.Equal(18999, reported.errorentry.errormsg.msgID);
        DataManager.Instance.UnRegisterMessage(thrower, 18999);
        MessageCenter.Instance.UnRegisterMessage(errors, QUAROVEL.MsgIDs.ERROR_CENTER_HANDLEDATA_ERROR);
    }

    /// <summary>
    /// Each hook logs "enter", "leave" or "copy from&gt;to" with the state ids, so the test can
    /// assert the order in which hooks fire.
    /// </summary>
    class Step : FSMStateBase
    {
        readonly List<string> log;
        public Step(ushort id, List<string> log) { stateID = id; this.log = log; }
        public override void DoEnter() { log.Add("enter " + ID); }
        public override void DoBeforeLeaving() { log.Add("leave " + ID); }
        public override void CopyStateData(FSMStateBase previous) { log.Add("copy " + previous.ID + ">" + ID); }
        public override void Reason() { }
        public override void Act() { }
    }

    [Fact]
    public void StateMachineEntersFirstStateAndOrdersTheHooks()
    {
        var log = new List<string>();
        var a = new Step(1, log);
        var b = new Step(2, log);
        // Only state 1 maps transition 20, to state 2; state 2 lists no transitions.
        a.AddTransition(20, 2);
        var fsm = new FSMSystem();
        // Adding the states enters the first one at once, so the log already holds "enter 1".
        fsm.AddState(a, b);
        Assert.Equal(new[] { "enter 1" }, log);

        fsm.PerformTransition(99); // not listed by state 1: ignored
        Assert.Equal(1, fsm.CurrentStateID);

        fsm.PerformTransition(20);
        // A transition leaves the old state, copies its data into the new one, then enters the new
        // one.
        Assert.Equal(new[] { "enter 1", "leave 1", "copy 1>2", "enter 2" }, log);
        Assert.Same(b, fsm.CurrentState);
    }
}
