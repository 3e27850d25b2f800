/*
 * Disposable contract for clients that attach to and detach from an IHostManager.
 */
using System;
using Devart.SytaTor.ZalbeLia;

namespace ZalbeLiaInternal
{
    internal interface IHostManagerClient : IDisposable
    {
        #region Operations        

        void Attach(IHostManager hostManager);

        void Detach(IHostManager hostManager);

        #endregion
    }
}
