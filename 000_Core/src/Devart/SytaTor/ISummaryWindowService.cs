using System;

namespace Devart.SytaTor
{
  /// <summary>The summary window's service: the controller that loads the summary of an object's type.</summary>
  [System.Runtime.InteropServices.Guid("2E6144A8-8FAE-432D-B29F-E495CD437973")]
  public interface ISummaryWindowService
  {
    /// <summary>The controller for objects of the type; null where none is registered.</summary>
    ISummaryController GetController(Type objectType);
  }
}
