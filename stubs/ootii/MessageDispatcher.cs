// Small working replacement of the ootii Message Dispatcher (com.ootii.Messages): only the members
// the game calls. Messages are delivered at once to the listeners of their type.
using System.Collections.Generic;

namespace com.ootii.Messages
{
    public delegate void MessageHandler(IMessage rMessage);

    public interface IMessage
    {
    }

    public class Message : IMessage
    {
    }

    public static class MessageDispatcher
    {
        private static readonly Dictionary<string, List<MessageHandler>> s_listeners = new Dictionary<string, List<MessageHandler>>();

        /// <summary>
        /// Registers the handler for the message type. Listeners are always added at once, so
        /// rImmediate changes nothing here.
        /// </summary>
        public static void AddListener(string rMessageType, MessageHandler rHandler, bool rImmediate = false)
        {
            List<MessageHandler> handlers;
            if (!s_listeners.TryGetValue(rMessageType, out handlers))
            {
                handlers = new List<MessageHandler>();
                s_listeners.Add(rMessageType, handlers);
            }
            if (!handlers.Contains(rHandler))
            {
                handlers.Add(rHandler);
            }
        }

        public static void RemoveListener(string rMessageType, MessageHandler rHandler, bool rImmediate = false)
        {
            List<MessageHandler> handlers;
            if (s_listeners.TryGetValue(rMessageType, out handlers))
            {
                handlers.Remove(rHandler);
            }
        }

        /// <summary>
        /// Delivers a message of the type to its listeners now. A listener whose object was
        /// destroyed is dropped instead of called.
        /// </summary>
        public static void SendMessage(string rType)
        {
            List<MessageHandler> handlers;
            if (!s_listeners.TryGetValue(rType, out handlers) || handlers.Count == 0)
            {
                return;
            }

            Message message = new Message();

            // A copy, since handlers may add or remove listeners (for example by deactivating
            // their object).
            MessageHandler[] copy = handlers.ToArray();
            for (int i = 0; i < copy.Length; i++)
            {
                // Removed by an earlier handler of this message.
                if (!handlers.Contains(copy[i]))
                {
                    continue;
                }

                UnityEngine.Object target = copy[i].Target as UnityEngine.Object;
                if (target is not null && target == null)
                {
                    handlers.Remove(copy[i]);
                    continue;
                }
                copy[i](message);
            }
        }
    }
}
