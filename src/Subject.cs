/*
 * Holds a set of observers and sends event ids with a payload to all of them, either queued
 * through Notify and sent later by ApplyNotify, or at once through NotifyImmediately. Observer
 * additions and removals are queued too and applied before and after each dispatch, so a handler
 * that subscribes or leaves during a walk never changes observerList mid-iteration. Queued
 * notifications live in pooled Notification slots marked valid while pending and reused once sent.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 目标 --主动发送消息
/// </summary>
class Subject
{
    class Notification
    {
        public int eventId;
        public object eventParam;
        /// <summary>
        /// True while the slot holds an unsent notification; false means the slot is free for
        /// reuse.
        /// </summary>
        public bool valid;
    }

    private LinkedList<Observer> observerList = new LinkedList<Observer>();
    private List<Notification> notifyList = new List<Notification>( 256 );

    private List<Observer> registerOpList = new List<Observer>( 64 );
    private List<Observer> unregisterOpList = new List<Observer>( 64 );

    #region 注册状态变更部分

    public void RegisterObserver(Observer observer)
    {
        registerOpList.Add(observer);
        // Cancels a pending removal, so the later of the two requests wins.
        unregisterOpList.Remove(observer);
    }
    public void UnregisterObserver(Observer observer)
    {
        unregisterOpList.Add(observer);
        registerOpList.Remove(observer);
    }

    public bool IsRegistered(Observer observer)
    {
        // Pending registrations count as registered, while a pending removal does not yet clear
        // membership.
        return observerList.Contains(observer) || registerOpList.Contains(observer);
    }
    #endregion

    #region 通知部分

    protected void Notify(int eventId, object eventParam)
    {
        Notification notification = null;

        // Takes the first free slot: with slots 0 and 2 pending and slot 1 free, slot 1 is reused,
        // and the list grows only when no slot is free.
        for (int i = 0; i < notifyList.Count; i++)
        {
            if (!notifyList[i].valid)
            {
                notification = notifyList[i];
                break;
            }
        }

        if (notification == null)
        {
            notification = new Notification();
            notifyList.Add(notification);
        }

        notification.eventId = eventId;
        notification.eventParam = eventParam;
        notification.valid = true;
    }

    protected void NotifyImmediately(int eventId, object eventParam)
    {
        ApplyRegister();
        ApplyUnregister();

        // Each observer applies its own queued handler changes around just its own call.
        for (LinkedListNode<Observer> node = observerList.First; node != null; node = node.Next)
        {
            node.Value.ApplyRegister();
            node.Value.OnNotify(eventId, eventParam, this);
            node.Value.ApplyUnregister();
        }

        ApplyRegister();
        ApplyUnregister();
    }
    protected void ApplyNotify()
    {
        ApplyRegister();
        ApplyUnregister();

        for (LinkedListNode<Observer> node = observerList.First; node != null; node = node.Next)
        {
            // Handlers queued by observers since the last pass are attached before any
            // notification goes out.
            node.Value.ApplyRegister();
        }


        if (notifyList.Count > 0)
        {
            // Count is re-read each pass, so a slot taken by a handler at an index after j is
            // still sent in this call, while one taken at an earlier, already freed index waits
            // for the next ApplyNotify.
            for (int j = 0; j < notifyList.Count; j++)
            {
                if (!notifyList[j].valid)
                {
                    continue;
                }

                for (LinkedListNode<Observer> node = observerList.First; node != null; node = node.Next)
                {
                    node.Value.OnNotify(notifyList[j].eventId, notifyList[j].eventParam, this);
                }

                // Freed after its dispatch, so a Notify from OnNotify takes another slot.
                notifyList[j].valid = false;
            }
        }

        // Handler removals requested during dispatch take effect only after every queued
        // notification has been sent.
        for (LinkedListNode<Observer> node = observerList.First; node != null; node = node.Next)
        {
            node.Value.ApplyUnregister();
        }

        ApplyRegister();
        ApplyUnregister();
    }

    #endregion
    #region 处理注册 反注册的函数
    protected void ApplyRegister()
    {
        if (registerOpList.Count > 0)
        {
            for (int i = 0; i < registerOpList.Count; i++)
            {
                // Skips observers already present, so a duplicate registration adds nothing.
                if (observerList.Contains(registerOpList[i]))
                {
                    continue;
                }

                observerList.AddLast(registerOpList[i]);
            }

            registerOpList.Clear();
        }
    }

    protected void ApplyUnregister()
    {
        if (unregisterOpList.Count > 0)
        {
            for (int i = 0; i < unregisterOpList.Count; i++)
            {
                observerList.Remove(unregisterOpList[i]);
            }

            unregisterOpList.Clear();
        }
    }
    #endregion
}
