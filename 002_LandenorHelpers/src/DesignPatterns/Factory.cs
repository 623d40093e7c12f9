using System;
using System.Collections.Generic;

namespace Landenor.Helpers.DesignPatterns
{
    /// <summary>
    /// Creates instances from a source, with the create handler bound to the key of the source.
    /// </summary>
    public class Factory<TInstance, TSource, TKey>
    {
        protected Func<TSource, TKey> keySelector;
        protected Dictionary<TKey, Func<TSource, TInstance>> createInstanceHandlers = new Dictionary<TKey, Func<TSource, TInstance>>();

        public Factory(Func<TSource, TKey> keySelector)
        {
            this.keySelector = keySelector;
        }

        public void SetCreateInstanceHandler(TKey key, Func<TSource, TInstance> createInstanceHandler)
        {
            createInstanceHandlers[key] = createInstanceHandler;
        }

        public TInstance CreateInstance(TSource source)
        {
            return createInstanceHandlers[keySelector(source)](source);
        }
    }
}
