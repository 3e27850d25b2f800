using System;

namespace Devart.SytaTor
{
  public interface ILocation
  {
    LocationType Type { get; }

    string Moniker { get; }
  }
}
