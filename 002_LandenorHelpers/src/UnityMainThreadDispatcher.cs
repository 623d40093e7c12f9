/*
 * Exposes one shared ThreadDispatcher through the Singleton helper; the private constructor stops
 * outside code from using new.
 */
#region

using UnityEngine;

#endregion

namespace Landenor.Helpers
{
    public class UnityMainThreadDispatcher : ThreadDispatcher
    {

        public static UnityMainThreadDispatcher Instance { get { return DesignPatterns.Singleton<UnityMainThreadDispatcher>.Instance; } }

        private UnityMainThreadDispatcher() { }
    }
}
