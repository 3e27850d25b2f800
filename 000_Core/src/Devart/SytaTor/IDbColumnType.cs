using System;

namespace Devart.SytaTor
{
  /// <summary>The data type of a column.</summary>
  public interface IDbColumnType
  {
    string Name { get; }
  }
}
