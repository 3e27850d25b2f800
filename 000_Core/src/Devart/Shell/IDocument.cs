using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A document open in the shell: its identity (name, moniker, factory, category), its views and
  /// window, and the steps the document service drives it through (load, activate, save, close).
  /// </summary>
  public interface IDocument : IDisposable
  {
    string Name { get; set; }

    string Moniker { get; }

    /// <summary>The file the document is kept in; empty for a document that has no file.</summary>
    string FileName { get; }

    int ImageId { get; }

    Guid CategoryId { get; }

    INode Item { get; set; }

    IHierarchy Hierarchy { get; set; }

    Control OutlineControl { get; }

    IDocumentViewCollection Views { get; }

    string InitialView { get; }

    IDocumentWindow Window { get; set; }

    bool IsNew { get; }

    bool ReadOnly { get; set; }

    bool Modified { get; }

    bool CanUndo { get; }

    bool CanRedo { get; }

    bool Virtual { get; set; }

    object UndoManager { get; }

    Guid EditorFactoryId { get; set; }

    void OnActivate();

    void OnActiveViewChanging(IDocumentView view, ref bool cancel);

    void OnActiveViewChanged(IDocumentView view);

    void OnClosing(ref SaveOptions saveOptions);

    void OnClose();

    void OpenView(IDocumentView view);

    string MapLogicalView(string viewName);

    void Reload(string moniker);

    void Load(string moniker);

    void Save();

    void Redo();

    void Undo();

    event EventHandler CategoryChanged;
  }
}
