using System;

namespace Devart.SytaTor
{
  public interface ILocation
  {
    LocationType Type { get; }

    string Moniker { get; }

    /// <summary>The data provider the location's objects are read through (its container holds the provider's services).</summary>
    System.Guid ProviderId { get; }
  }
}
