/*
 * Carries one download progress report as event data: a state object, byte counts and a
 * percentage. All four values are fixed at construction because every setter is private.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell.Common.HttpHandler
{
    public class DownloadProgressEventArgs : EventArgs
    {

        #region Constructor
        /// <summary>
        /// Stores the four values as given, with no checks. ProgressPercentage is not derived from
        /// the byte counts, so whoever raises the event must keep them consistent, e.g. 512 of 2048
        /// bytes with 25.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DownloadProgressEventArgs(object objectState, long bytesReceived, long totalBytesToReceive, int progressPercentage)
        {
            ObjectState = objectState;
            BytesReceived = bytesReceived;
            TotalBytesToReceive = totalBytesToReceive;
            ProgressPercentage = progressPercentage;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Opaque to this class; it is only passed through to the handler.
        /// </summary>
        public object ObjectState
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        public long BytesReceived
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public long TotalBytesToReceive
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }

        public int ProgressPercentage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get;
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set;
        }
        #endregion
    }
}
