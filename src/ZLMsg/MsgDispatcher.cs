using System;
using System.Collections.Generic;

namespace ZLMsg
{
    public interface IMsgReceiver { }

    public interface IMsgSender { }

    public interface IMsgParam { }

    public class MsgParamInt : IMsgParam
    {
        public int param;

        public void SetParam(int _param)
        {
            param = _param;
        }
    }

    /// <summary>
    /// Handlers of one id run in the order they were registered. A receiver that is a destroyed Unity object gets
    /// no more messages.
    /// </summary>
    public static class MsgDispatcher
    {
        private static Dictionary<int, List<KeyValuePair<IMsgReceiver, Action<IMsgParam>>>> m_Handlers = new Dictionary<int, List<KeyValuePair<IMsgReceiver, Action<IMsgParam>>>>();

        public static void RegisterLogicMsg(IMsgReceiver receiver, int msgId, Action<IMsgParam> handler)
        {
            if (!m_Handlers.TryGetValue(msgId, out var list))
            {
                list = new List<KeyValuePair<IMsgReceiver, Action<IMsgParam>>>();
                m_Handlers[msgId] = list;
            }
            list.Add(new KeyValuePair<IMsgReceiver, Action<IMsgParam>>(receiver, handler));
        }

        /// <summary>
        /// Removes every handler the receiver registered for the id, so a new lambda passed here still removes the
        /// one registered before.
        /// </summary>
        public static void UnRegisterLogicMsg(IMsgReceiver receiver, int msgId, Action<IMsgParam> handler)
        {
            if (m_Handlers.TryGetValue(msgId, out var list))
            {
                list.RemoveAll(h => ReferenceEquals(h.Key, receiver));
            }
        }

        public static void SendLogicMsg(IMsgSender sender, int msgId, IMsgParam param = null)
        {
            if (!m_Handlers.TryGetValue(msgId, out var list))
            {
                return;
            }
            list.RemoveAll(IsDestroyed);
            foreach (var handler in list.ToArray())
            {
                if (list.Contains(handler) && !IsDestroyed(handler))
                {
                    handler.Value(param);
                }
            }
        }

        private static bool IsDestroyed(KeyValuePair<IMsgReceiver, Action<IMsgParam>> handler)
        {
            return handler.Key is UnityEngine.Object obj && obj == null;
        }
    }
}
