using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Where a repository keeps the large texts of its models while it lives.
  /// </summary>
  public interface IPropertiesCache : IDisposable
  {
  }
}
