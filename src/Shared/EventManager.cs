using System;
using System.Collections.Generic;

namespace Shared
{
    /// <summary>
    /// Named events of the program: a flow raises an event by its name, and whoever waits for it
    /// registers a handler under that name.
    /// </summary>
    public static class EventManager
    {
        static readonly Dictionary<string, EventHandler> handlers = new Dictionary<string, EventHandler>();

        public static void Register(string name, EventHandler handler)
        {
            lock (handlers)
            {
                EventHandler existing;
                handlers.TryGetValue(name, out existing);
                handlers[name] = existing + handler;
            }
        }

        public static void Unregister(IEnumerable<string> names, EventHandler handler)
        {
            lock (handlers)
            {
                foreach (var name in names)
                {
                    EventHandler existing;
                    if (handlers.TryGetValue(name, out existing))
                        handlers[name] = existing - handler;
                }
            }
        }

        public static void Raise(string name, object sender)
        {
            EventHandler handler;
            lock (handlers)
                handlers.TryGetValue(name, out handler);
            handler?.Invoke(sender, EventArgs.Empty);
        }
    }
}
