using System;

namespace Devart.Shell
{
    /// <summary>
    /// Thrown when cached data cannot be loaded. The underlying cause is kept as the inner
    /// exception.
    /// </summary>
    internal class CacheFileLoadException : Exception
    {
        public CacheFileLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
