using System;

namespace RP
{
  /// <summary>
  /// Ошибка создания или загрузки файла кэша.
  /// </summary>
  internal class CacheLoadException : Exception
  {
    public CacheLoadException(string message)
      : base(message)
    {
    }

    /// <summary>
    /// The fixed message points at the inner exception, which holds the real cause.
    /// </summary>
    public CacheLoadException(Exception innerException)
      : base("Creating or loading a cache file failed. See the InnerException.", innerException)
    {
    }
  }
}
