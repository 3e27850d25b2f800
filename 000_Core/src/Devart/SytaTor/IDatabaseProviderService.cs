using System;
using System.Collections;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database providers that the studio has, by position, id string or id.
  /// </summary>
  public interface IDatabaseProviderService : ICollection
  {
    IDatabaseProvider this[int index] { get; }

    IDatabaseProvider this[string idString] { get; }

    IDatabaseProvider this[Guid id] { get; }
  }
}
