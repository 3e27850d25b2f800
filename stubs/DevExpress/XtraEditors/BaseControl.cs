// Stand-in for the DevExpress.XtraEditors BaseControl and BaseStyleControl: the base of the editors and buttons, with appearance, tool tip and border.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
  [ToolboxItem(false)]
  public class BaseControl : Control
  {
    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly UserLookAndFeel lookAndFeel;
    private string toolTip = string.Empty;
    private ToolTipController toolTipController;
    private BorderStyles borderStyle = BorderStyles.Default;

    public BaseControl()
    {
      lookAndFeel = new UserLookAndFeel(this);
      appearance.Changed += delegate { OnAppearanceChanged(); };
      SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
    }

    public virtual AppearanceObject Appearance
    {
      get { return appearance; }
    }

    /// <summary>The painter that draws the control's frame over its hosted control.</summary>
    protected virtual DevExpress.XtraEditors.Drawing.BaseControlPainter Painter
    {
      get { return null; }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      DevExpress.XtraEditors.Drawing.BaseControlPainter painter = Painter;
      if (painter != null)
      {
        DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs info = new DevExpress.XtraEditors.Drawing.ControlGraphicsInfoArgs(new DevExpress.Utils.Drawing.GraphicsCache(e), this, ClientRectangle);
        info.ViewInfo = CreatePaintViewInfo();
        painter.Draw(info);
      }
    }

    public UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel; }
    }

    public virtual BorderStyles BorderStyle
    {
      get { return borderStyle; }
      set
      {
        borderStyle = value;
        Invalidate();
      }
    }

    public string ToolTip
    {
      get { return toolTip; }
      set
      {
        toolTip = value ?? string.Empty;
        (toolTipController ?? ToolTipController.DefaultController).SetToolTip(this, toolTip);
      }
    }

    public string ToolTipTitle { get; set; }

    public ToolTipIconType ToolTipIconType { get; set; }

    public SuperToolTip SuperTip { get; set; }

    public ToolTipController ToolTipController
    {
      get { return toolTipController; }
      set
      {
        toolTipController = value;
        if (toolTip.Length > 0)
          (toolTipController ?? ToolTipController.DefaultController).SetToolTip(this, toolTip);
      }
    }

    public bool AllowHtmlTextInToolTip { get; set; }

    public virtual bool IsLoading
    {
      get { return false; }
    }

    /// <summary>The size the control needs to show its content.</summary>
    public virtual Size CalcBestSize()
    {
      return GetPreferredSize(Size.Empty);
    }

    internal virtual DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreatePaintViewInfo()
    {
      return null;
    }

    protected virtual void OnAppearanceChanged()
    {
      appearance.ApplyTo(this);
      Invalidate();
    }

    protected void DrawBorder(Graphics graphics)
    {
      if (borderStyle == BorderStyles.NoBorder)
        return;
      ControlPaint.DrawBorder(graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
    }
  }

  [ToolboxItem(false)]
  public class BaseStyleControl : BaseControl
  {
    private readonly AppearanceObject appearanceDisabled = new AppearanceObject();
    private readonly AppearanceObject appearanceHovered = new AppearanceObject();
    private readonly AppearanceObject appearancePressed = new AppearanceObject();

    public AppearanceObject AppearanceDisabled
    {
      get { return appearanceDisabled; }
    }

    public AppearanceObject AppearanceHovered
    {
      get { return appearanceHovered; }
    }

    public AppearanceObject AppearancePressed
    {
      get { return appearancePressed; }
    }
  }
}
