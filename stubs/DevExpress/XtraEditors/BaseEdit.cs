// Stand-in for the DevExpress.XtraEditors BaseEdit: an editor control with an edit value and its settings (Properties), hosting a WinForms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  [ToolboxItem(false)]
  public class BaseEdit : BaseControl, ISupportInitialize
  {
    /// <summary>The icon an editor shows beside an invalid value.</summary>
    public static System.Drawing.Image DefaultErrorIcon { get; } = System.Drawing.SystemIcons.Error.ToBitmap();

    private RepositoryItem properties;

    /// <summary>The registration of this editor; an editor of a registered kind gives its own.</summary>
    /// <summary>The registration of the editor's kind (EditorTypeName), when one was registered.</summary>
    protected virtual DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
    {
      get { return DevExpress.XtraEditors.Registrator.EditorRegistrationInfo.Default.Editors[EditorTypeName]; }
    }
    private object editValue;
    private object oldEditValue;
    private bool isModified;
    private int initCount;

    public event EventHandler EditValueChanged;

    public event ChangingEventHandler EditValueChanging;

    public event DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler FormatEditValue
    {
      add { Properties.FormatEditValue += value; }
      remove { Properties.FormatEditValue -= value; }
    }

    public event DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler ParseEditValue
    {
      add { Properties.ParseEditValue += value; }
      remove { Properties.ParseEditValue -= value; }
    }

    public event EventHandler Modified;

    /// <summary>Lets handlers change the text shown for the value (the editor's settings raise it).</summary>
    public event DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler CustomDisplayText
    {
      add { Properties.CustomDisplayText += value; }
      remove { Properties.CustomDisplayText -= value; }
    }

    public BaseEdit()
    {
      SetStyle(ControlStyles.Selectable, true);
      LookAndFeel.StyleChanged += OnLookAndFeelChanged;
    }

    /// <summary>Where the editor stands: in a grid or tree cell, or outside one.</summary>
    public DevExpress.XtraEditors.Controls.InplaceType InplaceType { get; set; }

    /// <summary>Enter moves the focus to the next control.</summary>
    public bool EnterMoveNextControl { get; set; }

    /// <summary>An editor on a bar that is not the bar manager's active editor: it raises no list events of its settings.</summary>
    internal bool InactiveInBar { get; set; }

    /// <summary>Input that a cell editor hands on to this editor, as if it came from the user.</summary>
    public void SendMouse(MouseEventArgs e)
    {
      OnMouseDown(e);
    }

    public void SendMouseUp(Point location, MouseButtons button)
    {
      OnMouseUp(new MouseEventArgs(button, 1, location.X, location.Y, 0));
    }

    public void SendKey(KeyEventArgs e)
    {
      OnKeyDown(e);
    }

    public void SendKeyUp(KeyEventArgs e)
    {
      OnKeyUp(e);
    }

    /// <summary>The editor's look changed: it is drawn again.</summary>
    protected virtual void OnLookAndFeelChanged(object sender, EventArgs e)
    {
      Invalidate();
    }

    /// <summary>
    /// The error the editor shows (the error icon at its right edge, inside the editor, the text its tool tip); empty
    /// when it has none. The icon is the editor's own child: a sibling would take a cell of a table layout.
    /// </summary>
    public string ErrorText
    {
      get { return errorText; }
      set
      {
        errorText = value ?? string.Empty;
        if (toolTip == null)
          toolTip = new ToolTip();
        toolTip.SetToolTip(this, errorText);
        if (errorIcon == null)
        {
          errorIcon = new PictureBox { Image = DefaultErrorIcon, SizeMode = PictureBoxSizeMode.Zoom, Width = 16, Dock = DockStyle.Right, Visible = false };
          Controls.Add(errorIcon);
        }
        toolTip.SetToolTip(errorIcon, errorText);
        errorIcon.Visible = errorText.Length > 0;
      }
    }

    private string errorText = string.Empty;
    private ToolTip toolTip;
    private PictureBox errorIcon;

    /// <summary>The editor's settings, made on first use by CreateRepositoryItem.</summary>
    protected override void OnEnter(EventArgs e)
    {
      base.OnEnter(e);
      Properties.RaiseEnter(this, e);
    }

    public RepositoryItem Properties
    {
      get
      {
        if (properties == null)
        {
          // An editor of a registered kind makes the settings its registration names.
          properties = EditorClassInfo != null ? (RepositoryItem)Activator.CreateInstance(EditorClassInfo.PropertiesType) : CreateRepositoryItem();
          properties.OwnerEdit = this;
          properties.PropertiesChanged += delegate { OnPropertiesChanged(); };
        }
        return properties;
      }
    }

    protected virtual RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItem();
    }

    /// <summary>Makes the editor work with settings it shares with others (an in-place editor of a bar or grid).</summary>
    internal void UseProperties(RepositoryItem item)
    {
      properties = item;
      properties.PropertiesChanged += delegate { OnPropertiesChanged(); };
      OnPropertiesChanged();
    }

    protected override DevExpress.XtraEditors.Drawing.BaseControlPainter Painter
    {
      get { return Properties.CreatePainter(); }
    }

    internal override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreatePaintViewInfo()
    {
      DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo viewInfo = Properties.CreateViewInfo();
      viewInfo.CalcViewInfo(null);
      return viewInfo;
    }

    public virtual string EditorTypeName
    {
      get { return GetType().Name; }
    }

    public object MenuManager { get; set; }

    public object OldEditValue
    {
      get { return oldEditValue; }
    }

    public bool IsModified
    {
      get { return isModified; }
      set { isModified = value; }
    }

    public bool IsEditorActive
    {
      get { return ContainsFocus; }
    }

    public override bool IsLoading
    {
      get { return initCount > 0; }
    }

    public bool ReadOnly
    {
      get { return Properties.ReadOnly; }
      set { Properties.ReadOnly = value; }
    }

    /// <summary>The edited value; setting it raises EditValueChanging (which may cancel) and EditValueChanged.</summary>
    public virtual object EditValue
    {
      get { return editValue; }
      set
      {
        if (Equals(editValue, value))
          return;
        ChangingEventArgs e = new ChangingEventArgs(editValue, value);
        OnEditValueChanging(e);
        if (e.Cancel)
        {
          OnEditValueRejected();
          return;
        }
        oldEditValue = editValue;
        editValue = e.NewValue;
        OnEditValueChanged();
      }
    }

    /// <summary>Sets the value without raising the changing events, for the hosted control's own updates.</summary>
    protected void SetEditValueCore(object value)
    {
      editValue = value;
    }

    protected virtual void OnEditValueRejected()
    {
    }

    protected virtual void OnEditValueChanging(ChangingEventArgs e)
    {
      Properties.RaiseEditValueChanging(this, e);
      if (EditValueChanging != null)
        EditValueChanging(this, e);
    }

    protected virtual void OnEditValueChanged()
    {
      isModified = true;
      Properties.RaiseEditValueChanged(this, EventArgs.Empty);
      if (EditValueChanged != null)
        EditValueChanged(this, EventArgs.Empty);
      if (Modified != null)
        Modified(this, EventArgs.Empty);
    }

    public virtual void Reset()
    {
      EditValue = null;
    }

    /// <summary>Scales sizes given at 96 DPI to the DPI of this editor's screen.</summary>
    public DevExpress.Utils.DPI.ScaleHelper ScaleDPI
    {
      get { return scaleDPI ?? (scaleDPI = DevExpress.Utils.DPI.ScaleHelper.CreateScaleHelperByDPI(this)); }
    }

    private DevExpress.Utils.DPI.ScaleHelper scaleDPI;

    public virtual bool DoValidate()
    {
      CancelEventArgs e = new CancelEventArgs();
      OnValidating(e);
      return !e.Cancel;
    }

    public virtual void SelectAll()
    {
    }

    /// <summary>Applies the settings to the hosted control.</summary>
    protected virtual void OnPropertiesChanged()
    {
      Properties.Appearance.ApplyTo(this);
      Invalidate();
      if (PropertiesChanged != null)
        PropertiesChanged(this, EventArgs.Empty);
    }

    /// <summary>Raised after the editor's settings (Properties) changed and were applied.</summary>
    public event EventHandler PropertiesChanged;

    protected override void OnValidating(CancelEventArgs e)
    {
      base.OnValidating(e);
      Properties.RaiseValidating(this, e);
    }

    protected override void OnClick(EventArgs e)
    {
      base.OnClick(e);
      Properties.RaiseClick(this, e);
    }

    protected override void OnDoubleClick(EventArgs e)
    {
      base.OnDoubleClick(e);
      Properties.RaiseDoubleClick(this, e);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
      base.OnKeyUp(e);
      Properties.RaiseKeyUp(this, e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      base.OnKeyDown(e);
      Properties.RaiseKeyDown(this, e);
      if (EnterMoveNextControl && !e.Handled && e.KeyCode == Keys.Enter && e.Modifiers == Keys.None && Parent != null)
      {
        Parent.SelectNextControl(this, true, true, true, true);
        e.Handled = true;
      }
    }

    public void BeginInit()
    {
      initCount++;
    }

    public void EndInit()
    {
      if (initCount > 0 && --initCount == 0)
        OnPropertiesChanged();
    }

    /// <summary>Hooks the hosted control so that its input events are raised by the editor.</summary>
    protected void HookInner(Control inner)
    {
      inner.KeyDown += delegate(object sender, KeyEventArgs e) { OnKeyDown(e); };
      inner.KeyUp += delegate(object sender, KeyEventArgs e) { OnKeyUp(e); };
      inner.KeyPress += delegate(object sender, KeyPressEventArgs e) { OnKeyPress(e); };
      inner.PreviewKeyDown += delegate(object sender, PreviewKeyDownEventArgs e) { OnPreviewKeyDown(e); };
      inner.MouseDown += delegate(object sender, MouseEventArgs e) { OnMouseDown(e); };
      inner.MouseUp += delegate(object sender, MouseEventArgs e) { OnMouseUp(e); };
      inner.MouseMove += delegate(object sender, MouseEventArgs e) { OnMouseMove(e); };
      inner.MouseWheel += delegate(object sender, MouseEventArgs e) { OnMouseWheel(e); };
      inner.MouseEnter += delegate { OnMouseEnter(EventArgs.Empty); };
      inner.MouseLeave += delegate { OnMouseLeave(EventArgs.Empty); };
      inner.Click += delegate { OnClick(EventArgs.Empty); };
      inner.DoubleClick += delegate { OnDoubleClick(EventArgs.Empty); };
      inner.GotFocus += delegate { OnGotFocus(EventArgs.Empty); };
      inner.LostFocus += delegate { OnLostFocus(EventArgs.Empty); };
      inner.Enter += delegate { OnEnter(EventArgs.Empty); };
      inner.Leave += delegate { OnLeave(EventArgs.Empty); };
    }
  }
}
