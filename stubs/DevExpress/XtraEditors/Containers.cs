// Stand-in for the DevExpress.XtraEditors forms and containers (XtraForm, XtraUserControl (with its DPI scale helper), PanelControl, GroupControl, XtraPanel, XtraScrollableControl, SplitContainerControl).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.DPI;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
  public enum FormBorderEffect
  {
    Default,
    None,
    Shadow,
    Glow
  }

  public class XtraForm : Form
  {
    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly UserLookAndFeel lookAndFeel;

    private DevExpress.Skins.XtraForm.FormPainter formPainter;
    private readonly FormShadow formShadow = new FormShadow();

    public XtraForm()
    {
      lookAndFeel = new UserLookAndFeel(this);
      lookAndFeel.StyleChanged += delegate { OnLookAndFeelChangedCore(); };
      UserLookAndFeel.Default.StyleChanged += OnDefaultLookAndFeelChanged;
      appearance.Changed += delegate { appearance.ApplyTo(this); };
      InitFormShadow();
    }

    private void OnDefaultLookAndFeelChanged(object sender, EventArgs e)
    {
      if (lookAndFeel.UseDefaultLookAndFeel)
        OnLookAndFeelChangedCore();
    }

    /// <summary>The painter of the form's border and title; made on first use.</summary>
    protected DevExpress.Skins.XtraForm.FormPainter FormPainter
    {
      get { return formPainter ?? (formPainter = CreateFormBorderPainter()); }
    }

    protected virtual DevExpress.Skins.XtraForm.FormPainter CreateFormBorderPainter()
    {
      return new DevExpress.Skins.XtraForm.FormPainter(this, lookAndFeel);
    }

    protected FormShadow FormShadow
    {
      get { return formShadow; }
    }

    protected virtual void InitFormShadow()
    {
      formShadow.Form = this;
    }

    protected virtual void OnLookAndFeelChangedCore()
    {
      formPainter = null;
      Invalidate(true);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        UserLookAndFeel.Default.StyleChanged -= OnDefaultLookAndFeelChanged;
      base.Dispose(disposing);
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    public UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel; }
    }

    public FormBorderEffect FormBorderEffect { get; set; }

    public bool AllowFormSkin { get; set; } = true;

    public bool AllowMdiBar { get; set; }

    public Image IconOptionsImage { get; set; }

    public bool ShowMdiChildCaptionInParentTitle { get; set; }

    public string HtmlText
    {
      get { return Text; }
      set { Text = value; }
    }
  }

  /// <summary>The drop shadow of a form; the system draws none here, so it only keeps its settings.</summary>
  public class FormShadow
  {
    public Form Form { get; set; }

    public bool AllowResizeViaShadows { get; set; }

    public bool IsGlow { get; set; }

    public Color ActiveGlowColor { get; set; }

    public Color InactiveGlowColor { get; set; }
  }

  public class XtraUserControl : UserControl
  {
    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly UserLookAndFeel lookAndFeel;

    public XtraUserControl()
    {
      lookAndFeel = new UserLookAndFeel(this);
      appearance.Changed += delegate { appearance.ApplyTo(this); };
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    public UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel; }
    }

    /// <summary>Scales sizes given at 96 DPI to the DPI of this control's screen.</summary>
    public ScaleHelper ScaleDPI
    {
      get { return scaleDPI ?? (scaleDPI = ScaleHelper.CreateScaleHelperByDPI(this)); }
    }

    private ScaleHelper scaleDPI;
  }

  public class PanelControl : Panel, ISupportInitialize
  {
    /// <summary>A designer's batch of settings: the layout waits until EndInit.</summary>
    public void BeginInit()
    {
      SuspendLayout();
    }

    public void EndInit()
    {
      ResumeLayout();
    }

    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly UserLookAndFeel lookAndFeel;
    private BorderStyles borderStyle = BorderStyles.Default;

    public PanelControl()
    {
      lookAndFeel = new UserLookAndFeel(this);
      appearance.Changed += delegate { appearance.ApplyTo(this); Invalidate(); };
      SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    public UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel; }
    }

    public new BorderStyles BorderStyle
    {
      get { return borderStyle; }
      set
      {
        borderStyle = value;
        Invalidate();
      }
    }

    public bool ContentImageAlignment { get; set; }

    public override Rectangle DisplayRectangle
    {
      get
      {
        Rectangle rect = base.DisplayRectangle;
        return borderStyle == BorderStyles.NoBorder ? rect : Rectangle.Inflate(rect, -2, -2);
      }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (borderStyle != BorderStyles.NoBorder)
        ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
    }
  }

  public class GroupControl : PanelControl
  {
    public GroupControl()
    {
      ShowCaption = true;
    }

    public bool ShowCaption { get; set; }

    public override Rectangle DisplayRectangle
    {
      get
      {
        Rectangle rect = base.DisplayRectangle;
        if (!ShowCaption)
          return rect;
        int caption = Font.Height + 6;
        return Rectangle.FromLTRB(rect.Left, rect.Top + caption, rect.Right, rect.Bottom);
      }
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      Invalidate();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (!ShowCaption)
        return;
      Rectangle caption = new Rectangle(1, 1, Width - 2, Font.Height + 5);
      e.Graphics.FillRectangle(SystemBrushes.ControlLight, caption);
      TextRenderer.DrawText(e.Graphics, Text, Appearance.IsFontSet ? Appearance.Font : Font, Rectangle.Inflate(caption, -4, 0), ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis);
    }
  }

  public class XtraPanel : Panel
  {
    private readonly AppearanceObject appearance = new AppearanceObject();

    public XtraPanel()
    {
      appearance.Changed += delegate { appearance.ApplyTo(this); };
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

  }

  public class XtraScrollableControl : ScrollableControl
  {
    private readonly AppearanceObject appearance = new AppearanceObject();

    /// <summary>Whether the control scrolls a control that takes the focus into view.</summary>
    public bool AlwaysScrollActiveControlIntoView { get; set; } = true;

    /// <summary>How far a click on a scroll bar's arrow scrolls.</summary>
    public int ScrollBarSmallChange
    {
      get { return VerticalScroll.SmallChange; }
      set { VerticalScroll.SmallChange = value; HorizontalScroll.SmallChange = value; }
    }

    protected override System.Drawing.Point ScrollToControl(Control activeControl)
    {
      return AlwaysScrollActiveControlIntoView ? base.ScrollToControl(activeControl) : AutoScrollPosition;
    }

    public XtraScrollableControl()
    {
      SetStyle(ControlStyles.SupportsTransparentBackColor, true);
      AutoScroll = true;
      appearance.Changed += delegate { appearance.ApplyTo(this); };
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    protected override void OnScroll(ScrollEventArgs se)
    {
      base.OnScroll(se);
      OnScroll(this, new XtraScrollEventArgs(se.Type, se.OldValue, se.NewValue,
        se.ScrollOrientation == System.Windows.Forms.ScrollOrientation.VerticalScroll ? ScrollOrientation.VerticalScroll : ScrollOrientation.HorizontalScroll));
    }

    /// <summary>Called when a scroll bar of the control has scrolled.</summary>
    protected virtual void OnScroll(object sender, XtraScrollEventArgs e)
    {
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
      OnMouseWheelCore(e);
    }

    /// <summary>Scrolls the control by the wheel's turn.</summary>
    protected virtual void OnMouseWheelCore(MouseEventArgs e)
    {
      base.OnMouseWheel(e);
    }
  }

  public enum SplitPanelVisibility
  {
    Both,
    Panel1,
    Panel2
  }

  public enum SplitFixedPanel
  {
    None,
    Panel1,
    Panel2
  }

  public enum SplitCollapsePanel
  {
    None,
    Panel1,
    Panel2
  }

  public class SplitGroupPanel : PanelControl
  {
    public SplitGroupPanel()
    {
      BorderStyle = BorderStyles.NoBorder;
    }

    /// <summary>The smallest size the splitter leaves the panel.</summary>
    public int MinSize
    {
      get { return MinimumSize.Width; }
      set
      {
        MinimumSize = new Size(value, value);
        Control owner = Parent;
        while (owner != null && !(owner is SplitContainerControl))
          owner = owner.Parent;
        if (owner != null)
          ((SplitContainerControl)owner).ApplyMinSizes();
      }
    }

    public bool ShowCaption { get; set; }
  }

  /// <summary>Two panels side by side or one above the other, on a WinForms SplitContainer.</summary>
  public class SplitContainerControl : ContainerControl, ISupportInitialize
  {
    /// <summary>The designer's initialization: the layout waits until EndInit.</summary>
    public void BeginInit()
    {
      SuspendLayout();
    }

    public void EndInit()
    {
      ResumeLayout();
    }

    private readonly SplitContainer split = new SplitContainer();
    private readonly SplitGroupPanel panel1 = new SplitGroupPanel();
    private readonly SplitGroupPanel panel2 = new SplitGroupPanel();
    private SplitPanelVisibility panelVisibility;
    private SplitFixedPanel fixedPanel = SplitFixedPanel.Panel1;
    private SplitCollapsePanel collapsePanel;
    private int wantedPosition = -1;

    public event EventHandler SplitterPositionChanged;

    public event EventHandler SplitterMoved;

    public SplitContainerControl()
    {
      split.Dock = DockStyle.Fill;
      panel1.Dock = DockStyle.Fill;
      panel2.Dock = DockStyle.Fill;
      split.Panel1.Controls.Add(panel1);
      split.Panel2.Controls.Add(panel2);
      split.SplitterMoved += delegate
      {
        OnSplitterPositionChanged();
        if (SplitterMoved != null)
          SplitterMoved(this, EventArgs.Empty);
      };
      // A position set before the control has its size is kept until the control grows to it.
      split.SizeChanged += delegate { if (wantedPosition >= 0) SplitterPosition = wantedPosition; };
      Controls.Add(split);
    }

    /// <summary>Raises SplitterPositionChanged; the splitter was moved by the user or by code.</summary>
    protected virtual void OnSplitterPositionChanged()
    {
      if (SplitterPositionChanged != null)
        SplitterPositionChanged(this, EventArgs.Empty);
    }

    public SplitGroupPanel Panel1
    {
      get { return panel1; }
    }

    public SplitGroupPanel Panel2
    {
      get { return panel2; }
    }

    public bool Horizontal
    {
      get { return split.Orientation == Orientation.Vertical; }
      set { split.Orientation = value ? Orientation.Vertical : Orientation.Horizontal; }
    }

    public int SplitterPosition
    {
      get { return fixedPanel == SplitFixedPanel.Panel2 ? (Horizontal ? split.Width : split.Height) - split.SplitterDistance - split.SplitterWidth : split.SplitterDistance; }
      set
      {
        int size = Horizontal ? split.Width : split.Height;
        int distance = fixedPanel == SplitFixedPanel.Panel2 ? size - value - split.SplitterWidth : value;
        wantedPosition = value;
        if (distance >= split.Panel1MinSize && distance <= size - split.Panel2MinSize - split.SplitterWidth)
        {
          split.SplitterDistance = distance;
          wantedPosition = -1;
        }
      }
    }

    /// <summary>Whether the user may not move the splitter.</summary>
    public bool IsSplitterFixed
    {
      get { return split.IsSplitterFixed; }
      set { split.IsSplitterFixed = value; }
    }

    public SplitFixedPanel FixedPanel
    {
      get { return fixedPanel; }
      set
      {
        fixedPanel = value;
        split.FixedPanel = value == SplitFixedPanel.Panel1 ? System.Windows.Forms.FixedPanel.Panel1 : value == SplitFixedPanel.Panel2 ? System.Windows.Forms.FixedPanel.Panel2 : System.Windows.Forms.FixedPanel.None;
      }
    }

    public SplitPanelVisibility PanelVisibility
    {
      get { return panelVisibility; }
      set
      {
        panelVisibility = value;
        split.Panel1Collapsed = value == SplitPanelVisibility.Panel2;
        split.Panel2Collapsed = value == SplitPanelVisibility.Panel1;
      }
    }

    public SplitCollapsePanel CollapsePanel
    {
      get { return collapsePanel; }
      set { collapsePanel = value; }
    }

    public bool IsPanelCollapsed
    {
      get { return collapsePanel == SplitCollapsePanel.Panel1 ? split.Panel1Collapsed : collapsePanel == SplitCollapsePanel.Panel2 && split.Panel2Collapsed; }
    }

    public event SplitGroupPanelCollapsedEventHandler SplitGroupPanelCollapsed;

    /// <summary>Whether the collapsible panel is collapsed (SetPanelCollapsed).</summary>
    public bool Collapsed
    {
      get { return IsPanelCollapsed; }
      set { SetPanelCollapsed(value); }
    }

    internal void ApplyMinSizes()
    {
      split.Panel1MinSize = Math.Max(0, panel1.MinSize);
      split.Panel2MinSize = Math.Max(0, panel2.MinSize);
      if (fixedPanel != SplitFixedPanel.Panel2 && SplitterPosition < split.Panel1MinSize)
        SplitterPosition = split.Panel1MinSize;
    }

    public void SetPanelCollapsed(bool collapsed)
    {
      bool was = IsPanelCollapsed;
      if (collapsePanel == SplitCollapsePanel.Panel1)
        split.Panel1Collapsed = collapsed;
      else if (collapsePanel == SplitCollapsePanel.Panel2)
        split.Panel2Collapsed = collapsed;
      if (was != IsPanelCollapsed && SplitGroupPanelCollapsed != null)
        SplitGroupPanelCollapsed(this, new SplitGroupPanelCollapsedEventArgs(collapsePanel == SplitCollapsePanel.Panel1 ? Panel1 : Panel2, IsPanelCollapsed));
    }

    public BorderStyles BorderStyle { get; set; }

    public bool ShowCaption { get; set; }
  }

  public static class XtraMessageBox
  {
    public static DialogResult Show(string text)
    {
      return MessageBox.Show(text);
    }

    public static DialogResult Show(string text, string caption)
    {
      return MessageBox.Show(text, caption);
    }

    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
    {
      return Show(null, text, caption, buttons);
    }

    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return MessageBox.Show(text, caption, buttons, icon);
    }

    public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      return MessageBox.Show(text, caption, buttons, icon, defaultButton);
    }

    public static DialogResult Show(IWin32Window owner, string text)
    {
      return MessageBox.Show(owner, text);
    }

    public static DialogResult Show(IWin32Window owner, string text, string caption)
    {
      return MessageBox.Show(owner, text, caption);
    }

    public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons)
    {
      return MessageBox.Show(owner, text, caption, buttons);
    }

    public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return MessageBox.Show(owner, text, caption, buttons, icon);
    }

    public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
    {
      return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
    }
  }
}
