using System;

namespace Dazzle.AppMonitor.WpfUi
{
    /// <summary>
    /// Generic Event args class that does something.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class EventArgs<T> : System.EventArgs
    {
        /// <summary>
        /// The property that this class does something about.
        /// </summary>
        public T Value { get; private set; }
        
        /// <summary>
        /// A constructor requiring a value to do something about.
        /// </summary>
        /// <param name="value">A parameter that this class does something about.</param>
        public EventArgs(T value)
        {
            // Value is set only here, so it stays fixed once the event is raised. A null is stored
            // as given when T is a reference type.
            Value = value;
        }
    }
}
