/*
 * Exception carrying another exception's message, keeping that exception as inner.
 */
using System;

internal class OperationWrapperException : Exception
{
    public OperationWrapperException(Exception innerException) : base(innerException.Message, innerException)
    {
    }
}
