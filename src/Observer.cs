/*
 * Keeps per-event lists of handlers and calls them in registration order when a Subject dispatches
 * an event id. Register and unregister requests are only queued; the Subject calls ApplyRegister
 * before dispatch and ApplyUnregister after it, so a handler that changes subscriptions while
 * being called never alters a list during its own walk.
 */
using System.Collections.Generic;

/// <summary>
/// 观察者 -- 被动接受消息
/// </summary>
class Observer
{
    public delegate void OnEvent(object eventParam, Subject subject);

    private struct EventOperation
    {
        public int eventId;
        public OnEvent eventFunc;
    }

    /// <summary>
    /// Maps event id to its handlers; a list emptied by unregistering stays in the map.
    /// </summary>
    private Dictionary<int, LinkedList<OnEvent>> eventDict = new Dictionary<int, LinkedList<OnEvent>>();

    private List<EventOperation> registerOpList = new List<EventOperation>(16);
    private List<EventOperation> unregisterOpList = new List<EventOperation>(16);
    #region 注册，注销
    protected void RegisterEvent(int eventId, OnEvent eventFunc)
    {
        EventOperation eventOp = new EventOperation();
        eventOp.eventId = eventId;
        eventOp.eventFunc = eventFunc;
        registerOpList.Add(eventOp);
    }

    protected void UnregisterEvent(int eventId, OnEvent eventFunc)
    {
        EventOperation eventOp = new EventOperation();
        eventOp.eventId = eventId;
        eventOp.eventFunc = eventFunc;
        unregisterOpList.Add(eventOp);
    }
    #endregion

    public void OnNotify(int eventId, object eventParam, Subject subject)
    {
        LinkedList<OnEvent> list;

        // Ids with no entry are ignored.
        if (eventDict.TryGetValue(eventId, out list))
        {
            for (LinkedListNode<OnEvent> node = list.First; node != null; node = node.Next)
            {
                node.Value(eventParam, subject);
            }
        }
    }
    #region 处理注册反注册

    public void ApplyRegister()
    {
        if (registerOpList.Count > 0)
        {
            for (int i = 0; i < registerOpList.Count; i++)
            {
                LinkedList<OnEvent> list;

                if (!eventDict.TryGetValue(registerOpList[i].eventId, out list))
                {
                    list = new LinkedList<OnEvent>();
                    eventDict.Add(registerOpList[i].eventId, list);
                }
                // A handler registered twice is kept twice and runs twice per event.
                list.AddLast(registerOpList[i].eventFunc);
            }

            registerOpList.Clear();
        }
    }

    public void ApplyUnregister()
    {
        if (unregisterOpList.Count > 0)
        {
            for (int i = 0; i < unregisterOpList.Count; i++)
            {
                LinkedList<OnEvent> list;

                if (eventDict.TryGetValue(unregisterOpList[i].eventId, out list))
                {
                    // Delegate equality compares target and method, so a fresh delegate made from
                    // the same method matches; only its first occurrence is removed.
                    list.Remove(unregisterOpList[i].eventFunc);
                }
            }

            unregisterOpList.Clear();
        }
    }
    #endregion
}
