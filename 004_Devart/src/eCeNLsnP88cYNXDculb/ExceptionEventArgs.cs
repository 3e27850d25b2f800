/*
 * Carries an exception to event handlers along with a flag they can set. The exception is fixed at
 * construction, while IsHandled stays writable and starts false.
 */
using TableSourceInfo;
using System;
using System.Runtime.CompilerServices;

namespace eCeNLsnP88cYNXDculb
{
    internal class ExceptionEventArgs : EventArgs
    {
        private Exception error;
        private bool isHandled;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExceptionEventArgs(Exception e)
        {
            // The value is stored as given, so a null exception is accepted.
            Error = e;
        }

        public Exception Error
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return error;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set
            {
                error = value;
            }
        }

        /// <summary>
        /// The flag starts as false until some holder of the args sets it.
        /// </summary>
        public bool IsHandled
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return isHandled;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                isHandled = value;
            }
        }
    }
}
