using System;

namespace Devart.Shell
{
    /// <summary>
    /// Primary object bus for the MDO logger event source.
    /// </summary>
    /// <remarks>Received events from this object, if there is a need, 
    /// will be repackaged and delegated to the outside world with new senders and custom event datas as MDO objects.</remarks>
    internal sealed class LoggerEventsBus : ILoggerEventSource, IOutput
    {
        /// <summary>
        /// Null until SetSender is called. Every event is raised with this publisher as sender
        /// rather than the bus.
        /// </summary>
        private object sender;

        public LoggerEventsBus()
        {
        }

        internal void SetSender(object publisher)
        {
            sender = publisher;
        }

        /// <summary>
        /// Occurs when logger receives message on its <see cref="IOutput"/> interface.
        /// </summary>
        public event LoggerMessageEventHandler Message;

        /// <summary>
        /// Occurs when logger receives error on its <see cref="IOutput"/> interface.
        /// </summary>
        public event LoggerErrorEventHandler Error;

        /// <summary>
        /// Occurs when logger receives progress message on its <see cref="IOutput"/> interface.
        /// </summary>
        public event LoggerProgressEventHandler Progress;

        /// <summary>
        /// Occurs when logger receives warning on its <see cref="IOutput"/> interface.
        /// </summary>
        public event LoggerWarningEventHandler Warning;

        /// <summary>
        /// Occurs when operation start was requested on logger.
        /// </summary>
        public event LoggerOperationEventHandler OperationStarted;

        /// <summary>
        /// Occurs when operation end was requested.
        /// </summary>
        public event LoggerOperationEventHandler OperationFinished;

        /// <summary>
        /// With no subscribers the message is dropped.
        /// </summary>
        public void WriteMessage(string message)
        {
            if (this.Message != null)
                this.Message(this.sender, new LoggerMessageEventArgs(message));
        }

        public void WriteError(string message)
        {
            if (this.Error != null)
                this.Error(this.sender, new LoggerErrorEventArgs(message));
        }

        public void WriteWarning(string message)
        {
            if (this.Warning != null)
                this.Warning(this.sender, new LoggerWarningEventArgs(message));
        }

        public void WriteProgress(string message)
        {
            if (this.Progress != null)
                this.Progress(this.sender, new LoggerProgressEventArgs(message));
        }

        /// <summary>
        /// The identifier is passed along so subscribers can tell progress streams apart.
        /// </summary>
        public void WriteProgress(string message, string progressIdentifier)
        {
            if (this.Progress != null)
                this.Progress(this.sender, new LoggerProgressEventArgs(message, progressIdentifier));
        }

        /// <summary>
        /// Start and finish are raised independently, and nothing pairs them.
        /// </summary>
        public void WriteOperationStart(string operationDescription)
        {
            if (this.OperationStarted != null)
                this.OperationStarted(this.sender, new LoggerOperationEventArgs(operationDescription));
        }

        public void WriteOperationFinished(string operationDescription)
        {
            if (this.OperationFinished != null)
                this.OperationFinished(this.sender, new LoggerOperationEventArgs(operationDescription));
        }
    }
}
