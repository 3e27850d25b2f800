// Stand-in for the DevExpress.XtraBars.Alerter alert windows: a component that shows small borderless
// forms stacked over the bottom right corner of the screen, each closing itself after a delay.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraBars.Alerter
{
  public enum AlertFormDisplaySpeed
  {
    Slow,
    Moderate,
    Fast
  }

  public enum AlertFormShowingEffect
  {
    FadeIn,
    SlideVertical,
    SlideHorizontal,
    MoveVertical,
    MoveHorizontal
  }

  public enum AlertFormCloseReason
  {
    UserClosing,
    TimeUp,
    Disposing
  }

  public class AlertInfo
  {
    public AlertInfo(string caption, string text)
      : this(caption, text, null, null, null)
    {
    }

    public AlertInfo(string caption, string text, string hyperlinkText)
      : this(caption, text, hyperlinkText, null, null)
    {
    }

    public AlertInfo(string caption, string text, Image image)
      : this(caption, text, null, image, null)
    {
    }

    public AlertInfo(string caption, string text, string hyperlinkText, Image image)
      : this(caption, text, hyperlinkText, image, null)
    {
    }

    public AlertInfo(string caption, string text, string hyperlinkText, Image image, object tag)
    {
      Caption = caption;
      Text = text;
      HotTrackedText = hyperlinkText;
      Image = image;
      Tag = tag;
    }

    public string Caption { get; set; }

    public string Text { get; set; }

    public string HotTrackedText { get; set; }

    public Image Image { get; set; }

    public object Tag { get; set; }
  }

  public class AlertFormClosingEventArgs : EventArgs
  {
    public AlertFormClosingEventArgs(AlertForm form, AlertFormCloseReason closeReason)
    {
      AlertForm = form;
      CloseReason = closeReason;
    }

    public AlertForm AlertForm { get; private set; }

    public AlertFormCloseReason CloseReason { get; private set; }

    public bool Cancel { get; set; }
  }

  public delegate void AlertFormClosingEventHandler(object sender, AlertFormClosingEventArgs e);

  public class AlertViewInfo
  {
    private readonly AlertFormCore form;

    public AlertViewInfo(AlertFormCore form)
    {
      this.form = form;
    }

    public AlertFormCore Form
    {
      get { return form; }
    }

    public Rectangle CaptionBounds { get; protected set; }

    public Rectangle TextBounds { get; protected set; }

    public virtual void Calculate()
    {
      Rectangle client = form.ClientRectangle;
      int captionHeight = form.Font.Height + 4;
      CaptionBounds = new Rectangle(client.X + 6, client.Y + 4, Math.Max(0, client.Width - 12), captionHeight);
      TextBounds = new Rectangle(client.X + 6, CaptionBounds.Bottom + 2, Math.Max(0, client.Width - 12), Math.Max(0, client.Bottom - CaptionBounds.Bottom - 6));
    }
  }

  public class AlertPainter
  {
    private readonly AlertFormCore form;

    public AlertPainter(AlertFormCore form)
    {
      this.form = form;
    }

    public AlertFormCore Form
    {
      get { return form; }
    }

    public virtual void Draw(PaintEventArgs e)
    {
      e.Graphics.Clear(form.BackColor);
      e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, form.Width - 1, form.Height - 1);
      AlertViewInfo viewInfo = form.ViewInfo;
      AlertInfo info = form.AlertInfo;
      if (viewInfo == null || info == null)
        return;
      using (Font bold = new Font(form.Font, FontStyle.Bold))
        TextRenderer.DrawText(e.Graphics, info.Caption, bold, viewInfo.CaptionBounds, form.ForeColor, TextFormatFlags.EndEllipsis);
      TextRenderer.DrawText(e.Graphics, info.Text, form.Font, viewInfo.TextBounds, form.ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
    }
  }

  public class AlertFormCore : Form
  {
    private readonly AlertInfo info;
    private AlertViewInfo viewInfo;
    private AlertPainter painter;

    public AlertFormCore(AlertInfo info)
    {
      this.info = info;
      FormBorderStyle = FormBorderStyle.None;
      ShowInTaskbar = false;
      StartPosition = FormStartPosition.Manual;
      TopMost = true;
      SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
    }

    public AlertInfo AlertInfo
    {
      get { return info; }
    }

    public AlertInfo Info
    {
      get { return info; }
    }

    public AlertViewInfo ViewInfo
    {
      get
      {
        if (viewInfo == null)
          viewInfo = CreateViewInfo();
        return viewInfo;
      }
    }

    public AlertPainter Painter
    {
      get
      {
        if (painter == null)
          painter = CreatePainter();
        return painter;
      }
    }

    protected virtual AlertViewInfo CreateViewInfo()
    {
      return new AlertViewInfo(this);
    }

    protected virtual AlertPainter CreatePainter()
    {
      return new AlertPainter(this);
    }

    protected override bool ShowWithoutActivation
    {
      get { return true; }
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      ViewInfo.Calculate();
      Painter.Draw(e);
    }
  }

  public class AlertForm : AlertFormCore
  {
    private readonly AlertControl owner;
    private readonly Point startPoint;
    private readonly Timer closeTimer = new Timer();
    private AlertFormCloseReason closeReason = AlertFormCloseReason.UserClosing;
    protected Point customLocation;

    public AlertForm(Point point, AlertControl owner, AlertInfo info)
      : base(info)
    {
      this.owner = owner;
      startPoint = point;
      customLocation = Point.Empty;
      AutoFormDelay = owner != null ? owner.AutoFormDelay : 7000;
      DefaultOpacity = 1.0;
      closeTimer.Tick += CloseTimerTick;
    }


    public int AutoFormDelay { get; set; }

    public double DefaultOpacity { get; set; }

    public Point CustomLocation
    {
      get { return customLocation; }
      set { customLocation = value; }
    }

    protected virtual Screen CalcCurrentScreen(Point p)
    {
      return Screen.FromPoint(p);
    }

    /// <summary>
    /// Bottom right corner of the working area, raised above the alerts shown before this one.
    /// </summary>
    protected virtual Point CalcAlertFormLocation(bool disable)
    {
      if (customLocation != Point.Empty && !disable)
        return customLocation;
      Rectangle area = CalcCurrentScreen(startPoint).WorkingArea;
      int bottom = area.Bottom;
      if (owner != null)
      {
        foreach (AlertForm form in owner.AlertFormList)
        {
          if (form != this && !form.IsDisposed)
            bottom = Math.Min(bottom, form.Top);
        }
      }
      return new Point(area.Right - Width - 2, bottom - Height - 2);
    }

    public void ShowForm(Form ownerForm)
    {
      Location = CalcAlertFormLocation(false);
      Opacity = DefaultOpacity;
      if (ownerForm != null && !ownerForm.IsDisposed)
        Owner = ownerForm;
      Show();
      if (AutoFormDelay > 0)
      {
        closeTimer.Interval = AutoFormDelay;
        closeTimer.Start();
      }
    }

    private void CloseTimerTick(object sender, EventArgs e)
    {
      closeTimer.Stop();
      closeReason = AlertFormCloseReason.TimeUp;
      Close();
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      base.OnMouseEnter(e);
      closeTimer.Stop();
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      base.OnMouseLeave(e);
      if (AutoFormDelay > 0 && Visible && !ClientRectangle.Contains(PointToClient(Cursor.Position)))
        closeTimer.Start();
    }

    protected override void OnFormClosing(FormClosingEventArgs e)
    {
      base.OnFormClosing(e);
      if (!e.Cancel && owner != null)
      {
        AlertFormClosingEventArgs args = new AlertFormClosingEventArgs(this, closeReason);
        owner.RaiseFormClosing(args);
        e.Cancel = args.Cancel;
      }
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      closeTimer.Stop();
      if (owner != null)
        owner.RemoveForm(this);
      base.OnFormClosed(e);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
        closeTimer.Dispose();
      base.Dispose(disposing);
    }
  }

  public class AlertControl : Component
  {
    private readonly List<AlertForm> alertFormList = new List<AlertForm>();

    public AlertControl()
    {
      AutoFormDelay = 7000;
      FormDisplaySpeed = AlertFormDisplaySpeed.Moderate;
    }

    public AlertControl(IContainer container)
      : this()
    {
      if (container != null)
        container.Add(this);
    }

    public bool AllowHtmlText { get; set; }

    public bool ShowPinButton { get; set; }

    public int AutoFormDelay { get; set; }

    public AlertFormDisplaySpeed FormDisplaySpeed { get; set; }

    public AlertFormShowingEffect FormShowingEffect { get; set; }

    public List<AlertForm> AlertFormList
    {
      get { return alertFormList; }
    }

    public event AlertFormClosingEventHandler FormClosing;

    protected virtual AlertForm CreateAlertForm(Point p, AlertControl owner, AlertInfo info)
    {
      return new AlertForm(p, owner, info);
    }

    public void Show(Form owner, AlertInfo info)
    {
      Point p = owner != null && !owner.IsDisposed ? owner.Location : Cursor.Position;
      AlertForm form = CreateAlertForm(p, this, info);
      alertFormList.Add(form);
      form.ShowForm(owner);
    }

    public void Show(Form owner, string caption, string text)
    {
      Show(owner, new AlertInfo(caption, text));
    }

    internal void RaiseFormClosing(AlertFormClosingEventArgs e)
    {
      if (FormClosing != null)
        FormClosing(this, e);
    }

    internal void RemoveForm(AlertForm form)
    {
      alertFormList.Remove(form);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        foreach (AlertForm form in alertFormList.ToArray())
          form.Dispose();
        alertFormList.Clear();
      }
      base.Dispose(disposing);
    }
  }
}
