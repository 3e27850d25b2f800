/*
 * Event data that passes an error message to handlers and carries back their chosen ErrorAction.
 */
using System;
using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    class TaskErrorOccurredEventArgs : EventArgs
    {
        public TaskErrorOccurredEventArgs(string message)
        {
            this.Message = message;
        }

        /// <summary>
        /// Holds default(ErrorAction) until a handler assigns it.
        /// </summary>
        public ErrorAction UserAction { get; set; }  

        public string Message { get; private set; }
    }
}
