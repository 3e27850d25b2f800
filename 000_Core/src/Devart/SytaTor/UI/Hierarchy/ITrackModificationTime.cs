using System;

namespace Devart.SytaTor.UI.Hierarchy
{
  /// <summary>
  /// A node that remembers when its file or folder was last written.
  /// </summary>
  public interface ITrackModificationTime
  {
    DateTime ModificationTime { get; set; }
  }
}
