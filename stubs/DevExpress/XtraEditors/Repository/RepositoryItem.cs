// Stand-in for the DevExpress.XtraEditors.Repository items: the settings ("Properties") of each editor; the editor applies them when they change.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
  public class RepositoryItem : Component, ISupportInitialize
  {
    private readonly AppearanceObject appearance = new AppearanceObject();
    private readonly AppearanceObject appearanceDisabled = new AppearanceObject();
    private readonly AppearanceObject appearanceFocused = new AppearanceObject();
    private readonly AppearanceObject appearanceReadOnly = new AppearanceObject();
    private bool readOnly;
    private BorderStyles borderStyle = BorderStyles.Default;
    private int updateCount;
    private DevExpress.LookAndFeel.UserLookAndFeel lookAndFeel;

    /// <summary>The editor's own look (a data editor's colour page sets its style); the stand-in draws none.</summary>
    public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel
    {
      get { return lookAndFeel ?? (lookAndFeel = new DevExpress.LookAndFeel.UserLookAndFeel(this)); }
    }

    public event EventHandler EditValueChanged;

    /// <summary>Raised when an editor of these settings gets the focus (the editor is the sender).</summary>
    public event EventHandler Enter;

    internal void RaiseEnter(object sender, EventArgs e)
    {
      if (Enter != null)
        Enter(sender, e);
    }

    public event DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler CustomDisplayText;

    public event ChangingEventHandler EditValueChanging;

    public event CancelEventHandler Validating;

    public event EventHandler Click;

    public event EventHandler DoubleClick;

    public event KeyEventHandler KeyDown;

    public event KeyEventHandler KeyUp;

    /// <summary>Raised to the owning editor when a setting that changes its look or behaviour is set.</summary>
    internal event EventHandler PropertiesChanged;

    public RepositoryItem()
    {
      AllowFocused = true;
      AutoHeight = true;
      appearance.Changed += delegate { OnPropertiesChanged(); };
    }

    public string Name { get; set; }

    public object Tag { get; set; }

    public BaseEdit OwnerEdit { get; internal set; }

    /// <summary>Whether the item was disposed.</summary>
    public bool IsDisposed { get; private set; }

    protected override void Dispose(bool disposing)
    {
      IsDisposed = true;
      base.Dispose(disposing);
    }

    /// <summary>The sender of the item's events: its editor, or the item itself when it stands alone.</summary>
    protected internal object GetEventSender()
    {
      return (object)OwnerEdit ?? this;
    }

    public AppearanceObject Appearance
    {
      get { return appearance; }
    }

    public AppearanceObject AppearanceDisabled
    {
      get { return appearanceDisabled; }
    }

    public AppearanceObject AppearanceFocused
    {
      get { return appearanceFocused; }
    }

    public AppearanceObject AppearanceReadOnly
    {
      get { return appearanceReadOnly; }
    }

    public bool AllowFocused { get; set; }

    public bool AutoHeight { get; set; }

    public DefaultBoolean AllowHtmlDraw { get; set; } = DefaultBoolean.Default;

    public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

    public int EditValueChangedDelay { get; set; }

    public string NullText { get; set; }

    public bool ReadOnly
    {
      get { return readOnly; }
      set
      {
        readOnly = value;
        OnPropertiesChanged();
      }
    }

    public BorderStyles BorderStyle
    {
      get { return borderStyle; }
      set
      {
        borderStyle = value;
        OnPropertiesChanged();
      }
    }

    public virtual string EditorTypeName
    {
      get { return GetType().Name.Replace("RepositoryItem", string.Empty); }
    }

    /// <summary>The registration of the editor that this item's settings belong to; an item of a registered editor gives its own.</summary>
    protected internal virtual DevExpress.XtraEditors.Registrator.EditorClassInfo EditorClassInfo
    {
      get { return null; }
    }

    public bool IsLoading
    {
      get { return updateCount > 0; }
    }

    public void BeginUpdate()
    {
      updateCount++;
    }

    public void EndUpdate()
    {
      if (updateCount > 0 && --updateCount == 0)
        OnPropertiesChanged();
    }

    public void BeginInit()
    {
      BeginUpdate();
    }

    public void EndInit()
    {
      EndUpdate();
    }

    public void CancelUpdate()
    {
      if (updateCount > 0)
        updateCount--;
    }

    /// <summary>Makes a new editor of this item's kind with these settings.</summary>
    public virtual BaseEdit CreateEditor()
    {
      return new TextEdit();
    }

    /// <summary>Makes the painter that draws editors of this kind.</summary>
    public virtual DevExpress.XtraEditors.Drawing.BaseEditPainter CreatePainter()
    {
      return new DevExpress.XtraEditors.Drawing.BaseEditPainter();
    }

    /// <summary>Makes the description of what an editor of this kind shows, for its painter.</summary>
    public virtual DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
    {
      return new DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo(this);
    }

    public virtual string GetDisplayText(object editValue)
    {
      return GetDisplayText(null, editValue);
    }

    /// <summary>The text shown for a value: NullText for an empty value, else the value in the given format (or as it writes itself).</summary>
    public virtual string GetDisplayText(FormatInfo format, object editValue)
    {
      if (IsNullValue(editValue))
        return NullText ?? string.Empty;
      return format != null && format.FormatType != FormatType.None ? format.GetDisplayText(editValue) : editValue.ToString();
    }

    /// <summary>Whether a value counts as empty (shown as NullText).</summary>
    protected internal virtual bool IsNullValue(object editValue)
    {
      return editValue == null;
    }

    /// <summary>The item's own parsing of a typed value; handled is false when it leaves the value as it is.</summary>
    protected internal virtual object DoParseEditValue(object val, out bool handled)
    {
      handled = false;
      return val;
    }

    /// <summary>Whether the item parses its edit value.</summary>
    protected virtual bool AllowFormatEditValue
    {
      get { return true; }
    }

    /// <summary>While set, the item's own parsing is off.</summary>
    public bool LockFormatParse { get; set; }

    /// <summary>Whether the display format applies: while the owner editor is not being edited.</summary>
    protected virtual bool IsUseDisplayFormat
    {
      get { return OwnerEdit == null || !OwnerEdit.ContainsFocus; }
    }

    /// <summary>The alignment of the value's text when none is set.</summary>
    public virtual HorzAlignment DefaultAlignment
    {
      get { return HorzAlignment.Near; }
    }

    /// <summary>The look of the item changed: its editors are drawn again.</summary>
    protected virtual void OnLookAndFeelChanged(object sender, EventArgs e)
    {
      OnPropertiesChanged();
    }

    /// <summary>Raised before a value is shown: a handler may give the value to show instead.</summary>
    public event DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler FormatEditValue;

    /// <summary>Raised when typed text becomes the value: a handler may give the value to keep instead.</summary>
    public event DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler ParseEditValue;

    /// <summary>The value to show for an edit value, as FormatEditValue handlers give it.</summary>
    internal object RaiseFormatEditValue(object editValue)
    {
      return RaiseConvert(FormatEditValue, editValue);
    }

    /// <summary>The value to keep for typed text, as ParseEditValue handlers give it.</summary>
    internal object RaiseParseEditValue(object text)
    {
      return RaiseConvert(ParseEditValue, text);
    }

    private object RaiseConvert(DevExpress.XtraEditors.Controls.ConvertEditValueEventHandler handler, object value)
    {
      if (handler == null)
        return value;
      DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs e = new DevExpress.XtraEditors.Controls.ConvertEditValueEventArgs(value);
      handler((object)OwnerEdit ?? this, e);
      return e.Value;
    }

    /// <summary>The text shown for a value, as CustomDisplayText handlers give it.</summary>
    internal string GetCustomDisplayText(object editValue)
    {
      string text = GetDisplayText(editValue);
      if (CustomDisplayText == null)
        return text;
      DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e = new DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs(editValue, text);
      CustomDisplayText(this, e);
      return e.DisplayText;
    }

    /// <summary>Set by an item made as a copy of another (its parameterless constructor), which Assign fills.</summary>
    protected internal bool Cloned { get; set; }

    public virtual void Assign(RepositoryItem item)
    {
      if (item == null)
        return;
      appearance.Assign(item.appearance);
      readOnly = item.readOnly;
      borderStyle = item.borderStyle;
      AllowFocused = item.AllowFocused;
      AutoHeight = item.AutoHeight;
      AllowHtmlDraw = item.AllowHtmlDraw;
      NullText = item.NullText;
      CustomDisplayText = item.CustomDisplayText;
      Enter = item.Enter;
      OnPropertiesChanged();
    }

    protected internal void OnPropertiesChanged()
    {
      if (updateCount == 0 && PropertiesChanged != null)
        PropertiesChanged(this, EventArgs.Empty);
    }

    /// <summary>The pause, in milliseconds, after which buffered editors of every repository item report a change.</summary>
    public static int EditValueChangedFiringDelay { get; set; } = 500;

    private System.Windows.Forms.Timer bufferTimer;
    private object bufferedSender;

    protected internal virtual void RaiseEditValueChanged(object sender, EventArgs e)
    {
      if (EditValueChangedFiringMode == EditValueChangedFiringMode.Buffered)
      {
        // Each change restarts the pause; the event fires once the value stays unchanged for the delay.
        bufferedSender = sender;
        if (bufferTimer == null)
        {
          bufferTimer = new System.Windows.Forms.Timer();
          bufferTimer.Tick += delegate
          {
            bufferTimer.Stop();
            if (EditValueChanged != null)
              EditValueChanged(bufferedSender, EventArgs.Empty);
          };
        }
        bufferTimer.Stop();
        bufferTimer.Interval = Math.Max(1, EditValueChangedDelay > 0 ? EditValueChangedDelay : EditValueChangedFiringDelay);
        bufferTimer.Start();
        return;
      }
      if (EditValueChanged != null)
        EditValueChanged(sender, e);
    }

    protected internal virtual void RaiseEditValueChanging(object sender, ChangingEventArgs e)
    {
      if (EditValueChanging != null)
        EditValueChanging(sender, e);
    }

    protected internal virtual void RaiseValidating(object sender, CancelEventArgs e)
    {
      if (Validating != null)
        Validating(sender, e);
    }

    protected internal virtual void RaiseClick(object sender, EventArgs e)
    {
      if (Click != null)
        Click(sender, e);
    }

    protected internal virtual void RaiseDoubleClick(object sender, EventArgs e)
    {
      if (DoubleClick != null)
        DoubleClick(sender, e);
    }

    protected internal virtual void RaiseKeyDown(object sender, KeyEventArgs e)
    {
      if (KeyDown != null)
        KeyDown(sender, e);
    }

    protected internal virtual void RaiseKeyUp(object sender, KeyEventArgs e)
    {
      if (KeyUp != null)
        KeyUp(sender, e);
    }
  }

  public class RepositoryItemTextEdit : RepositoryItem
  {
    private readonly MaskProperties mask = new MaskProperties();
    private int maxLength;
    private char passwordChar;
    private CharacterCasing characterCasing;
    private HorzAlignment textAlignment;

    public RepositoryItemTextEdit()
    {
      ValidateOnEnterKey = false;
      mask.Changed += delegate { OnPropertiesChanged(); };
    }

    public MaskProperties Mask
    {
      get { return mask; }
    }

    /// <summary>Raised before the editor's context menu opens; handlers may change its items.</summary>
    public event BeforeShowMenuEventHandler BeforeShowMenu;

    internal void RaiseBeforeShowMenu(object sender, BeforeShowMenuEventArgs e)
    {
      if (BeforeShowMenu != null)
        BeforeShowMenu(sender, e);
    }

    public bool ValidateOnEnterKey { get; set; }

    /// <summary>Whether a tooltip shows the editor's text when it is cut off (the stand-in draws no tooltip).</summary>
    public DefaultBoolean ShowToolTipForTrimmedText { get; set; }

    public bool HideSelection { get; set; } = true;

    public bool UseSystemPasswordChar { get; set; }

    /// <summary>The grey prompt an empty editor shows.</summary>
    public string NullValuePrompt { get; set; }

    /// <summary>Whether the prompt shows for an empty string too, not only for a null value.</summary>
    public bool NullValuePromptShowForEmptyValue { get; set; }

    public int MaxLength
    {
      get { return maxLength; }
      set
      {
        maxLength = value;
        OnPropertiesChanged();
      }
    }

    public char PasswordChar
    {
      get { return passwordChar; }
      set
      {
        passwordChar = value;
        OnPropertiesChanged();
      }
    }

    public CharacterCasing CharacterCasing
    {
      get { return characterCasing; }
      set
      {
        characterCasing = value;
        OnPropertiesChanged();
      }
    }

    public HorzAlignment TextAlignment
    {
      get { return textAlignment; }
      set
      {
        textAlignment = value;
        OnPropertiesChanged();
      }
    }

    public override BaseEdit CreateEditor()
    {
      return new TextEdit();
    }

    public override DevExpress.XtraEditors.Drawing.BaseEditPainter CreatePainter()
    {
      return new DevExpress.XtraEditors.Drawing.TextEditPainter();
    }

    public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
    {
      return new DevExpress.XtraEditors.ViewInfo.TextEditViewInfo(this);
    }
  }

  public class RepositoryItemButtonEdit : RepositoryItemTextEdit
  {
    private readonly EditorButtonCollection buttons = new EditorButtonCollection();
    private TextEditStyles textEditStyle;

    public event ButtonPressedEventHandler ButtonClick;

    public event ButtonPressedEventHandler ButtonPressed;

    public RepositoryItemButtonEdit()
    {
      buttons.CollectionChanged += delegate { OnPropertiesChanged(); };
      // A new item has one button; the popup editors here draw their own arrow.
      if (!(this is RepositoryItemPopupBase))
        buttons.Add(buttons.DefaultButton = new EditorButton());
    }

    public EditorButtonCollection Buttons
    {
      get { return buttons; }
    }

    public virtual TextEditStyles TextEditStyle
    {
      get { return textEditStyle; }
      set
      {
        textEditStyle = value;
        OnPropertiesChanged();
      }
    }

    public bool ButtonsStyle { get; set; }

    protected internal virtual void RaiseButtonClick(ButtonPressedEventArgs e)
    {
      if (ButtonClick != null)
        ButtonClick((object)OwnerEdit ?? this, e);
      if (e.Button != null)
        e.Button.RaiseClick();
    }

    protected internal virtual void RaiseButtonPressed(ButtonPressedEventArgs e)
    {
      if (ButtonPressed != null)
        ButtonPressed((object)OwnerEdit ?? this, e);
    }

    public override BaseEdit CreateEditor()
    {
      return new ButtonEdit();
    }
  }

  public class RepositoryItemPopupBase : RepositoryItemButtonEdit
  {
    private readonly AppearanceObject appearanceDropDown = new AppearanceObject();

    public event CloseUpEventHandler CloseUp;

    public event CancelEventHandler QueryPopUp;

    public event CancelEventHandler QueryCloseUp;

    public event EventHandler Popup;

    /// <summary>Raised after CloseUp, once the popup is closed, with the way it was closed.</summary>
    public event ClosedEventHandler Closed;

    public RepositoryItemPopupBase()
    {
      ShowDropDown = ShowDropDown.SingleClick;
    }

    public AppearanceObject AppearanceDropDown
    {
      get { return appearanceDropDown; }
    }

    public Size PopupFormSize { get; set; }

    public Size PopupFormMinSize { get; set; }

    public bool PopupSizeable { get; set; }

    public DefaultBoolean AllowDropDownWhenReadOnly { get; set; }

    public bool ImmediatePopup { get; set; }

    public ShowDropDown ShowDropDown { get; set; }

    public bool ShowPopupShadow { get; set; }

    /// <summary>Whether the popup closes when the program loses the focus (true by default).</summary>
    public bool CloseOnLostFocus { get; set; } = true;

    /// <summary>Whether the popup closes on a click outside it (true by default).</summary>
    public bool CloseOnOuterMouseClick { get; set; } = true;

    public ResizeMode PopupResizeMode { get; set; }

    protected internal virtual void RaiseCloseUp(object sender, CloseUpEventArgs e)
    {
      if (CloseUp != null)
        CloseUp(sender, e);
      if (Closed != null)
        Closed(sender, new ClosedEventArgs(e.CloseMode));
    }

    protected internal virtual void RaiseQueryPopUp(object sender, CancelEventArgs e)
    {
      if (QueryPopUp != null)
        QueryPopUp(sender, e);
    }

    protected internal virtual void RaiseQueryCloseUp(object sender, CancelEventArgs e)
    {
      if (QueryCloseUp != null)
        QueryCloseUp(sender, e);
    }

    protected internal virtual void RaisePopup(object sender, EventArgs e)
    {
      if (Popup != null)
        Popup(sender, e);
    }
  }

  public class RepositoryItemComboBox : RepositoryItemPopupBase
  {
    /// <summary>How the value is written while it is edited.</summary>
    public FormatInfo EditFormat { get; } = new FormatInfo();

    /// <summary>How the drop-down marks the item under the mouse.</summary>
    public DevExpress.XtraEditors.HighlightStyle HighlightedItemStyle { get; set; }

    public bool DynamicPopupWidth { get; set; }

    private readonly ComboBoxItemCollection items;
    private bool sorted;
    private int dropDownRows = 7;

    public event EventHandler SelectedIndexChanged;

    public event EventHandler SelectedValueChanged;

    public event ListBoxDrawItemEventHandler DrawItem;

    /// <summary>Asks the height of each drop-down item; with a handler the items may differ in height.</summary>
    public event System.Windows.Forms.MeasureItemEventHandler MeasureItem;

    internal bool HasMeasureItem
    {
      get { return MeasureItem != null; }
    }

    protected internal virtual void RaiseMeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
    {
      if (MeasureItem != null)
        MeasureItem(sender, e);
    }

    public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
    {
      return new DevExpress.XtraEditors.ViewInfo.ComboBoxViewInfo(this);
    }

    public RepositoryItemComboBox()
    {
      items = CreateItemCollection();
      items.CollectionChanged += delegate { OnPropertiesChanged(); };
      AutoComplete = true;
    }

    protected virtual ComboBoxItemCollection CreateItemCollection()
    {
      return new ComboBoxItemCollection(this);
    }

    public ComboBoxItemCollection Items
    {
      get { return items; }
    }

    public bool AutoComplete { get; set; }

    public bool CaseSensitiveSearch { get; set; }

    public bool UseCtrlScroll { get; set; }

    public bool CycleOnDblClick { get; set; }

    public bool Sorted
    {
      get { return sorted; }
      set
      {
        sorted = value;
        OnPropertiesChanged();
      }
    }

    public int DropDownRows
    {
      get { return dropDownRows; }
      set
      {
        dropDownRows = value;
        OnPropertiesChanged();
      }
    }

    public int DropDownItemHeight { get; set; }

    internal bool HasDrawItem
    {
      get { return DrawItem != null; }
    }

    protected internal virtual void RaiseSelectedIndexChanged(object sender, EventArgs e)
    {
      if (SelectedIndexChanged != null)
        SelectedIndexChanged(sender, e);
    }

    protected internal virtual void RaiseSelectedValueChanged(object sender, EventArgs e)
    {
      if (SelectedValueChanged != null)
        SelectedValueChanged(sender, e);
    }

    protected internal virtual void RaiseDrawItem(object sender, ListBoxDrawItemEventArgs e)
    {
      if (DrawItem != null)
        DrawItem(sender, e);
    }

    public override BaseEdit CreateEditor()
    {
      return new ComboBoxEdit();
    }
  }

  public class RepositoryItemImageComboBox : RepositoryItemComboBox
  {
    public new ImageComboBoxItemCollection Items
    {
      get { return (ImageComboBoxItemCollection)base.Items; }
    }

    protected override ComboBoxItemCollection CreateItemCollection()
    {
      return new ImageComboBoxItemCollection();
    }

    public object SmallImages { get; set; }

    public object LargeImages { get; set; }

    public HorzAlignment GlyphAlignment { get; set; }

    public override string GetDisplayText(object editValue)
    {
      ImageComboBoxItem item = Items.GetItem(editValue);
      return item != null ? item.Description : base.GetDisplayText(editValue);
    }

    public override BaseEdit CreateEditor()
    {
      return new ImageComboBoxEdit();
    }
  }

  public class RepositoryItemMRUEdit : RepositoryItemComboBox
  {
    public event AddingMRUItemEventHandler AddingMRUItem;

    public RepositoryItemMRUEdit()
    {
      MaxItemCount = 10;
      AllowRemoveMRUItems = true;
    }

    public int MaxItemCount { get; set; }

    public bool AllowRemoveMRUItems { get; set; }

    /// <summary>Puts the value first in the list, after the AddingMRUItem handlers allowed it, keeping at most MaxItemCount items.</summary>
    internal void AddMRUItem(object value)
    {
      if (value == null || (value is string && ((string)value).Length == 0))
        return;
      AddingMRUItemEventArgs e = new AddingMRUItemEventArgs(value);
      if (AddingMRUItem != null)
        AddingMRUItem(this, e);
      if (e.Cancel)
        return;
      Items.BeginUpdate();
      int index = Items.IndexOf(value);
      if (index >= 0)
        Items.RemoveAt(index);
      Items.Insert(0, value);
      while (MaxItemCount > 0 && Items.Count > MaxItemCount)
        Items.RemoveAt(Items.Count - 1);
      Items.EndUpdate();
    }

    public override BaseEdit CreateEditor()
    {
      return new MRUEdit();
    }
  }

  public class AddingMRUItemEventArgs : CancelEventArgs
  {
    public AddingMRUItemEventArgs(object item)
    {
      Item = item;
    }

    public object Item { get; private set; }
  }

  public delegate void AddingMRUItemEventHandler(object sender, AddingMRUItemEventArgs e);

  public class RepositoryItemMemoEdit : RepositoryItemTextEdit
  {
    /// <summary>How the value is shown where the editor is not open (FormatType None: as it writes itself).</summary>
    public FormatInfo DisplayFormat { get; } = new FormatInfo();

    public override string GetDisplayText(object editValue)
    {
      return DisplayFormat.FormatType == FormatType.None ? base.GetDisplayText(editValue) : DisplayFormat.GetDisplayText(editValue);
    }

    private ScrollBars scrollBars = ScrollBars.Vertical;
    private bool wordWrap = true;

    public ScrollBars ScrollBars
    {
      get { return scrollBars; }
      set
      {
        scrollBars = value;
        OnPropertiesChanged();
      }
    }

    public bool WordWrap
    {
      get { return wordWrap; }
      set
      {
        wordWrap = value;
        OnPropertiesChanged();
      }
    }

    public bool AcceptsTab { get; set; }

    public bool AcceptsReturn { get; set; } = true;

    public int LinesCount { get; set; }

    public override BaseEdit CreateEditor()
    {
      return new MemoEdit();
    }

    public override DevExpress.XtraEditors.Drawing.BaseEditPainter CreatePainter()
    {
      return new DevExpress.XtraEditors.Drawing.MemoEditPainter();
    }

    public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
    {
      return new DevExpress.XtraEditors.ViewInfo.MemoEditViewInfo(this);
    }
  }

  /// <summary>The settings that check editors share: the caption beside the box and whether the editor's width follows it.</summary>
  public class BaseRepositoryItemCheckEdit : RepositoryItem
  {
    private string caption = string.Empty;

    public string Caption
    {
      get { return caption; }
      set
      {
        caption = value ?? string.Empty;
        OnPropertiesChanged();
      }
    }

    public bool AutoWidth { get; set; }
  }

  public class RepositoryItemCheckEdit : BaseRepositoryItemCheckEdit
  {
    private CheckStyles checkStyle;
    private int radioGroupIndex = -1;

    public event EventHandler CheckedChanged;

    public CheckStyles CheckStyle
    {
      get { return checkStyle; }
      set
      {
        checkStyle = value;
        OnPropertiesChanged();
      }
    }

    public int RadioGroupIndex
    {
      get { return radioGroupIndex; }
      set
      {
        radioGroupIndex = value;
        OnPropertiesChanged();
      }
    }

    public bool AllowGrayed { get; set; }

    public HorzAlignment GlyphAlignment { get; set; }

    public object ValueChecked { get; set; } = true;

    public object ValueUnchecked { get; set; } = false;

    /// <summary>The check state of a value: ValueChecked is Checked, ValueUnchecked Unchecked, any other Indeterminate when grayed is allowed.</summary>
    protected virtual CheckState GetStateByValue(object val, bool allowGrayed)
    {
      if (Equals(val, ValueChecked))
        return CheckState.Checked;
      if (Equals(val, ValueUnchecked) || !allowGrayed)
        return CheckState.Unchecked;
      return CheckState.Indeterminate;
    }

    protected internal virtual void RaiseCheckedChanged(object sender, EventArgs e)
    {
      if (CheckedChanged != null)
        CheckedChanged(sender, e);
    }

    public override BaseEdit CreateEditor()
    {
      return new CheckEdit();
    }
  }

  public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
  {
    /// <summary>The mask of the value (Mask.EditMask).</summary>
    public string EditMask
    {
      get { return Mask.EditMask; }
      set { Mask.EditMask = value; }
    }

    public event DevExpress.XtraEditors.Controls.SpinEventHandler Spin;

    /// <summary>Tells the Spin handlers of a spin of an editor; true when one of them stopped it.</summary>
    internal bool RaiseSpin(object editor, bool isSpinUp)
    {
      if (Spin == null)
        return false;
      DevExpress.XtraEditors.Controls.SpinEventArgs e = new DevExpress.XtraEditors.Controls.SpinEventArgs(isSpinUp);
      Spin(editor, e);
      return e.Handled;
    }

    private decimal minValue;
    private decimal maxValue = 100;
    private bool isFloatValue = true;
    private decimal increment = 1;

    public decimal MinValue
    {
      get { return minValue; }
      set
      {
        minValue = value;
        OnPropertiesChanged();
      }
    }

    public decimal MaxValue
    {
      get { return maxValue; }
      set
      {
        maxValue = value;
        OnPropertiesChanged();
      }
    }

    public bool IsFloatValue
    {
      get { return isFloatValue; }
      set
      {
        isFloatValue = value;
        OnPropertiesChanged();
      }
    }

    public decimal Increment
    {
      get { return increment; }
      set
      {
        increment = value;
        OnPropertiesChanged();
      }
    }

    public override void Assign(RepositoryItem item)
    {
      RepositoryItemSpinEdit source = item as RepositoryItemSpinEdit;
      if (source != null)
      {
        minValue = source.minValue;
        maxValue = source.maxValue;
        isFloatValue = source.isFloatValue;
        increment = source.increment;
        Spin = source.Spin;
      }
      base.Assign(item);
    }

    public override BaseEdit CreateEditor()
    {
      return new SpinEdit();
    }
  }

  public class RepositoryItemColorEdit : RepositoryItemPopupBase
  {
    public bool StoreColorAsInteger { get; set; }

    public bool ShowSystemColors { get; set; } = true;

    public bool ShowWebColors { get; set; } = true;

    /// <summary>The colour an edit value stands for: a Color, an ARGB integer, or Empty for anything else.</summary>
    public static System.Drawing.Color ToColor(object editValue)
    {
      if (editValue is System.Drawing.Color)
        return (System.Drawing.Color)editValue;
      if (editValue is int)
        return System.Drawing.Color.FromArgb((int)editValue);
      return System.Drawing.Color.Empty;
    }

    /// <summary>A known colour by its name, another by its ARGB parts; the NullText for Empty.</summary>
    public override string GetDisplayText(object editValue)
    {
      System.Drawing.Color color = ToColor(editValue);
      if (color.IsEmpty)
        return NullText ?? string.Empty;
      if (color.IsNamedColor)
        return color.Name;
      return color.A == 255
        ? string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, {1}, {2}", color.R, color.G, color.B)
        : string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0}, {1}, {2}, {3}", color.A, color.R, color.G, color.B);
    }

    public override BaseEdit CreateEditor()
    {
      return new ColorEdit();
    }
  }

  public class RepositoryItemProgressBar : RepositoryItem
  {
    private int minimum;
    private int maximum = 100;

    public int Minimum
    {
      get { return minimum; }
      set
      {
        minimum = value;
        OnPropertiesChanged();
      }
    }

    public int Maximum
    {
      get { return maximum; }
      set
      {
        maximum = value;
        OnPropertiesChanged();
      }
    }

    public int Step { get; set; } = 10;

    /// <summary>The position a value stands for: its number, kept between Minimum and Maximum (0 where it is none).</summary>
    protected int ConvertValue(object value)
    {
      int position;
      try
      {
        position = value == null || value is DBNull ? 0 : System.Convert.ToInt32(value);
      }
      catch (FormatException)
      {
        position = 0;
      }
      return Math.Max(Minimum, Math.Min(Maximum, position));
    }

    public bool ShowTitle { get; set; }

    public bool PercentView { get; set; } = true;

    public bool FlowAnimationEnabled { get; set; }

    public bool AllowAnimationOnValueChanged { get; set; }

    public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel(null);

    public Color StartColor { get; set; }

    public Color EndColor { get; set; }

    public ProgressViewStyle ProgressViewStyle { get; set; }

    public FormatInfo DisplayFormat { get; } = new FormatInfo();

    public FormatInfo EditFormat { get; } = new FormatInfo();

    public override BaseEdit CreateEditor()
    {
      return new ProgressBarControl();
    }
  }

  /// <summary>Settings of a picture editor: how a cell or editor fits its image. A picture has no text.</summary>
  public class RepositoryItemPictureEdit : RepositoryItem
  {
    private PictureSizeMode sizeMode;

    /// <summary>Where a picture that does not fill the editor is placed.</summary>
    public System.Drawing.ContentAlignment PictureAlignment { get; set; } = System.Drawing.ContentAlignment.MiddleCenter;
    private int customHeight;

    public PictureSizeMode SizeMode
    {
      get { return sizeMode; }
      set
      {
        sizeMode = value;
        OnPropertiesChanged();
      }
    }

    /// <summary>The row height the picture asks for; 0 keeps the row's own.</summary>
    public int CustomHeight
    {
      get { return customHeight; }
      set
      {
        customHeight = value;
        OnPropertiesChanged();
      }
    }

    public override string GetDisplayText(object editValue)
    {
      return editValue is System.Drawing.Image ? string.Empty : base.GetDisplayText(editValue);
    }

    public override BaseEdit CreateEditor()
    {
      return new PictureEdit();
    }

    public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
    {
      return new DevExpress.XtraEditors.ViewInfo.PictureEditViewInfo(this);
    }
  }
}

namespace DevExpress.XtraEditors
{
  public enum HighlightStyle
  {
    Default,
    Standard,
    Skinned
  }
}
