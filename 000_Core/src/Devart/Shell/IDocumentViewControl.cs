using System;
using System.Xml;

namespace Devart.Shell
{
  /// <summary>
  /// The control that shows a document view. It knows its document, reports its own changes and
  /// can write its state to XML and read it back.
  /// </summary>
  public interface IDocumentViewControl : IDisposable
  {
    IDocument Document { get; set; }

    /// <summary>The document view the control shows, or null while the control is not a view of a document.</summary>
    IDocumentView DocumentView { get; }

    bool HasDataToSerialize { get; }

    bool Modified { get; set; }

    event EventHandler Changed;

    void LoadFromXml(XmlReader reader);

    void SaveToXml(XmlWriter writer, bool isUndo = false);
  }
}
