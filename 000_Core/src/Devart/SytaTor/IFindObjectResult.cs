using System;

namespace Devart.SytaTor
{
  /// <summary>One object that an object search found.</summary>
  public interface IFindObjectResult
  {
    string Name { get; }

    string Owner { get; }

    /// <summary>The object it belongs to (a column's table), or null.</summary>
    string OwnerObject { get; }
  }
}
