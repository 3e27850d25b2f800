using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A location of declarations (a file, a server, a project item: 047's ProjectLocation derives from it):
  /// its kind, moniker and data provider. Two locations are equal when they are of one class and name the
  /// same place.
  /// </summary>
  public class Location : ILocation
  {
    public Location(LocationType type, string moniker, Guid providerId)
    {
      Type = type;
      Moniker = moniker;
      ProviderId = providerId;
    }

    public LocationType Type { get; }

    public string Moniker { get; }

    public Guid ProviderId { get; }

    public override bool Equals(object obj)
    {
      Location location = obj as Location;
      return location != null && location.GetType() == GetType() && location.Type == Type && location.Moniker == Moniker && location.ProviderId == ProviderId;
    }

    public override int GetHashCode()
    {
      return Type.GetHashCode() ^ (Moniker ?? string.Empty).GetHashCode() ^ ProviderId.GetHashCode();
    }
  }
}
