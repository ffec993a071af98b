using System;

namespace Multimedia
{
    /// <summary>
    /// This exception is to be thrown if
    /// timeSetEvent returned a 0 value indicating
    /// a timer start failure.
    /// </summary>
    public class TimerStartException : ApplicationException
    {
        /// <summary>
        /// Carries only a message; no inner exception or error code is kept.
        /// </summary>
        public TimerStartException(string message) : base(message) { }
    }
}
