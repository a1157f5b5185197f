/*
 * Keeps shared data objects in a dictionary owned by the DataManager singleton, and routes
 * messages through that manager. Controllers register listener ids with the manager and send
 * messages through it; the manager handles data messages itself and forwards all others to
 * MessageCenter. DataBase reads and writes entries through RegisterData, GetData and UpdateData,
 * and updating a registered id with null removes it. PlayerPrefsBean pairs a key with a string,
 * int or float and can write it to PlayerPrefs when it is built. TagBase maps a type group to one
 * concrete type id and serialises the map as "&group|type" pairs; TypeBase finds the group by
 * rounding its id down to a hundred.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 数据控制器，向数据管理器注册消息并发送消息
/// </summary>
public class DataControllerBase : MonobehaviorListener//控制器本身为侦听器，可以主动处理事件
{
    public ushort[] msgids;
    public DataControllerBase()
    {

    }
    /// <summary>
    /// 注册新事件
    /// </summary>
    /// <param name="msgids"></param>
    public void RegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        // Union drops duplicates, so registering an id twice keeps one copy. msgids must already
        // be non-null, since Union is called on it.
        this.msgids = this.msgids.Union(msgids).ToArray();
        DataManager.Instance.RegisterMessage(listener, msgids);
    }
    /// <summary>
    /// 解除事件绑定
    /// </summary>
    /// <param name="msgids"></param>
    public void UnRegisterSelf(IMessageListener listener, params ushort[] msgids)
    {
        // Except removes every given id from the local list, and the same ids are unregistered
        // from the manager.
        this.msgids = this.msgids.Except(msgids).ToArray();
        DataManager.Instance.UnRegisterMessage(listener, msgids);
    }
    /// <summary>
    /// 发送消息的抽象，界面、场景管理器、资源加载器，3d模型管理器等等
    /// </summary>
    /// <param name="msg"></param>		
    public void SendMsg(MessageBase msg)
    {
        DataManager.Instance.SendMsg(msg);
    }

    public MessageNodeBase GetSelfNode(ushort msgid)
    {
        return DataManager.Instance.GetMessageNode(msgid, this);
    }

    public virtual void HandleError(MessageException e)
    { 
        DataManager.Instance.HandleError(e);
    }

    /// <summary>
    /// Unity calls OnDestroy when the component is destroyed; passing the whole msgids list
    /// unregisters every id this controller still holds.
    /// </summary>
    void OnDestroy()
    {
        if (msgids != null)
            UnRegisterSelf(this, msgids);
    }
}

/// <summary>
/// 数据管理器，单例，储存数据库，供数据的增删查找，增删操作会引发数据通知
/// </summary>
public class DataManager : MsgManagerBase<DataManager>
{
    private Dictionary<string, object> LinkPathPairs = new Dictionary<string, object>();
    public DataManager()
    {

    }

    public void SendMsg(MessageBase msg)
    {
        // Only messages whose id maps to MessageID.DataMsg are handled by this manager's
        // listeners; any other message goes on to the MessageCenter.
        if (msg.getMessageID() == MessageID.DataMsg)
        {
            HandleMessage(msg);
            return;
        }
        MessageCenter.Instance.SendMsg(msg);
    }
    /// <summary>
    /// 新版本分发错误信息
    /// </summary>
    /// <param name="me"></param>
    /// <returns></returns>
    public override bool HandleError(MessageException me)
    {
        // The error is first wrapped in an ObjectMessage and sent through SendMsg, and then the
        // base handler decides the return value.
        SendMsg(new ObjectMessage(QUAROVEL.MsgIDs.ERROR_CENTER_HANDLEDATA_ERROR, me));//处理错误
        return base.HandleError(me);
    }

    public void RegisterData(string id, object data)
    {
        // Duplicate ids are refused with an error log, so the first registered value wins;
        // UpdateData is the way to replace it.
        if (LinkPathPairs.ContainsKey(id))
        {
            UnityEngine.Debug.LogError("DataBase id " + id + "has register");
            return;
        }
        LinkPathPairs[id] = data;
    }
    public void UnRegisterData(string id)
    {
        if (LinkPathPairs.ContainsKey(id))
        {
            LinkPathPairs[id] = null;
            LinkPathPairs.Remove(id);
        }
    }

    public object GetData(string id)
    {
        // Returns null both for an unknown id and for an id stored with null, so callers cannot
        // tell these two cases apart.
        if (LinkPathPairs.ContainsKey(id))
        {
            return LinkPathPairs[id];
        }
        return null;
    }
    public void UpdateData(string id, object data)
    {
        // Only a registered id can be changed. Null data removes the entry instead of storing
        // null, so a later GetData also returns null.
        if (LinkPathPairs.ContainsKey(id))
        {
            if (data != null)
            {
                LinkPathPairs[id] = data;
            }
            else
            {
                UnRegisterData(id);
            }
        }
        else
        {
            Debug.Log("data is not register");
        }
    }
}
/// <summary>
/// Holds one PlayerPrefs entry. Each constructor fills only the matching value property and, when
/// save is true, writes it at once with the matching PlayerPrefs setter. The other value properties
/// keep their defaults.
/// </summary>
public class PlayerPrefsBean
{
    public PlayerPrefsBean(string key, string val, bool save = false)
    {
        Key = key;
        StrValue = val;
        if (save)
        {
            UnityEngine.PlayerPrefs.SetString(Key, StrValue);
        }
    }
    public PlayerPrefsBean(string key, int val, bool save = false)
    {
        Key = key;
        IntValue = val;
        if (save)
        {
            UnityEngine.PlayerPrefs.SetInt(Key, IntValue);
        }
    }
    public PlayerPrefsBean(string key, float val, bool save = false)
    {
        Key = key;
        FloatValue = val;
        if (save)
        {
            UnityEngine.PlayerPrefs.SetFloat(Key, FloatValue);
        }
    }
    public string Key { get; set; }
    public string StrValue { get; set; }
    public int IntValue { get; set; }
    public float FloatValue { get; set; }
}
/*--------------------------------common tools--------------------------------------*/

/// <summary>
/// 普通类型标签控制器，可以用该类型获取具体的特殊类型，使用类型标签的组合达到便捷的访问
/// 自定义的特殊类型
/// </summary>
public class TagBase
{
    Dictionary<ushort, ushort> typelist = new Dictionary<ushort, ushort>();
    public TagBase(string tags)
    {
        // Parses text such as "&100|105&200|201". Entries are split on "&" with empty parts
        // dropped, and each entry is "group|type". A missing "|" or a non-numeric part throws
        // during construction, and a repeated group overwrites the earlier one.
        string[] types = tags.Split(new string[] { "&" }, StringSplitOptions.RemoveEmptyEntries);
        for (ushort i = 0; i < types.Length; i++)
        {
            string[] splite = types[i].Split('|');
            typelist[Convert.ToUInt16(splite[0])] = Convert.ToUInt16(splite[1]);

        }
    }

    public void AddType(TypeBase type)
    {
        // Nothing happens if this exact type id is already stored under any group. Otherwise it is
        // stored under its group and replaces any type already there; for example, type 105 goes
        // under key 100.
        if (!typelist.ContainsValue(type.typeID))
        {
            ushort key = (ushort)type.getTypeID();
            if (typelist.ContainsKey(key))
            {
                typelist[key] = type.typeID;
            }
            else
            {
                typelist.Add(key, type.typeID);
            }

        }

    }

    public void DelType(TypeBase type)
    {
        // Removes the whole group entry, but only if this exact type id is present somewhere in
        // the map.
        if (typelist.ContainsValue(type.typeID))
        {
            typelist.Remove((ushort)type.getTypeID());
        }
    }
    public bool hasType(ushort typeID)
    {
        if (typelist.ContainsValue(typeID))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns the stored type for the group, or the group id itself when none is stored. With
    /// 100→105 stored, group 100 gives 105 and group 200 gives 200.
    /// </summary>
    public ushort GetOneType(TypeID typeID)
    {
        if (typelist.ContainsKey((ushort)typeID))
        {
            return typelist[(ushort)typeID];
        }
        return (ushort)typeID;
    }

    /// <summary>
    /// Produces the "&amp;key|value" format the constructor parses; the leading "&amp;" becomes an
    /// empty entry that the parser drops. An empty map gives an empty string.
    /// </summary>
    public override string ToString()
    {
        string ret = string.Empty;
        foreach (var item in typelist)
        {
            ret += "&" + item.Key + "|" + item.Value;
        }
        return ret;
    }
}
/// <summary>
/// 不同类型的id基类
/// </summary>
public class TypeBase
{
    public ushort typeID;
    public TypeBase(ushort id)
    {
        typeID = id;
    }
    public TypeID getTypeID()
    {
        // Integer division rounds down to a hundred: id 257 gives 257 / 100 * 100 = 200, which is
        // then cast to TypeID as the group.
        return (TypeID)(this.typeID / 100 * 100);
    }
}
