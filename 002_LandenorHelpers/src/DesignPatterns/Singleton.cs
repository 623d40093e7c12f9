using System;

namespace Landenor.Helpers.DesignPatterns
{
    /// <summary>
    /// Singleton of a plain class, created on first use through its private parameterless constructor.
    /// </summary>
    public static class Singleton<TClass> where TClass : class
    {
        private static volatile TClass _instance = null;
        private static object _lock = new object();

        public static TClass Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                        {
                            _instance = (TClass)Activator.CreateInstance(typeof(TClass), true);
                        }
                    }
                }
                return _instance;
            }
        }
    }
}
