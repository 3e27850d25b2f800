using System;
using System.Collections.Generic;

namespace Devart.Shell.Common.Document
{
  /// <summary>
  /// A view of a document: its name (the key among the document's views), the caption and image
  /// of its button, the UI and shortcut contexts that are active while it is shown, and the
  /// control that shows it.
  /// </summary>
  public class DocumentView : IDocumentView, IUIContextProvider
  {
    private readonly string name;
    private readonly string caption;
    private readonly string toolTip;
    private string uiContext;
    private string shortcutContext;
    private readonly int imageId;
    private readonly bool showInSelector;
    private bool visible;
    private IDocumentViewControl control;
    private IDocument document;

    public DocumentView(string name, string caption, string uiContext, string shortcutContext, int imageId)
      : this(name, caption, null, uiContext, shortcutContext, imageId, true)
    {
    }

    public DocumentView(string name, string caption, string uiContext, string shortcutContext, int imageId, bool showInSelector)
      : this(name, caption, null, uiContext, shortcutContext, imageId, showInSelector)
    {
    }

    public DocumentView(string name, string caption, string toolTip, string uiContext, string shortcutContext, int imageId, bool showInSelector)
    {
      this.name = name;
      this.caption = caption;
      this.toolTip = toolTip;
      this.uiContext = uiContext;
      this.shortcutContext = shortcutContext;
      this.imageId = imageId;
      this.showInSelector = showInSelector;
      this.CanShowWhenHidden = showInSelector;
    }

    public string Name
    {
      get { return this.name; }
    }

    public string Caption
    {
      get { return this.caption; }
    }

    public string ToolTip
    {
      get { return this.toolTip; }
    }

    public string UIContext
    {
      get { return this.uiContext; }
      set { this.uiContext = value; }
    }

    /// <summary>The view's UI context, which the document window activates while the view is shown (071 DocumentWindow.Contexts).</summary>
    public IEnumerable<string> Contexts
    {
      get
      {
        if (!string.IsNullOrEmpty(this.uiContext))
          yield return this.uiContext;
      }
    }

    public string ShortcutContext
    {
      get { return this.shortcutContext; }
      set { this.shortcutContext = value; }
    }

    public int ImageId
    {
      get { return this.imageId; }
    }

    /// <summary>Whether the view is offered in the window's view selector.</summary>
    public bool ShowInSelector
    {
      get { return this.showInSelector; }
    }

    /// <summary>Whether the view's command is shown while the view itself is hidden (the View menu's entry of a SQL
    /// document's Design view): as the document asks for its view in the selector.</summary>
    public bool CanShowWhenHidden { get; set; }

    public bool Visible
    {
      get { return this.visible; }
      set
      {
        if (this.visible == value)
          return;
        this.visible = value;
        EventHandler handler = this.VisibleChanged;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
    }

    public IDocumentViewControl Control
    {
      get { return this.control; }
      set { this.control = value; }
    }

    /// <summary>The document the view belongs to; the document sets it when it registers the view.</summary>
    public IDocument Document
    {
      get { return this.document; }
      set { this.document = value; }
    }

    public event EventHandler VisibleChanged;

    public override string ToString()
    {
      return this.name;
    }
  }
}
