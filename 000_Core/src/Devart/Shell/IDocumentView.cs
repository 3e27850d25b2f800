using System;

namespace Devart.Shell
{
  /// <summary>
  /// One view of a document (text, design, data...): its names, the control that shows it and
  /// whether it is shown.
  /// </summary>
  public interface IDocumentView
  {
    string Name { get; }

    string Caption { get; }

    string ToolTip { get; }

    string UIContext { get; }

    string ShortcutContext { get; }

    int ImageId { get; }

    bool Visible { get; set; }

    bool CanShowWhenHidden { get; }

    bool ShowInSelector { get; }

    IDocumentViewControl Control { get; }

    /// <summary>The document the view belongs to (set when the document registers the view).</summary>
    IDocument Document { get; }

    event EventHandler VisibleChanged;
  }
}
