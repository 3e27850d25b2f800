// Stand-in for the DevExpress.XtraEditors SimpleButton: a push button drawn with the system button renderer, usable as a form's accept or cancel button.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DevExpress.XtraEditors
{
  public enum ImageLocation
  {
    Default,
    TopCenter,
    TopLeft,
    TopRight,
    MiddleCenter,
    MiddleLeft,
    MiddleRight,
    BottomCenter,
    BottomLeft,
    BottomRight
  }

  public class SimpleButtonImageOptions
  {
    public Image Image { get; set; }

    public object ImageList { get; set; }

    public int ImageIndex { get; set; } = -1;

    public ImageLocation Location { get; set; }
  }

  /// <summary>The base of the push buttons.</summary>
  public class BaseButton : BaseStyleControl
  {
  }

  public class SimpleButton : BaseButton, IButtonControl
  {
    private readonly SimpleButtonImageOptions imageOptions = new SimpleButtonImageOptions();
    private DialogResult dialogResult;
    private bool isDefault;
    private bool hot;
    private bool pressed;
    private bool autoSize;

    public SimpleButton()
    {
      SetStyle(ControlStyles.Selectable | ControlStyles.StandardClick | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
      SetStyle(ControlStyles.StandardDoubleClick, false);
      TabStop = true;
    }

    protected override Size DefaultSize
    {
      get { return new Size(75, 23); }
    }

    public DialogResult DialogResult
    {
      get { return dialogResult; }
      set { dialogResult = value; }
    }

    public SimpleButtonImageOptions ImageOptions
    {
      get { return imageOptions; }
    }

    public Image Image
    {
      get { return imageOptions.Image; }
      set
      {
        imageOptions.Image = value;
        Invalidate();
      }
    }

    public object ImageList
    {
      get { return imageOptions.ImageList; }
      set
      {
        imageOptions.ImageList = value;
        Invalidate();
      }
    }

    public int ImageIndex
    {
      get { return imageOptions.ImageIndex; }
      set
      {
        imageOptions.ImageIndex = value;
        Invalidate();
      }
    }

    public ImageLocation ImageLocation
    {
      get { return imageOptions.Location; }
      set
      {
        imageOptions.Location = value;
        Invalidate();
      }
    }

    public bool AutoWidthInLayoutControl { get; set; }

    /// <summary>Whether the caption is drawn as HTML (the stand-in draws it as plain text).</summary>
    public DevExpress.Utils.DefaultBoolean AllowHtmlDraw { get; set; }

    public bool AllowFocus
    {
      get { return GetStyle(ControlStyles.Selectable); }
      set { SetStyle(ControlStyles.Selectable, value); }
    }

    [Browsable(true)]
    public override bool AutoSize
    {
      get { return autoSize; }
      set
      {
        autoSize = value;
        if (value)
          Size = CalcBestSize();
      }
    }

    private Image CurrentImage
    {
      get { return imageOptions.Image ?? DevExpress.Utils.ImageCollection.GetImageListImage(imageOptions.ImageList, imageOptions.ImageIndex); }
    }

    public override Size CalcBestSize()
    {
      Size text = TextRenderer.MeasureText(Text ?? string.Empty, Font);
      Image image = CurrentImage;
      int width = text.Width + 16 + (image == null ? 0 : image.Width + 4);
      int height = Math.Max(text.Height, image == null ? 0 : image.Height) + 8;
      return new Size(Math.Max(width, 23), Math.Max(height, 23));
    }

    public override Size GetPreferredSize(Size proposedSize)
    {
      return CalcBestSize();
    }

    public void NotifyDefault(bool value)
    {
      isDefault = value;
      Invalidate();
    }

    public void PerformClick()
    {
      if (CanSelect || Enabled)
        OnClick(EventArgs.Empty);
    }

    protected override void OnClick(EventArgs e)
    {
      Form form = FindForm();
      // Mono's form closes a modal dialog as soon as its DialogResult is set; on Windows it closes after the
      // click's handlers, which may set the result back to None. The result is stored first here and the form
      // told after the handlers, unless one of them closed or kept it.
      FieldInfo stored = typeof(Form).GetField("dialog_result", BindingFlags.Instance | BindingFlags.NonPublic);
      if (form == null || dialogResult == DialogResult.None || stored == null)
      {
        if (form != null && dialogResult != DialogResult.None)
          form.DialogResult = dialogResult;
        base.OnClick(e);
        return;
      }
      bool closing = false;
      CancelEventHandler seen = (sender, args) => closing = true;
      stored.SetValue(form, dialogResult);
      form.Closing += seen;
      try
      {
        base.OnClick(e);
      }
      finally
      {
        form.Closing -= seen;
      }
      if (!closing && form.DialogResult != DialogResult.None)
        form.DialogResult = form.DialogResult;
    }

    protected override void OnTextChanged(EventArgs e)
    {
      base.OnTextChanged(e);
      if (autoSize)
        Size = CalcBestSize();
      Invalidate();
    }

    protected override void OnEnabledChanged(EventArgs e)
    {
      base.OnEnabledChanged(e);
      Invalidate();
    }

    protected override void OnMouseEnter(EventArgs e)
    {
      hot = true;
      Invalidate();
      base.OnMouseEnter(e);
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      hot = false;
      pressed = false;
      Invalidate();
      base.OnMouseLeave(e);
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Left)
      {
        pressed = true;
        if (AllowFocus)
          Focus();
        Invalidate();
      }
      base.OnMouseDown(e);
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
      pressed = false;
      Invalidate();
      base.OnMouseUp(e);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      Invalidate();
    }

    protected override void OnLostFocus(EventArgs e)
    {
      base.OnLostFocus(e);
      Invalidate();
    }

    protected override bool IsInputKey(Keys keyData)
    {
      return keyData == Keys.Space || keyData == Keys.Enter || base.IsInputKey(keyData);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      if (!e.Handled && (e.KeyCode == Keys.Space || e.KeyCode == Keys.Enter))
        PerformClick();
    }

    protected override bool ProcessMnemonic(char charCode)
    {
      if (Enabled && Visible && IsMnemonic(charCode, Text))
      {
        PerformClick();
        return true;
      }
      return base.ProcessMnemonic(charCode);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      PushButtonState state = !Enabled ? PushButtonState.Disabled : pressed ? PushButtonState.Pressed : hot ? PushButtonState.Hot : isDefault ? PushButtonState.Default : PushButtonState.Normal;
      Rectangle bounds = ClientRectangle;
      if (BorderStyle != DevExpress.XtraEditors.Controls.BorderStyles.NoBorder)
        ButtonRenderer.DrawButton(e.Graphics, bounds, Focused && ShowFocusCues, state);
      Rectangle content = Rectangle.Inflate(bounds, -4, -3);
      Image image = CurrentImage;
      if (image != null)
      {
        bool alone = string.IsNullOrEmpty(Text) || imageOptions.Location == ImageLocation.MiddleCenter;
        int x = alone ? content.Left + (content.Width - image.Width) / 2 : content.Left;
        int y = content.Top + (content.Height - image.Height) / 2;
        if (Enabled)
          e.Graphics.DrawImage(image, x, y, image.Width, image.Height);
        else
          ControlPaint.DrawImageDisabled(e.Graphics, image, x, y, BackColor);
        if (alone)
          return;
        content = Rectangle.FromLTRB(x + image.Width + 4, content.Top, content.Right, content.Bottom);
      }
      TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis;
      if (!ShowKeyboardCues)
        flags |= TextFormatFlags.HidePrefix;
      Color color = Enabled ? (Appearance.ForeColor.IsEmpty ? SystemColors.ControlText : Appearance.ForeColor) : SystemColors.GrayText;
      TextRenderer.DrawText(e.Graphics, Text, Appearance.IsFontSet ? Appearance.Font : Font, content, color, flags);
    }
  }

  public class DropDownButton : SimpleButton
  {
    public event EventHandler ArrowButtonClick;

    private DevExpress.Utils.Menu.IDXDropDownControl dropDownControl;
    private DropDownArrowStyle dropDownArrowStyle;

    public DevExpress.Utils.Menu.IDXDropDownControl DropDownControl
    {
      get { return dropDownControl; }
      set
      {
        dropDownControl = value;
        Invalidate();
      }
    }

    /// <summary>How the drop-down arrow shows; it is drawn only while there is a drop-down control to open.</summary>
    public DropDownArrowStyle DropDownArrowStyle
    {
      get { return dropDownArrowStyle; }
      set
      {
        dropDownArrowStyle = value;
        Invalidate();
      }
    }

    private bool showArrowButton = true;

    /// <summary>Whether the drop-down arrow is shown at all (it also needs a drop-down control).</summary>
    public bool ShowArrowButton
    {
      get { return showArrowButton; }
      set
      {
        showArrowButton = value;
        Invalidate();
      }
    }

    private bool ShowsArrow
    {
      get { return showArrowButton && dropDownControl != null && dropDownArrowStyle != DropDownArrowStyle.Hide; }
    }

    public override Size CalcBestSize()
    {
      Size size = base.CalcBestSize();
      return ShowsArrow ? new Size(size.Width + 14, size.Height) : size;
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (!ShowsArrow)
        return;
      int x = ClientRectangle.Right - 12;
      int y = ClientRectangle.Top + ClientRectangle.Height / 2 - 1;
      if (dropDownArrowStyle == DropDownArrowStyle.SplitButton)
        e.Graphics.DrawLine(SystemPens.ControlDark, x - 4, ClientRectangle.Top + 4, x - 4, ClientRectangle.Bottom - 5);
      Point[] arrow = { new Point(x, y), new Point(x + 7, y), new Point(x + 3, y + 4) };
      e.Graphics.FillPolygon(Enabled ? SystemBrushes.ControlText : SystemBrushes.GrayText, arrow);
    }

    public bool ActAsDropDown { get; set; }

    public bool IsOpened
    {
      get { return DropDownControl != null && DropDownControl.IsOpened; }
    }

    public void ShowDropDown()
    {
      if (DropDownControl == null)
        return;
      if (ArrowButtonClick != null)
        ArrowButtonClick(this, EventArgs.Empty);
      DropDownControl.ShowDropDown(PointToScreen(new Point(0, Height)));
    }

    public void HideDropDown()
    {
      if (DropDownControl != null)
        DropDownControl.HideDropDown();
    }

    protected override void OnClick(EventArgs e)
    {
      if (ActAsDropDown)
      {
        ShowDropDown();
        return;
      }
      base.OnClick(e);
    }
  }

  public enum DropDownArrowStyle
  {
    Default,
    SplitButton,
    Show,
    Hide
  }
}
