using System;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>Creates the program's text editors and tells which one is active.</summary>
  [Guid("DF0EFE4B-91DF-405D-9E7E-9E9EC4680A04")]
  public interface ITextEditorService : IService
  {
    /// <summary>The editor that has the focus last; null when none.</summary>
    ITextEditor ActiveEditor { get; }

    event EventHandler ActiveEditorChanged;

    /// <summary>A new editor control of the given kind.</summary>
    object CreateEditor(TextEditorType editorType);
  }
}
