// Stand-in for the DevExpress.Utils tool tips (ToolTipController, SuperToolTip and their items and event data), shown through a WinForms ToolTip.
// A super tool tip is laid out by its items' view infos and drawn by their painters (DevExpress.Utils.ViewInfo).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.ToolTip.ViewInfo;
using DevExpress.Utils.ViewInfo;

namespace DevExpress.Utils
{
  public class ToolTipItemImageOptions
  {
    public Image Image { get; set; }

    public int ImageIndex { get; set; } = -1;

    /// <summary>The image list ImageIndex points into.</summary>
    public object Images { get; set; }
  }

  public class BaseToolTipItem
  {
    private BaseToolTipItemViewInfo viewInfo;
    private ObjectPainter painter;

    public virtual string GetText()
    {
      return string.Empty;
    }

    /// <summary>The super tool tip that lays the item out (set when it is laid out).</summary>
    public SuperToolTip Container { get; internal set; }

    public BaseToolTipItemViewInfo ViewInfo
    {
      get { return viewInfo ?? (viewInfo = CreateViewInfo()); }
    }

    internal ObjectPainter Painter
    {
      get { return painter ?? (painter = CreatePainter()); }
    }

    /// <summary>A separator's look: a fixed height and a line across.</summary>
    protected internal virtual BaseToolTipItemViewInfo CreateViewInfo()
    {
      return new BaseToolTipItemViewInfo(this);
    }

    protected internal virtual ObjectPainter CreatePainter()
    {
      return new ToolTipSeparatorItemPainter();
    }

    protected internal virtual BaseToolTipItem CreateInstance()
    {
      return (BaseToolTipItem)Activator.CreateInstance(GetType());
    }

    protected internal virtual void Assign(BaseToolTipItem source)
    {
    }

    protected internal virtual BaseToolTipItem Clone()
    {
      BaseToolTipItem item = CreateInstance();
      item.Assign(this);
      return item;
    }
  }

  public class ToolTipItem : BaseToolTipItem
  {
    private readonly ToolTipItemImageOptions imageOptions = new ToolTipItemImageOptions();

    public ToolTipItem()
    {
    }

    public ToolTipItem(string text)
    {
      Text = text;
    }

    public string Text { get; set; }

    public Image Image
    {
      get { return imageOptions.Image; }
      set { imageOptions.Image = value; }
    }

    public ToolTipItemImageOptions ImageOptions
    {
      get { return imageOptions; }
    }

    /// <summary>Whether the item's text is read as HTML; Default follows the tool tip controller.</summary>
    public DefaultBoolean AllowHtmlText { get; set; }

    public int LeftIndent { get; set; }

    public AppearanceObject Appearance { get; } = new AppearanceObject();

    /// <summary>The widest the item's text may be; 0 leaves it to the super tool tip.</summary>
    protected internal virtual int DefaultMaxWidth
    {
      get { return 0; }
    }

    public new ToolTipItemViewInfo ViewInfo
    {
      get { return (ToolTipItemViewInfo)base.ViewInfo; }
    }

    public override string GetText()
    {
      return Text ?? string.Empty;
    }

    protected internal override BaseToolTipItemViewInfo CreateViewInfo()
    {
      return new ToolTipItemViewInfo(this);
    }

    protected internal override ObjectPainter CreatePainter()
    {
      return new ToolTipItemPainter();
    }

    protected internal override void Assign(BaseToolTipItem source)
    {
      ToolTipItem item = source as ToolTipItem;
      if (item == null)
        return;
      Text = item.Text;
      Image = item.Image;
      LeftIndent = item.LeftIndent;
      AllowHtmlText = item.AllowHtmlText;
      Appearance.Assign(item.Appearance);
    }
  }

  public class ToolTipTitleItem : ToolTipItem
  {
    public ToolTipTitleItem()
    {
    }

    public ToolTipTitleItem(string text) : base(text)
    {
    }

    protected internal override BaseToolTipItemViewInfo CreateViewInfo()
    {
      return new ToolTipTitleItemViewInfo(this);
    }
  }

  public class ToolTipSeparatorItem : BaseToolTipItem
  {
  }

  public class ToolTipItemCollection : List<BaseToolTipItem>
  {
    public ToolTipItem Add(string text)
    {
      ToolTipItem item = new ToolTipItem(text);
      Add(item);
      return item;
    }

    public ToolTipTitleItem AddTitle(string text)
    {
      ToolTipTitleItem item = new ToolTipTitleItem(text);
      Add(item);
      return item;
    }

    public void AddSeparator()
    {
      Add(new ToolTipSeparatorItem());
    }
  }

  public class SuperToolTip
  {
    private readonly ToolTipItemCollection items = new ToolTipItemCollection();
    private SuperToolTipViewInfo viewInfo;

    public ToolTipItemCollection Items
    {
      get { return items; }
    }

    public int MaxWidth { get; set; }

    /// <summary>The space between two items, in pixels.</summary>
    public int DistanceBetweenItems { get; set; } = DevExpress.Utils.ViewInfo.SuperToolTipViewInfo.ItemSpacing;

    public DefaultBoolean AllowHtmlText { get; set; }

    public bool IsEmpty
    {
      get { return items.Count == 0; }
    }

    /// <summary>The widest the tip's items may be when MaxWidth is not set.</summary>
    protected virtual int DefaultMaxWidth
    {
      get { return 300; }
    }

    internal int ActualMaxWidth
    {
      get { return MaxWidth > 0 ? MaxWidth : DefaultMaxWidth; }
    }

    /// <summary>The tip's bounds: its size as AdjustSize set it, at the origin of its content.</summary>
    protected Rectangle Bounds { get; private set; }

    protected SuperToolTipViewInfo ViewInfo
    {
      get { return viewInfo ?? (viewInfo = new SuperToolTipViewInfo(this)); }
    }

    protected void SetBounds(Rectangle bounds)
    {
      Bounds = bounds;
      ViewInfo.Bounds = bounds;
    }

    /// <summary>Sizes the tip (to customSize, or to its items when it is empty) and places its items.</summary>
    protected virtual void AdjustSize(Size customSize)
    {
      SetBounds(new Rectangle(Bounds.Location, customSize != Size.Empty ? customSize : ViewInfo.CalcSize()));
      ViewInfo.CalcViewInfo();
    }

    /// <summary>Lays the tip out with a graphics to measure on, and answers its size.</summary>
    internal Size Calculate(Graphics graphics)
    {
      foreach (BaseToolTipItem item in items)
        item.Container = this;
      ViewInfo.GInfo.AddGraphics(graphics);
      try
      {
        AdjustSize(Size.Empty);
      }
      finally
      {
        ViewInfo.GInfo.ReleaseGraphics();
      }
      return Bounds.Size;
    }

    public void Assign(SuperToolTip source)
    {
      MaxWidth = source.MaxWidth;
      AllowHtmlText = source.AllowHtmlText;
      items.Clear();
      foreach (BaseToolTipItem item in source.Items)
        items.Add(item.Clone());
    }

    public virtual object Clone()
    {
      SuperToolTip tip = new SuperToolTip();
      tip.Assign(this);
      return tip;
    }

    public static SuperToolTip FromText(string text)
    {
      SuperToolTip tip = new SuperToolTip();
      tip.Items.Add(text);
      return tip;
    }

    /// <summary>The items' texts, one a line, as a plain tool tip shows them.</summary>
    public string GetText()
    {
      StringBuilder text = new StringBuilder();
      foreach (BaseToolTipItem item in items)
      {
        string line = item.GetText();
        if (line.Length == 0)
          continue;
        if (text.Length > 0)
          text.AppendLine();
        text.Append(line);
      }
      return text.ToString();
    }
  }

  public class ToolTipControllerShowEventArgs : EventArgs
  {
    public ToolTipControllerShowEventArgs()
    {
      Show = true;
    }

    public ToolTipControllerShowEventArgs(Control control, object selectedObject, string toolTip) : this()
    {
      SelectedControl = control;
      SelectedObject = selectedObject;
      ToolTip = toolTip;
    }

    public Control SelectedControl { get; set; }

    public object SelectedObject { get; set; }

    public string ToolTip { get; set; }

    public string Title { get; set; }

    public SuperToolTip SuperTip { get; set; }

    public bool Show { get; set; }

    public bool ShowBeak { get; set; }

    public ToolTipLocation ToolTipLocation { get; set; }

    public ToolTipType ToolTipType { get; set; }

    public ToolTipIconType IconType { get; set; }

    public bool AllowHtmlText { get; set; }

    public int AutoHide { get; set; }

    public bool Rounded { get; set; }

    /// <summary>An image shown as the tool tip, drawn by the controller's CustomDraw handlers.</summary>
    public Image ToolTipImage { get; set; }
  }

  public class ToolTipControllerCalcSizeEventArgs : EventArgs
  {
    public ToolTipControllerCalcSizeEventArgs(ToolTipControllerShowEventArgs showInfo, Size size)
    {
      ShowInfo = showInfo;
      Size = size;
    }

    public ToolTipControllerShowEventArgs ShowInfo { get; private set; }

    public Size Size { get; set; }
  }

  public delegate void ToolTipControllerCalcSizeEventHandler(object sender, ToolTipControllerCalcSizeEventArgs e);

  public class ToolTipControllerCustomDrawEventArgs : EventArgs
  {
    public ToolTipControllerCustomDrawEventArgs(DevExpress.Utils.Drawing.GraphicsCache cache, ToolTipControllerShowEventArgs showInfo, Rectangle bounds)
    {
      Cache = cache;
      ShowInfo = showInfo;
      Bounds = bounds;
    }

    public DevExpress.Utils.Drawing.GraphicsCache Cache { get; private set; }

    public ToolTipControllerShowEventArgs ShowInfo { get; private set; }

    public Rectangle Bounds { get; private set; }

    public bool Handled { get; set; }
  }

  public delegate void ToolTipControllerCustomDrawEventHandler(object sender, ToolTipControllerCustomDrawEventArgs e);

  public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

  public class ToolTipControlInfo
  {
    public ToolTipControlInfo()
    {
    }

    public ToolTipControlInfo(object obj, string text)
    {
      Object = obj;
      Text = text;
    }

    public ToolTipControlInfo(object obj, string text, string title)
      : this(obj, text)
    {
      Title = title;
    }

    public ToolTipControlInfo(object obj, string text, string title, ToolTipIconType iconType)
      : this(obj, text, title)
    {
      IconType = iconType;
    }

    public ToolTipControlInfo(object obj, string text, string title, bool immediateToolTip, ToolTipIconType iconType)
      : this(obj, text, title, iconType)
    {
      ImmediateToolTip = immediateToolTip;
    }

    /// <summary>Shows the hint at once, without the controller's delay.</summary>
    public bool ImmediateToolTip { get; set; }

    public object Object { get; set; }

    public string Text { get; set; }

    public string Title { get; set; }

    public Image ToolTipImage { get; set; }

    public SuperToolTip SuperTip { get; set; }

    public ToolTipType ToolTipType { get; set; }

    public ToolTipLocation ToolTipLocation { get; set; }

    /// <summary>How long, in milliseconds, the controller waits before it shows the hint.</summary>
    public int Interval { get; set; }

    public ToolTipIconType IconType { get; set; }
  }

  public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
  {
    public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, object selectedObject, Point controlMousePosition)
    {
      SelectedControl = control;
      SelectedObject = selectedObject;
      ControlMousePosition = controlMousePosition;
    }

    public Control SelectedControl { get; private set; }

    public object SelectedObject { get; private set; }

    public Point ControlMousePosition { get; private set; }

    public ToolTipControlInfo Info { get; set; }
  }

  public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

  public class ToolTipController : Component
  {
    private static ToolTipController defaultController;
    private readonly System.Windows.Forms.ToolTip toolTip = new System.Windows.Forms.ToolTip();
    private ToolTipViewInfoBase superTipViewInfo;
    private Timer showTimer;
    private readonly Dictionary<Control, string> texts = new Dictionary<Control, string>();

    public event ToolTipControllerBeforeShowEventHandler BeforeShow;

    public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;

    public event EventHandler Hide;

    /// <summary>Asked for the size of a tool tip that shows an image.</summary>
    public event ToolTipControllerCalcSizeEventHandler CalcSize;

    /// <summary>Draws a tool tip that shows an image.</summary>
    public event ToolTipControllerCustomDrawEventHandler CustomDraw;

    private ToolTipControllerShowEventArgs imageHint;

    public ToolTipController()
    {
      toolTip.Popup += OnPopup;
      toolTip.Draw += OnDraw;
    }

    public bool ShowShadow { get; set; }

    /// <summary>Shows the hint at a point of the screen; a hint with an image is sized and drawn by the CalcSize and CustomDraw handlers.</summary>
    public void ShowHint(ToolTipControllerShowEventArgs e, Point screenPoint)
    {
      if (BeforeShow != null)
        BeforeShow(this, e);
      if (!e.Show)
        return;
      Control control = e.SelectedControl ?? Form.ActiveForm;
      if (control == null)
        return;
      superTipViewInfo = null;
      imageHint = e.ToolTipImage != null ? e : null;
      toolTip.OwnerDraw = imageHint != null && CustomDraw != null;
      string text = e.SuperTip != null && !e.SuperTip.IsEmpty ? e.SuperTip.GetText() : e.ToolTip;
      if (string.IsNullOrEmpty(text))
        text = " ";
      toolTip.Show(text, control, control.PointToClient(screenPoint), toolTip.AutoPopDelay);
    }

    private void OnDraw(object sender, DrawToolTipEventArgs e)
    {
      if (superTipViewInfo != null)
      {
        using (GraphicsCache cache = new GraphicsCache(e.Graphics))
          superTipViewInfo.Draw(cache, e.Bounds.Location);
        return;
      }
      if (imageHint == null || CustomDraw == null)
      {
        e.DrawBackground();
        e.DrawText();
        return;
      }
      using (DevExpress.Utils.Drawing.GraphicsCache cache = new DevExpress.Utils.Drawing.GraphicsCache(e.Graphics))
      {
        ToolTipControllerCustomDrawEventArgs args = new ToolTipControllerCustomDrawEventArgs(cache, imageHint, e.Bounds);
        CustomDraw(this, args);
        if (!args.Handled)
          e.Graphics.DrawImage(imageHint.ToolTipImage, e.Bounds.Location);
      }
    }

    public ToolTipController(IContainer container) : this()
    {
      if (container != null)
        container.Add(this);
    }

    public static ToolTipController DefaultController
    {
      get { return defaultController ?? (defaultController = new ToolTipController()); }
    }

    public ToolTipType ToolTipType { get; set; }

    public ToolTipLocation ToolTipLocation { get; set; }

    public int SuperTipMaxWidth { get; set; }

    public bool AllowHtmlText { get; set; }

    public bool Active
    {
      get { return toolTip.Active; }
      set { toolTip.Active = value; }
    }

    public int InitialDelay
    {
      get { return toolTip.InitialDelay; }
      set { toolTip.InitialDelay = value; }
    }

    public int AutoPopDelay
    {
      get { return toolTip.AutoPopDelay; }
      set { toolTip.AutoPopDelay = value; }
    }

    public int ReshowDelay
    {
      get { return toolTip.ReshowDelay; }
      set { toolTip.ReshowDelay = value; }
    }

    public bool Rounded { get; set; }

    public bool ShowBeak { get; set; }

    public void SetToolTip(Control control, string text)
    {
      texts[control] = text;
      toolTip.SetToolTip(control, text);
    }

    public string GetToolTip(Control control)
    {
      string text;
      return texts.TryGetValue(control, out text) ? text : string.Empty;
    }

    public void SetSuperTip(Control control, SuperToolTip tip)
    {
      SetToolTip(control, tip == null ? string.Empty : tip.GetText());
    }

    public void SetTitle(Control control, string title)
    {
      toolTip.ToolTipTitle = title;
    }

    /// <summary>Shows a tool tip at the cursor after the BeforeShow handlers had their say.</summary>
    public void ShowHint(ToolTipControllerShowEventArgs e)
    {
      if (BeforeShow != null)
        BeforeShow(this, e);
      if (!e.Show)
        return;
      string text = e.SuperTip != null && !e.SuperTip.IsEmpty ? e.SuperTip.GetText() : e.ToolTip;
      if (string.IsNullOrEmpty(text))
        return;
      Control control = e.SelectedControl ?? Form.ActiveForm;
      if (control == null)
        return;
      superTipViewInfo = null;
      toolTip.OwnerDraw = false;
      Point point = control.PointToClient(Cursor.Position);
      toolTip.Show(text, control, point.X, point.Y + Cursor.Current.Size.Height, toolTip.AutoPopDelay);
    }

    /// <summary>Shows the hint of an object's tool tip info; an info with no text shows nothing (it clears the current hint).</summary>
    public void ShowHint(ToolTipControlInfo info)
    {
      if (info != null && info.SuperTip != null && !info.SuperTip.IsEmpty)
      {
        ShowSuperTip(info);
        return;
      }
      if (info == null || string.IsNullOrEmpty(info.Text))
        return;
      ActiveObject = info.Object;
      ShowHint(new ToolTipControllerShowEventArgs(null, info.Object, info.Text));
    }

    /// <summary>Whether the hint closes when it is clicked.</summary>
    public DefaultBoolean CloseOnClick { get; set; }

    /// <summary>The object whose hint was shown last.</summary>
    public object ActiveObject { get; private set; }

    /// <summary>The super tool tip being shown: a copy of the info's, made by CreateSuperToolTip.</summary>
    protected SuperToolTip SuperTooltip { get; private set; }

    /// <summary>The placement and drawing of the super tool tip being shown.</summary>
    public ToolTipViewInfoBase ViewInfo
    {
      get { return superTipViewInfo; }
    }

    protected virtual SuperToolTip CreateSuperToolTip()
    {
      return new SuperToolTip();
    }

    protected virtual ToolTipViewInfoBase CreateViewInfo()
    {
      return new ToolTipViewInfoSuperTip(SuperTooltip);
    }

    /// <summary>
    /// Lays the tip out at the cursor and shows it, after info.Interval milliseconds, as an
    /// owner-drawn tool tip of the control under the cursor.
    /// </summary>
    private void ShowSuperTip(ToolTipControlInfo info)
    {
      StopShowTimer();
      ActiveObject = info.Object;
      SuperTooltip = CreateSuperToolTip();
      SuperTooltip.Assign(info.SuperTip);
      if (SuperTipMaxWidth > 0 && SuperTooltip.MaxWidth == 0)
        SuperTooltip.MaxWidth = SuperTipMaxWidth;
      superTipViewInfo = CreateViewInfo();
      Point cursor = Cursor.Position;
      GraphicsInfo ginfo = new GraphicsInfo();
      try
      {
        superTipViewInfo.Calculate(ginfo.AddGraphics(null), cursor, new Rectangle(cursor, Size.Empty));
      }
      finally
      {
        ginfo.ReleaseGraphics();
      }
      if (info.Interval <= 0 || info.ImmediateToolTip)
      {
        ShowSuperTipWindow();
        return;
      }
      showTimer = new Timer();
      showTimer.Interval = info.Interval;
      showTimer.Tick += (sender, e) => { StopShowTimer(); ShowSuperTipWindow(); };
      showTimer.Start();
    }

    private void ShowSuperTipWindow()
    {
      Control control = Control.FromChildHandle(WindowFromPointUnderCursor()) ?? Form.ActiveForm;
      if (control == null || superTipViewInfo == null)
        return;
      imageHint = null;
      toolTip.OwnerDraw = true;
      toolTip.Show(" ", control, control.PointToClient(superTipViewInfo.Bounds.Location), toolTip.AutoPopDelay);
    }

    private static IntPtr WindowFromPointUnderCursor()
    {
      foreach (Form form in Application.OpenForms)
      {
        if (!form.Visible)
          continue;
        Point point = form.PointToClient(Cursor.Position);
        Control child = form.GetChildAtPoint(point);
        if (form.ClientRectangle.Contains(point))
          return (child ?? form).Handle;
      }
      return IntPtr.Zero;
    }

    private void StopShowTimer()
    {
      if (showTimer == null)
        return;
      showTimer.Stop();
      showTimer.Dispose();
      showTimer = null;
    }

    public void ShowHint(string text)
    {
      ShowHint(new ToolTipControllerShowEventArgs(null, null, text));
    }

    public void ShowHint(string text, Point screenPoint)
    {
      Control control = Form.ActiveForm;
      if (control == null || string.IsNullOrEmpty(text))
        return;
      Point point = control.PointToClient(screenPoint);
      toolTip.Show(text, control, point, toolTip.AutoPopDelay);
    }

    public ToolTipControllerShowEventArgs CreateShowArgs()
    {
      return new ToolTipControllerShowEventArgs();
    }

    public void HideHint()
    {
      StopShowTimer();
      superTipViewInfo = null;
      SuperTooltip = null;
      ActiveObject = null;
      toolTip.OwnerDraw = false;
      foreach (Control control in texts.Keys)
        toolTip.Hide(control);
      if (Form.ActiveForm != null)
        toolTip.Hide(Form.ActiveForm);
      if (Hide != null)
        Hide(this, EventArgs.Empty);
    }

    internal ToolTipControlInfo RaiseGetActiveObjectInfo(Control control, Point point)
    {
      ToolTipControllerGetActiveObjectInfoEventArgs e = new ToolTipControllerGetActiveObjectInfoEventArgs(control, null, point);
      if (GetActiveObjectInfo != null)
        GetActiveObjectInfo(this, e);
      return e.Info;
    }

    private void OnPopup(object sender, PopupEventArgs e)
    {
      if (superTipViewInfo != null && toolTip.OwnerDraw)
      {
        e.ToolTipSize = superTipViewInfo.Bounds.Size;
        return;
      }
      if (imageHint != null && toolTip.OwnerDraw)
      {
        ToolTipControllerCalcSizeEventArgs size = new ToolTipControllerCalcSizeEventArgs(imageHint, imageHint.ToolTipImage.Size);
        if (CalcSize != null)
          CalcSize(this, size);
        e.ToolTipSize = size.Size;
        return;
      }
      if (BeforeShow == null || e.AssociatedControl == null)
        return;
      ToolTipControllerShowEventArgs args = new ToolTipControllerShowEventArgs(e.AssociatedControl, null, GetToolTip(e.AssociatedControl));
      BeforeShow(this, args);
      if (!args.Show)
        e.Cancel = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        toolTip.Dispose();
      base.Dispose(disposing);
    }
  }

  public class HyperlinkClickEventArgs : EventArgs
  {
    public string Link { get; set; }

    public string Text { get; set; }

    public MouseEventArgs MouseArgs { get; set; }
  }

  public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

  public class DXMouseEventArgs : MouseEventArgs
  {
    public DXMouseEventArgs(MouseButtons button, int clicks, int x, int y, int delta) : base(button, clicks, x, y, delta)
    {
    }

    public bool Handled { get; set; }

    public static DXMouseEventArgs GetMouseArgs(MouseEventArgs e)
    {
      return e as DXMouseEventArgs ?? new DXMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta);
    }
  }
}
