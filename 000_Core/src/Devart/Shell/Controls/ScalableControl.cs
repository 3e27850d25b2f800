using System;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell.Controls
{
  /// <summary>
  /// The base of the shell's user controls (pages, editors, views). It scales itself from its
  /// design font (the 6x13 baseline) to its window's font once, when PerformFontScaling is called,
  /// then lets the derived control lay out again (OnFontScaled, AdjustControls); and it passes on
  /// changes of the shell's visual style while it has a window handle.
  /// </summary>
  public class ScalableControl : UserControl, IScalableControl
  {
    private bool fontScaled;
    private IVisualStyleService visualStyleService;

    /// <summary>True once PerformFontScaling has run.</summary>
    public bool IsFontScaled
    {
      get { return fontScaled; }
    }

    /// <summary>Whether PerformFontScaling scales the control and its children (true by default).</summary>
    public bool ScaleControls { get; set; } = true;

    /// <summary>Whether the control follows its active child itself rather than through the form (a designer setting).</summary>
    public bool UseCustomActiveControlTracking { get; set; }

    public void PerformFontScaling()
    {
      if (fontScaled || !ScaleControls)
        return;
      fontScaled = true;
      SuspendLayout();
      try
      {
        AutoScaleDimensions = new SizeF(6F, 13F);
        AutoScaleMode = AutoScaleMode.Font;
        PerformAutoScale();
      }
      finally
      {
        ResumeLayout(true);
      }
      OnFontScaled();
    }

    /// <summary>Called after the control is scaled; the default lays the controls out again.</summary>
    protected virtual void OnFontScaled()
    {
      AdjustControls();
    }

    /// <summary>Fits the child controls to the control's size; nothing by default.</summary>
    protected virtual void AdjustControls()
    {
    }

    /// <summary>Called with the shell's visual style when the control's handle is made, and each time the style changes; nothing by default.</summary>
    protected virtual void OnVisualStyleChanged(IVisualStyleService visualStyle)
    {
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      if (DesignMode || visualStyleService != null)
        return;
      visualStyleService = ServiceManager.VisualStyle;
      if (visualStyleService == null)
        return;
      visualStyleService.StyleChanged += VisualStyleService_StyleChanged;
      OnVisualStyleChanged(visualStyleService); // the style the control starts in
    }

    protected override void OnHandleDestroyed(EventArgs e)
    {
      if (visualStyleService != null)
      {
        visualStyleService.StyleChanged -= VisualStyleService_StyleChanged;
        visualStyleService = null;
      }
      base.OnHandleDestroyed(e);
    }

    private void VisualStyleService_StyleChanged(object sender, EventArgs e)
    {
      OnVisualStyleChanged(visualStyleService);
    }
  }
}
