/*
 * Wraps a value so that assigning one not equal to it by EqualityComparer<T>.Default raises
 * OnAppliedChange with the sender field and the old and new values. Assigning an equal value
 * changes nothing and raises nothing.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

namespace Landenor.Helpers.DesignPatterns
{
    /// <summary>
    /// Holds a value and raises OnAppliedChange(sender, {oldValue, newValue}) when the value changes.
    /// </summary>
    [Serializable]
    public class ObserverSubject<T>
    {
        public class ChangeEventArgs : EventArgs
        {
            public T oldValue;
            public T newValue;
        }

        [SerializeField]
        protected T _val;

        /// <summary>
        /// Neither Unity nor XML serialization keeps sender, so a deserialized instance reports
        /// changes with a null sender until it is set.
        /// </summary>
        [NonSerialized]
        [XmlIgnore]
        public object sender;

        public event EventHandler<ChangeEventArgs> OnAppliedChange;

        public ObserverSubject()
        {
        }

        public ObserverSubject(T val)
        {
            _val = val;
        }

        public ObserverSubject(object sender, T val)
        {
            this.sender = sender;
            _val = val;
        }

        public T val
        {
            get { return _val; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_val, value))
                {
                    return;
                }
                T oldValue = _val;
                // The value is stored before the handlers run, so a handler reading val sees the
                // new value.
                _val = value;
                if (OnAppliedChange != null)
                {
                    OnAppliedChange(sender, new ChangeEventArgs { oldValue = oldValue, newValue = value });
                }
            }
        }
    }
}
