/*
 * Carries the data of a transfer progress event: two progress values, descriptions, status,
 * message and any exception. TransferDescription is fixed by the constructor, and the other
 * properties can be set only inside the assembly.
 */
using System;
using System.Diagnostics;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    [DebuggerDisplay("{OperationDescription}")]
    internal sealed class TaskExecutionProgressEventArgs : EventArgs
    {
        public int TransferProgress { get; internal set; }

        public int OperationProgress { get; internal set; }

        public string TransferDescription { get; private set; }

        public string OperationDescription { get; internal set; }

        public string Status { get; internal set; }

        public string Message { get; internal set; }

        public Exception Exception { get; internal set; }

        public TaskExecutionProgressEventArgs(string transferDescription = null)
        {
            this.TransferDescription = transferDescription;
        }
    }
}
