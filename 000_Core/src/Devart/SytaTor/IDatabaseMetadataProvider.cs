using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// The metadata of a database, read through a connection.
  /// </summary>
  public interface IDatabaseMetadataProvider : IMetadataProvider
  {
    IDataConnectionSupport ConnectionSupport { get; set; }
  }
}
