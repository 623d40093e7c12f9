// Stand-in for UnityEngine.UnityException (Unity 4): thrown by the engine, e.g. for an input name that is not set up.
using System;

namespace UnityEngine
{
    public class UnityException : Exception
    {
        public UnityException()
        {
        }

        public UnityException(string message) : base(message)
        {
        }

        public UnityException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
