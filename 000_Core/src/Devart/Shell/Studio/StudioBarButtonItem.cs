using System;
using System.Collections.Generic;
using DevExpress.XtraBars;

namespace Devart.Shell.Studio
{
  /// <summary>
  /// A button of the main window's bars that can tell its owner when the program's visual style
  /// (skin) changes, so that the owner recolours what it shows in the button's drop-down; the
  /// handlers are detached when the item is disposed.
  /// </summary>
  public class StudioBarButtonItem : BarButtonItem
  {
    private readonly List<EventHandler> skinChangedHandlers = new List<EventHandler>();
    private IVisualStyleService visualStyle;

    /// <summary>Calls the handler each time the visual style changes.</summary>
    public void AddSkinChangedHandler(EventHandler handler)
    {
      if (handler == null)
        return;
      if (this.visualStyle == null)
      {
        this.visualStyle = ServiceManager.VisualStyle;
        if (this.visualStyle != null)
          this.visualStyle.StyleChanged += OnStyleChanged;
      }
      this.skinChangedHandlers.Add(handler);
    }

    public void RemoveSkinChangedHandler(EventHandler handler)
    {
      this.skinChangedHandlers.Remove(handler);
    }

    private void OnStyleChanged(object sender, EventArgs e)
    {
      foreach (EventHandler handler in this.skinChangedHandlers.ToArray())
        handler(this, e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (this.visualStyle != null)
          this.visualStyle.StyleChanged -= OnStyleChanged;
        this.visualStyle = null;
        this.skinChangedHandlers.Clear();
      }
      base.Dispose(disposing);
    }
  }
}
