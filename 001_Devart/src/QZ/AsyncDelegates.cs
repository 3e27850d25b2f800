/*
 * Declares delegate types for a boolean check, an exception predicate and an async-operation
 * callback.
 */
using System;

using Devart.Shell;

namespace QZ
{
    internal delegate bool Condition();
    internal delegate bool ExceptionFilter(Exception e);
    internal delegate void AsyncOperationHandler(AsyncOperationEventArgs e);
}
