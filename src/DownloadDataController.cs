/*
 * Keeps two registries keyed by string: orders grouped by CreatorID in singly linked chains kept
 * in registration order, and tasks per id in chains sorted by ascending Priority. Nodes are linked
 * and unlinked through their next field, and an unlinked node has its next cleared. Unregistering
 * an order also drops the whole task chain stored under its CreatorID, and deleteAlldata empties
 * the order registry one chain at a time.
 */
using System.Collections.Generic;
using UnityEngine;

public class DownloadDataController : DataControllerBase {

    public Dictionary<string, OrderBase> orderTree = new Dictionary<string, OrderBase>();
    protected Dictionary<string, TaskBase> tasks = new Dictionary<string, TaskBase>();

    private void Start()
    {
    }

    void Update()
    {

    }
    #region register unregister
    public void RegisterOrder(OrderBase order) {
        if (order == null)
        {
            return;
        }
        // The first order for a CreatorID becomes the chain head. Any later one is appended after
        // the current tail, so the chain keeps registration order.
        if (!orderTree.ContainsKey(order.CreatorID))
        {
            orderTree.Add(order.CreatorID, order);
        }
        else
        {
            OrderBase temp = orderTree[order.CreatorID];
            while (temp.next != null)
            {
                temp = temp.next;
            }
            temp.next = order;
        }
    }

    public void RegisterDownTask(string id, TaskBase task) {

        if (task == null) {
            Debug.LogError("add node = null");
            return;
        }

        if (!tasks.ContainsKey(id))
            tasks.Add(id, task);
        else {
            TaskBase temp = tasks[id];
            if (temp.Priority > task.Priority) { task.next = temp; tasks[id] = task; }   //比当前链表头结点大
            else {
                // Equal priorities are walked past, so a new task goes after every task with the
                // same Priority. Example: for chain 1,3,3,5 and a new 3, the walk passes both 3s
                // and stops before 5, giving 1,3,3,3,5. A new 0 instead passes the head test above
                // and becomes the head.
                while (temp.next != null && temp.next.Priority <= task.Priority) {
                    temp = temp.next;
                }

                if (temp.next != null) { task.next = temp.next; }
                temp.next = task;
            }
        }

    }
    public void UnRegisterOrder(OrderBase order)
    {
        if (order == null)
        {
            Debug.LogError("UnRegister DownloadInfo = null");
            return;
        }
        if (!orderTree.ContainsKey(order.CreatorID))
        {
            Debug.LogError("The DownloadInfo already has been UnRegister");
            return;
        }
        // The task chain under the order's CreatorID is dropped as a whole: the head loses its
        // next link and the key is removed.
        if (tasks.ContainsKey(order.CreatorID))
        {
            TaskBase temp = tasks[order.CreatorID];
            if (temp.next != null) {
                temp.next = null;
            }
            temp = null;
            tasks.Remove(order.CreatorID);
        }
        OrderBase orderNode = orderTree[order.CreatorID];
        // Without braces, the first else belongs to the next-null test and the second to orderNode
        // == order. Removing the head promotes its successor to the dictionary value.
        if (orderNode == order)
            if (orderNode.next == null)
            {
                orderTree.Remove(order.CreatorID);
                order = null;
            }
            else {
                orderTree[order.CreatorID] = orderNode.next;
                orderNode.next = null;
            }
        else {
            // Walks to the node just before order. If order is not in the chain, the walk ends on
            // the tail and the chain is left unchanged.
            while (orderNode.next != null && orderNode.next != order)
            {
                orderNode = orderNode.next;
            }
            if (orderNode.next != null)
            {
                orderNode.next = order.next;
                order.next = null;
            }
            else
                orderNode.next = null;
        }
    }
    public void UnRegisterDownTask(string id, TaskBase task) {

        if (task == null) {
            Debug.LogError("add node = null");
            return;
        }
        if (!tasks.ContainsKey(id)) {
            Debug.LogError("tasks not contains this id = "+id);
            return;
        }

        TaskBase temp = tasks[id];
        if (temp == task)
            if (temp.next == null)
            {
                tasks.Remove(id);
                temp = null;
            }
            else {
                tasks[id] = temp.next;
                temp.next = null;
            }

        else
        {
            // A task that is not found in the chain leaves it unchanged and, unlike a missing id,
            // logs nothing.
            while (temp.next != null && temp.next != task)
            {
                temp = temp.next;
            }
            if (temp.next != null)
            {
                TaskBase t = temp.next;
                temp.next = temp.next.next;
                t.next = null;
            }
            else
                temp.next = null;
        }
    }

    /// <summary>
    /// 正在下载的数据
    /// </summary>
    public void deleteAlldata() {
        // The keys are copied first because UnRegisterOrder removes dictionary entries, which
        // would break an enumeration of orderTree.Keys.
        List<string> keys = new List<string>(orderTree.Keys);
        for (ushort a = 0; a< keys.Count; a++)
        {
            string key = keys[a];
            // deleteself runs before unregistering, while the order is still reachable through the
            // dictionary; unregistering the head promotes the next order of the chain, which goes
            // the same way until the key is gone.
            while (orderTree.ContainsKey(key))
            {
                orderTree[key].deleteself();
                UnRegisterOrder(orderTree[key]);
            }
        }
    }
    #endregion
}
