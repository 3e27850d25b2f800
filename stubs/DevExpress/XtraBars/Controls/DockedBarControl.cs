// Stand-in for the DevExpress XtraBars DockedBarControl: the control of a docked bar. The bar's links show in its tool strip;
// this control holds the bar's view info and, each time the strip is resized or refilled, has it measure the links and give
// their items the widths it settles on.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars.ViewInfo;

namespace DevExpress.XtraBars.Controls
{
  [ToolboxItem(false)]
  public class DockedBarControl : CustomBarControl
  {
    private CustomViewInfo viewInfo;
    private ToolStrip strip;
    private bool calculating;

    public DockedBarControl(BarManager manager, Bar bar)
    {
      Manager = manager;
      Bar = bar;
    }

    public BarManager Manager { get; private set; }

    public Bar Bar { get; private set; }

    public CustomViewInfo ViewInfo
    {
      get { return viewInfo ?? (viewInfo = CreateViewInfo()); }
    }

    protected virtual CustomViewInfo CreateViewInfo()
    {
      return new DockedBarControlViewInfo(Manager, Manager == null ? null : Manager.GetController().PaintStyle.DrawParameters, this);
    }

    /// <summary>Follows the tool strip the bar is shown in.</summary>
    internal void Attach(ToolStrip toolStrip)
    {
      if (strip == toolStrip)
        return;
      if (strip != null)
      {
        strip.SizeChanged -= OnStripChanged;
        strip.ItemAdded -= OnStripItemsChanged;
      }
      strip = toolStrip;
      if (strip != null)
      {
        strip.SizeChanged += OnStripChanged;
        strip.ItemAdded += OnStripItemsChanged;
        Recalc();
      }
    }

    private void OnStripChanged(object sender, EventArgs e)
    {
      Recalc();
    }

    private void OnStripItemsChanged(object sender, ToolStripItemEventArgs e)
    {
      if (strip != null && strip.IsHandleCreated)
        strip.BeginInvoke(new MethodInvoker(Recalc));
    }

    public override void LayoutChanged()
    {
      Recalc();
      base.LayoutChanged();
    }

    private void Recalc()
    {
      CustomBarControlViewInfo info = ViewInfo as CustomBarControlViewInfo;
      if (calculating || info == null || strip == null || strip.IsDisposed || strip.Width <= 0)
        return;
      calculating = true;
      try
      {
        using (Graphics g = strip.CreateGraphics())
          info.CalcViewInfo(g, Bar, strip.DisplayRectangle.Width);
      }
      finally
      {
        calculating = false;
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        Attach(null);
      base.Dispose(disposing);
    }
  }
}
