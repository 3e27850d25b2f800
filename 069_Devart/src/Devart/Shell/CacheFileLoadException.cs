/*
 * Wraps a failure to load the cache file, keeping its underlying cause.
 */
using System;

namespace Devart.Shell {
    internal class CacheFileLoadException : Exception {
        public CacheFileLoadException(string message, Exception innerException) : base(message, innerException) { }
    }
}
