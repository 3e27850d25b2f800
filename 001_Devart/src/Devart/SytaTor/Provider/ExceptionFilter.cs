using System;

namespace Devart.SytaTor.Provider
{
    /// <summary>
    /// Returns true when the given exception is accepted.
    /// </summary>
    internal delegate bool ExceptionFilter(Exception e);
}
