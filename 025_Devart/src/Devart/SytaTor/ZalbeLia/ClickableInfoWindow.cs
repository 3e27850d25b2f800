/*
 * A borderless popup that sizes itself to an HTML-enabled label filling its client area. Font,
 * text and click subscriptions set on the window go straight to that label, so a click on the
 * shown text raises LabelClick.
 */
using System;
using System.Drawing;
using DevExpress.XtraEditors;

namespace Devart.SytaTor.ZalbeLia
{
  partial class ClickableInfoWindow: InfoWindow
  {
    public ClickableInfoWindow()
      : base(null)
    {
      InitializeComponent();
    }

    public override Font Font
    {
      get { return base.Font; }
      set { base.Font = lbText.Font = value; }
    }

    public string DisplayText
    {
      get { return lbText.Text; }
      set { lbText.Text = value; }
    }

    public event EventHandler LabelClick
    {
      add { lbText.Click += value; }
      remove { lbText.Click -= value; }
    }
  }
}
