using System.Collections.Generic;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The service description's types, keyed by name (MetadataLoader matches the keys
  /// case-insensitively).
  /// </summary>
  internal sealed class WsdlMetadata
  {
    internal Dictionary<string, WsdlType> Types { get; set; }
  }
}
