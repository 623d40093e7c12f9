/*
 * Routes each dispatched value to the handlers registered for the key that keySelector computes
 * from it. Handlers sharing a key are chained into one multicast delegate, and a value whose key
 * has no handlers is dropped.
 */
using System;
using System.Collections.Generic;

namespace Landenor.Helpers.DesignPatterns
{
    /// <summary>
    /// Dispatches a value to the handlers added for the key of the value.
    /// </summary>
    [Serializable]
    public class Dispatcher<TValue, TKey> : IDispatcher<TValue>
    {
        protected Func<TValue, TKey> keySelector;
        protected Dictionary<TKey, Action<TValue>> dispatchHandlers = new Dictionary<TKey, Action<TValue>>();

        public Dispatcher(Func<TValue, TKey> keySelector)
        {
            this.keySelector = keySelector;
        }

        public void AddDispatchHandler(TKey key, Action<TValue> dispatchHandler)
        {
            Action<TValue> dispatchHandlers;
            // For a new key TryGetValue leaves the local null, and null plus a delegate is that
            // delegate, so first and later handlers take one path.
            this.dispatchHandlers.TryGetValue(key, out dispatchHandlers);
            this.dispatchHandlers[key] = dispatchHandlers + dispatchHandler;
        }

        public void Dispatch(TValue val)
        {
            Action<TValue> dispatchHandlers;
            if (this.dispatchHandlers.TryGetValue(keySelector(val), out dispatchHandlers) && dispatchHandlers != null)
            {
                dispatchHandlers(val);
            }
        }
    }
}
