using System;

namespace Devart.SytaTor
{
  /// <summary>The tool window that lists what an object search found.</summary>
  public interface IFindObjectResultsControl
  {
    int ResultCount { get; }

    IFindObjectResult this[int index] { get; }

    /// <summary>The text searched for in data.</summary>
    string DataMask { get; }

    /// <summary>The condition (a format with the column's name as {0}) that finds the searched data.</summary>
    string DataMaskConverted { get; }
  }
}
