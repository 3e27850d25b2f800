using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// A document that gives the outline tool window its outline.
  /// </summary>
  public interface IOutlinedDocument
  {
    IOutline GetOutline();
  }
}
