/*
 * Declares a disposable listener that attaches to and detaches from a host manager, and an
 * ICommandTarget with availability, update and invoke members.
 */
using System;
using Devart.Shell;

namespace CompletionServices
{

    internal interface IHostManagerListener : IDisposable
    {

        void Attach(Devart.SytaTor.ZalbeLia.IHostManager hostManager);
        void Detach(Devart.SytaTor.ZalbeLia.IHostManager hostManager);
    }

    internal interface IAvailableCommandTarget : ICommandTarget
    {

        /// <summary>
        /// Status is passed by reference, so an implementation can change the caller's value in
        /// place.
        /// </summary>
        void UpdateCommand(ICommand command, ref CommandStatus status, object args);
        bool IsAvaliable { get; }
        void InvokeCommand(ICommand command, ref CommandStatus status, object args);
    }
}
