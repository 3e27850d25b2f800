using System;

namespace Devart.SytaTor
{
  /// <summary>The statement written for each row.</summary>
  public enum DmlType
  {
    Insert,
    Update,
    Delete
  }
}
