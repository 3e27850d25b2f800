/*
 * Wraps another exception as a backup error, reusing the inner exception's message.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor
{
    public class BackupException : Exception
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BackupException(Exception innerException) : base(innerException.Message, innerException) { }
    }
}
