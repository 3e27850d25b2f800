using System;

namespace Devart.SytaTor
{
  /// <summary>The object search window (FindObjectControl) as the Find Object command drives it.</summary>
  public interface IFindObjectControl
  {
    ObjectSearchMode CurrentMode { get; set; }

    IDataConnectionSupport ConnectionSupport { get; set; }

    string InitialDatabase { get; set; }

    /// <summary>Takes the search provider of the given data provider.</summary>
    void SetProvider(Guid provider);
  }
}
