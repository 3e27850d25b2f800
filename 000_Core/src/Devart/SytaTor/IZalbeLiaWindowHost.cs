using System;

namespace Devart.SytaTor
{
  public interface IZalbeLiaWindowHost
  {
    /// <summary>The language source of the hosted editor's text (an IDbEditorSource in a SQL editor).</summary>
    Devart.Shell.LanguageService.IEditorSource EditorSource { get; }
  }
}
