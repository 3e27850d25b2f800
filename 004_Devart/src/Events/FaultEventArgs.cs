/*
 * Event data holding an exception, fixed at construction, and a handled flag that starts false and
 * can be read or changed afterward.
 */
using System;

namespace Events
{
    internal class FaultEventArgs : EventArgs
	{
		private Exception exception;
		private bool handled;

		public FaultEventArgs(Exception e)
		{
			SetException(e);
		}

		public Exception GetException()
		{
			return exception;
		}

		private void SetException(Exception e)
		{
			exception = e;
		}

        public bool GetHandled()
        {
            return handled;
        }

        public void SetHandled(bool e)
        {
            handled = e;
        }
	}
}
