using System;
using System.Collections.Generic;

namespace Tordalor.Events
{
    /// <summary>
    /// Listeners are kept per event type, in the order they were added.
    /// </summary>
    public class EventServiceImpl : EventService
    {
        private readonly Dictionary<Type, List<Delegate>> listeners = new Dictionary<Type, List<Delegate>>();

        public void AddListener<TYPE_EVENT>(Action<TYPE_EVENT> parListener)
        {
            List<Delegate> vListeners;
            if (!listeners.TryGetValue(typeof(TYPE_EVENT), out vListeners))
            {
                vListeners = new List<Delegate>();
                listeners.Add(typeof(TYPE_EVENT), vListeners);
            }
            vListeners.Add(parListener);
        }

        public void RemoveListener<TYPE_EVENT>(Action<TYPE_EVENT> parListener)
        {
            List<Delegate> vListeners;
            if (listeners.TryGetValue(typeof(TYPE_EVENT), out vListeners))
            {
                vListeners.Remove(parListener);
            }
        }

        public void Raise<TYPE_EVENT>(TYPE_EVENT parEvent)
        {
            List<Delegate> vListeners;
            if (!listeners.TryGetValue(typeof(TYPE_EVENT), out vListeners))
            {
                return;
            }

            // A copy is walked, so listeners may add or remove listeners while the event runs;
            // one removed meanwhile is not called any more, one added is called from the next event.
            foreach (Delegate vListener in vListeners.ToArray())
            {
                if (vListeners.Contains(vListener))
                {
                    ((Action<TYPE_EVENT>) vListener)(parEvent);
                }
            }
        }
    }
}
