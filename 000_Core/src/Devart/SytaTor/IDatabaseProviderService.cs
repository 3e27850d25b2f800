using System;
using System.Collections;

namespace Devart.SytaTor
{
  /// <summary>
  /// The database providers that the studio has, by position, id string or id.
  /// </summary>
  [System.Runtime.InteropServices.Guid("EC10469E-ABDF-4759-B1CD-FB9027CB1BA4")]
  public interface IDatabaseProviderService : ICollection
  {
    IDatabaseProvider this[int index] { get; }

    IDatabaseProvider this[string idString] { get; }

    IDatabaseProvider this[Guid id] { get; }
  }
}
