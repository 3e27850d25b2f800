/*
 * Contract for objects that can be attached to and detached from a host manager, and then
 * disposed.
 */
using System;
using Devart.SytaTor.ZalbeLia;

namespace CompletionHosts
{
    internal interface IHostManagerHandler : IDisposable
    {
        void AttachHostManager(IHostManager host);
        void DetachHostManager(IHostManager host);
    }
}
