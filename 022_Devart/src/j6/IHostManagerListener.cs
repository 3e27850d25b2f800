/*
 * Declares a disposable listener that is attached to and detached from a host manager.
 */
namespace j6
{
    using System;
    using Devart.SytaTor.ZalbeLia;

    internal interface IHostManagerListener : IDisposable
    {
        void Attach(IHostManager hostManager);
        void Detach(IHostManager hostManager);
    }
}
