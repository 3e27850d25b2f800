using System;

namespace Devart.SytaTor
{
  public interface IDbObjectDocument
  {
    /// <summary>Whether the document keeps its object when another one is opened (the view is frozen).</summary>
    bool IsPinned { get; set; }
  }
}
