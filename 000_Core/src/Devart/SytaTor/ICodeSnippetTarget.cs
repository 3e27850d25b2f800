using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Where a code snippet can be inserted (a document or its editor).
  /// </summary>
  public interface ICodeSnippetTarget
  {
    void InsertSnippet(ICodeFragment snippet);
  }
}
