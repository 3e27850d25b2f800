/*
 * Wraps any exception as a link failure, keeping its message and keeping the original as the inner
 * exception.
 */
using System;

namespace Devart.SytaTor.SourceControl
{
    internal class LinkException : Exception
    {
        public LinkException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }
    }
}
