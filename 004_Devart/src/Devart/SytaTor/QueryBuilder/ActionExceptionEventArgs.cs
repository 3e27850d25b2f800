/*
 * Event data that pairs an exception, fixed when the object is built, with a Handled flag that any
 * handler can read and set.
 */
using System;

namespace Devart.SytaTor.QueryBuilder
{
    internal class ActionExceptionEventArgs : EventArgs
    {
        public ActionExceptionEventArgs(Exception e)
        {
            Exception = e;
        }

        Exception _exception;

        public Exception Exception
        {
            get { return _exception; }
            private set { _exception = value; }
        }

        bool _handled;

        public bool Handled
        {
            get { return _handled; }
            set { _handled = value; }
        }
    }
}
