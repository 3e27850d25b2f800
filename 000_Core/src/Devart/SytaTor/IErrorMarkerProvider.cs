using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document that marks an error in its text.
  /// </summary>
  public interface IErrorMarkerProvider
  {
    void CreateErrorMarker(IError error);
  }
}
