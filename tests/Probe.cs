using System.Collections.Generic;
using System.Linq;

// Records what it hears on the ids (in order; some are sent from worker threads) and lets every
// message go on.
public class Probe : IMessageListener
{
    public readonly List<MessageBase> heard = new List<MessageBase>();
    readonly ushort[] ids;
    public Probe(params ushort[] ids) { this.ids = ids; MessageCenter.Instance.RegisterMessage(this, ids); }
    public bool HandleMessage(MessageBase msg) { lock (heard) heard.Add(msg); return true; }
    public int MessagePriority() { return 1000; }
    public bool Has(ushort id) { lock (heard) return heard.Any(m => m.msgID == id); }
    public ushort[] Ids() { lock (heard) return heard.Select(m => m.msgID).ToArray(); }
    public void Stop() { MessageCenter.Instance.UnRegisterMessage(this, ids); }
}
