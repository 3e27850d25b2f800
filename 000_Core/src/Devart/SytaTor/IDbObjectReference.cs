using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A reference from one model to another by kind and name (under the reference of its parent), and
  /// the object it resolved to.
  /// </summary>
  public interface IDbObjectReference
  {
    IDbObjectModel Object { get; set; }

    IDbObjectReference Parent { get; set; }

    DbObjectType Type { get; set; }

    string Name { get; }

    string Description { get; }

    /// <summary>Where the reference stands in its script, or null.</summary>
    ILocation Location { get; }

    /// <summary>What the reference carries beside its name (a numbered procedure's number).</summary>
    object Data { get; set; }
  }
}
