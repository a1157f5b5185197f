/*
 * Holds one static table from message id to listener nodes, and the list of managers constructed
 * so far. SendMsg picks a manager by the message's band and falls back to its own HandleMessage
 * for bands without one. Dispatch, given a message and its owning manager, copies the listeners of
 * the id and calls them in order. It turns a MessageException into a call to the owner's
 * HandleError. Register and UnRegister change the table under its lock. ApplicationController's
 * Update calls this class's Update each frame, which updates the other managers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QUAROVEL;

/// <summary>
/// Keeps the one listener table and routes each message to the manager of its band.
/// Dispatch is synchronous, higher priority first, over a snapshot of the listeners.
/// </summary>
public class MessageCenter : MsgManagerBase<MessageCenter>
{
    /// <summary>
    /// Static, so every manager shares this one table. Each list is in descending priority, with
    /// equal priorities kept in registration order.
    /// </summary>
    private static Dictionary<ushort, List<MessageNodeBase>> table = new Dictionary<ushort, List<MessageNodeBase>>();
    private static List<IMsgManager> managers = new List<IMsgManager>();

    internal static void AddManager(IMsgManager manager)
    {
        lock (managers)
        {
            managers.Add(manager);
        }
    }

    /// <summary>
    /// Messages of a managed band go to that manager, all others are handled here.
    /// </summary>
    public void SendMsg(MessageBase msg)
    {
        IMsgManager manager = GetManager(msg.getMessageID());
        if (manager != null)
        {
            manager.HandleMessage(msg);
        }
        else
        {
            HandleMessage(msg);
        }
    }

    /// <summary>
    /// Updates every manager constructed so far.
    /// </summary>
    public override void Update()
    {
        IMsgManager[] all;
        // Copied under the lock, so a manager added while the others update does not change the
        // array being looped over.
        lock (managers)
        {
            all = managers.ToArray();
        }
        for (int i = 0; i < all.Length; i++)
        {
            // Skipping itself, if listed, keeps this override from calling itself without end.
            if (all[i] != this)
            {
                all[i].Update();
            }
        }
    }

    /// <summary>
    /// Errors of the bands without a manager: net errors, scene errors, the rest as basic errors.
    /// </summary>
    public override bool HandleError(MessageException me)
    {
        // A missing entry gives band None and so the basic error. Dispatch fills errormsg before
        // calling here. Example: an exception thrown for a NetMsg message is re-sent as
        // ERROR_CENTER_HANDLENET_ERROR.
        MessageBase m = me.errorentry != null ? me.errorentry.errormsg : null;
        MessageID band = m != null ? m.getMessageID() : MessageID.None;
        ushort id = MsgIDs.ERROR_CENTER_HANDLEBASIC_ERROR;
        if (band == MessageID.NetMsg)
        {
            id = MsgIDs.ERROR_CENTER_HANDLENET_ERROR;
        }
        else if (band == MessageID.SceneMsg || band == MessageID.AppMsg)
        {
            id = MsgIDs.ERROR_CENTER_HANDLEAPPLICATION_ERROR;
        }
        SendMsg(new ObjectMessage(id, me));
        return base.HandleError(me);
    }

    /// <summary>
    /// Bands not listed here, such as NetMsg, SceneMsg and ErrorMsg, return null and are handled by
    /// MessageCenter itself.
    /// </summary>
    private IMsgManager GetManager(MessageID band)
    {
        switch (band)
        {
            case MessageID.DownMsg: return DownloadManager.Instance;
            case MessageID.ResourceMsg: return ResourceManager.Instance;
            case MessageID.UIMsg: return UIManager.Instance;
            case MessageID.DataMsg: return DataManager.Instance;
            case MessageID.UserMsg: return UserInfoManager.Instance;
            case MessageID.AppMsg: return ApplicationManager.Instance;
            default: return null;
        }
    }

    internal static void Register(IMessageListener listener, ushort[] msgids)
    {
        if (listener == null || msgids == null)
        {
            return;
        }
        lock (table)
        {
            for (int i = 0; i < msgids.Length; i++)
            {
                List<MessageNodeBase> nodes;
                if (!table.TryGetValue(msgids[i], out nodes))
                {
                    nodes = new List<MessageNodeBase>();
                    table.Add(msgids[i], nodes);
                }
                // A listener already on this id is skipped, so its first priority stays. An id
                // listed twice in msgids adds only one node.
                if (nodes.Exists(n => n.listener == listener))
                {
                    continue;
                }
                // Priority is read once, in the node's constructor, so a later change in
                // MessagePriority does not reorder the node.
                MessageNodeBase node = new MessageNodeBase(msgids[i], listener);
                // after every node of the same or higher priority
                int at = nodes.FindIndex(n => n.priority < node.priority);
                // Example: with priorities [5, 5, 0], a new 5 gets at = 2, after both fives. A new
                // 10 gets 0. A new -1 matches nothing (at = -1) and is appended.
                if (at < 0)
                {
                    nodes.Add(node);
                }
                else
                {
                    nodes.Insert(at, node);
                }
            }
        }
    }

    internal static void UnRegister(IMessageListener listener, ushort[] msgids)
    {
        if (listener == null || msgids == null)
        {
            return;
        }
        lock (table)
        {
            for (int i = 0; i < msgids.Length; i++)
            {
                List<MessageNodeBase> nodes;
                if (!table.TryGetValue(msgids[i], out nodes))
                {
                    continue;
                }
                // Register allows one node per listener and id, so removing the first match
                // removes it. An emptied list stays in the table.
                int at = nodes.FindIndex(n => n.listener == listener);
                if (at >= 0)
                {
                    nodes[at].removed = true;
                    nodes.RemoveAt(at);
                }
            }
        }
    }

    internal static MessageNodeBase GetNode(ushort msgid, IMessageListener listener)
    {
        lock (table)
        {
            List<MessageNodeBase> nodes;
            if (table.TryGetValue(msgid, out nodes))
            {
                return nodes.Find(n => n.listener == listener);
            }
        }
        return null;
    }

    /// <summary>
    /// Calls the listeners of msg in turn until one returns false. A MessageException goes to
    /// owner.HandleError; the dispatch goes on if that returns true.
    /// </summary>
    internal static bool Dispatch(MessageBase msg, IMsgManager owner)
    {
        // Returns false only for a null message or an id with no listeners. A dispatch stopped
        // early by a listener still returns true.
        if (msg == null)
        {
            Debug.LogError("MessageCenter: null message");
            return false;
        }
        MessageNodeBase[] nodes;
        lock (table)
        {
            List<MessageNodeBase> list;
            if (!table.TryGetValue(msg.msgID, out list) || list.Count == 0)
            {
                return false;
            }
            // Listeners run on this copy outside the lock. A handler that registers or unregisters
            // changes the table, not this loop, and a listener added now first hears the next
            // message.
            nodes = list.ToArray();
        }
        for (int i = 0; i < nodes.Length; i++)
        {
            MessageNodeBase node = nodes[i];
            // UnityEngine.Object overloads ==, so a destroyed component compares equal to null
            // even though the reference is still held.
            IMessageListener listener = node.listener;
            // unregistered meanwhile, or a destroyed component
            if (node.removed || (listener is UnityEngine.Object && (listener as UnityEngine.Object) == null))
            {
                continue;
            }
            try
            {
                if (!listener.HandleMessage(msg))
                {
                    break;
                }
            }
            catch (MessageException me)
            {
                // Only missing fields are filled, so an exception that already carries a message
                // and a node keeps them.
                if (me.errorentry == null)
                {
                    me.errorentry = new ErrorHandleEntry();
                }
                if (me.errorentry.errormsg == null)
                {
                    me.errorentry.errormsg = msg;
                }
                if (me.errorentry.errornode == null)
                {
                    me.errorentry.errornode = node;
                }
                // an error while handling an error is only logged, or it could loop
                if (msg.getMessageID() == MessageID.ErrorMsg)
                {
                    Debug.LogError("Error while handling " + msg + ": " + me);
                    continue;
                }
                // The owner decides: false stops the remaining listeners, true moves on to the
                // next one.
                if (!owner.HandleError(me))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                // Any other exception is logged, and the next listener still runs.
                Debug.LogError("Exception in " + listener.GetType().Name + " handling " + msg + ": " + e);
            }
        }
        return true;
    }
}
