/*
 * Single point for raising exceptions by category. Each virtual ThrowFor method rethrows the given
 * exception unchanged, and the shared Instance uses that behaviour. Because the constructor is
 * protected, only subclasses can replace a category's handling.
 */
using Devart.Common;
using System;
using System.Runtime.Remoting;

namespace Devart.Common {
    internal class ErrorReporter {
        protected ErrorReporter() {
        }

        public virtual void ThrowForError(Exception exception) =>
            throw exception;

        public virtual void ThrowForFailure(Exception exception) =>
            throw exception;

        public virtual void ThrowForCancel(Exception exception) =>
            throw exception;

        public virtual void ThrowForAbort(Exception exception) =>
            throw exception;

        public static readonly ErrorReporter Instance = new ErrorReporter();
    }
}
