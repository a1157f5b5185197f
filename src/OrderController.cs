using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the live orders (one per CreatorID) and each order's task chain (linked by next, head
/// under the order id).
/// </summary>
public class OrderController : DataControllerBase
{
    public Dictionary<string, OrderBase> orderTree = new Dictionary<string, OrderBase>();
    protected Dictionary<long, TaskBase> tasks = new Dictionary<long, TaskBase>();

    /// <summary>
    /// Appends the task at the tail, so the chain keeps creation order.
    /// </summary>
    public void RegisterTask(long orderid, TaskBase task)
    {
        if (task == null)
        {
            Debug.LogError("add task = null");
            return;
        }
        if (!tasks.ContainsKey(orderid))
        {
            tasks.Add(orderid, task);
            return;
        }
        TaskBase temp = tasks[orderid];
        while (temp.next != null)
        {
            temp = temp.next;
        }
        temp.next = task;
    }

    /// <summary>
    /// Unlinks the task by reference; removing the head promotes its next. The task's next is
    /// cleared, so callers read it first.
    /// </summary>
    public void UnRegisterTask(long orderid, TaskBase task)
    {
        if (task == null)
        {
            Debug.LogError("remove task = null");
            return;
        }
        if (!tasks.ContainsKey(orderid))
        {
            Debug.LogError("tasks not contains this id = " + orderid);
            return;
        }
        TaskBase temp = tasks[orderid];
        if (temp == task)
        {
            if (temp.next == null)
                tasks.Remove(orderid);
            else
                tasks[orderid] = temp.next;
            task.next = null;
            return;
        }
        while (temp.next != null && temp.next != task)
        {
            temp = temp.next;
        }
        if (temp.next != null)
        {
            temp.next = task.next;
            task.next = null;
        }
    }

    /// <summary>
    /// Frees the order's CreatorID; with deletetasks its task chain is dropped too.
    /// </summary>
    public void UnRegisterOrder(OrderBase order, bool deletetasks)
    {
        if (order == null)
        {
            Debug.LogError("UnRegister order = null");
            return;
        }
        if (order.CreatorID != null && orderTree.ContainsKey(order.CreatorID) && orderTree[order.CreatorID] == order)
        {
            orderTree.Remove(order.CreatorID);
        }
        if (deletetasks && tasks.ContainsKey(order.id))
        {
            tasks.Remove(order.id);
        }
    }

    public void deleteAlldata()
    {
        List<string> keys = new List<string>(orderTree.Keys);
        for (int i = 0; i < keys.Count; i++)
        {
            OrderBase order = orderTree[keys[i]];
            order.deleteself();
            UnRegisterOrder(order, true);
        }
        tasks.Clear();
    }
}
