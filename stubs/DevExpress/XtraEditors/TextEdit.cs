// Stand-in for the DevExpress.XtraEditors TextEdit, ButtonEdit and MemoEdit: editors hosting a TextBox, with optional buttons at the right.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
  public class TextEdit : BaseEdit
  {
    private Control inner;
    private bool updatingInner;
    private readonly List<Button> buttonControls = new List<Button>();

    public TextEdit()
    {
      SetStyle(ControlStyles.Selectable, false);
      inner = CreateInnerControl();
      inner.Dock = DockStyle.Fill;
      inner.TextChanged += delegate { OnInnerTextChanged(); };
      HookInner(inner);
      inner.MouseUp += OnInnerMouseUp;
      if (inner is TextBox)
      {
        inner.KeyDown += delegate(object sender, KeyEventArgs e) { OnEditorKeyDown(e); };
        inner.MouseDown += OnMaskBox_MouseDown;
      }
      Controls.Add(inner);
      BackColor = SystemColors.Window;
      Padding = new Padding(1);
      OnPropertiesChanged();
    }

    protected override Size DefaultSize
    {
      get { return new Size(100, 20); }
    }

    /// <summary>Whether the editor paints through its faster path (the hosted text box always paints itself).</summary>
    public bool UseOptimizedRendering { get; set; }

    /// <summary>A right click opens the edit menu (Cut, Copy, Paste, Select All), which BeforeShowMenu handlers may change.</summary>
    private void OnInnerMouseUp(object sender, MouseEventArgs e)
    {
      TextBox box = inner as TextBox;
      if (e.Button != MouseButtons.Right || box == null)
        return;
      DevExpress.Utils.Menu.DXPopupMenu menu = new DevExpress.Utils.Menu.DXPopupMenu();
      menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Cut", delegate { box.Cut(); }));
      menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Copy", delegate { box.Copy(); }));
      menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Paste", delegate { box.Paste(); }));
      menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Select All", delegate { box.SelectAll(); }));
      Properties.RaiseBeforeShowMenu(this, new BeforeShowMenuEventArgs(menu, e.Location));
      menu.ShowPopup(inner, e.Location);
    }

    public new RepositoryItemTextEdit Properties
    {
      get { return (RepositoryItemTextEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemTextEdit();
    }

    /// <summary>The editor's layout: its text area (MaskBoxRect) is where the hosted control stands.</summary>
    public DevExpress.XtraEditors.ViewInfo.TextEditViewInfo ViewInfo
    {
      get
      {
        DevExpress.XtraEditors.ViewInfo.TextEditViewInfo info = Properties.CreateViewInfo() as DevExpress.XtraEditors.ViewInfo.TextEditViewInfo ?? new DevExpress.XtraEditors.ViewInfo.TextEditViewInfo(Properties);
        info.Bounds = inner.Bounds;
        return info;
      }
    }

    /// <summary>The hosted WinForms control that does the editing.</summary>
    protected Control InnerControl
    {
      get { return inner; }
    }

    protected virtual Control CreateInnerControl()
    {
      TextBox box = new MaskTextBox(this);
      box.BorderStyle = System.Windows.Forms.BorderStyle.None;
      return box;
    }

    /// <summary>A key pressed in the text box, after the editor's KeyDown handlers (the editor's own keys; the base has none).</summary>
    protected virtual void OnEditorKeyDown(KeyEventArgs e)
    {
    }

    /// <summary>A mouse button pressed in the text box.</summary>
    protected virtual void OnMaskBox_MouseDown(object sender, MouseEventArgs e)
    {
    }

    /// <summary>Each message of the editor's own text box; the base lets the text box handle it.</summary>
    protected virtual void OnMaskBoxWndProc(ref Message msg)
    {
      ((MaskTextBox)inner).BaseWndProc(ref msg);
    }

    /// <summary>The text box of a text edit: its messages go through the editor's OnMaskBoxWndProc.</summary>
    private sealed class MaskTextBox : TextBox
    {
      private readonly TextEdit owner;

      public MaskTextBox(TextEdit owner)
      {
        this.owner = owner;
      }

      protected override void WndProc(ref Message m)
      {
        owner.OnMaskBoxWndProc(ref m);
      }

      internal void BaseWndProc(ref Message m)
      {
        base.WndProc(ref m);
      }
    }

    public TextBox MaskBox
    {
      get { return inner as TextBox; }
    }

    /// <summary>Whether the hosted text box stands (not yet disposed).</summary>
    protected bool IsMaskBoxAvailable
    {
      get { return MaskBox != null && !MaskBox.IsDisposed; }
    }

    public new bool Focused
    {
      get { return ContainsFocus; }
    }

    public override string Text
    {
      get { return inner == null ? base.Text : inner.Text; }
      set
      {
        if (inner == null)
          base.Text = value;
        else
          inner.Text = value ?? string.Empty;
      }
    }

    public override object EditValue
    {
      get { return base.EditValue; }
      set
      {
        base.EditValue = value;
        SyncInnerFromValue();
      }
    }

    public int SelectionStart
    {
      get { return MaskBox == null ? 0 : MaskBox.SelectionStart; }
      set
      {
        if (MaskBox != null)
          MaskBox.SelectionStart = value;
      }
    }

    public int SelectionLength
    {
      get { return MaskBox == null ? 0 : MaskBox.SelectionLength; }
      set
      {
        if (MaskBox != null)
          MaskBox.SelectionLength = value;
      }
    }

    public string SelectedText
    {
      get { return MaskBox == null ? string.Empty : MaskBox.SelectedText; }
      set
      {
        if (MaskBox != null)
          MaskBox.SelectedText = value;
      }
    }

    public bool CanUndo
    {
      get { return MaskBox != null && MaskBox.CanUndo; }
    }

    public void Undo()
    {
      if (MaskBox != null)
        MaskBox.Undo();
    }

    public void Cut()
    {
      if (MaskBox != null)
        MaskBox.Cut();
    }

    public void Copy()
    {
      if (MaskBox != null)
        MaskBox.Copy();
    }

    public void Paste()
    {
      if (MaskBox != null)
        MaskBox.Paste();
    }

    public void Select(int start, int length)
    {
      if (MaskBox != null)
        MaskBox.Select(start, length);
    }

    public void DeselectAll()
    {
      if (MaskBox != null)
        MaskBox.SelectionLength = 0;
    }

    public void ScrollToCaret()
    {
      if (MaskBox != null)
        MaskBox.ScrollToCaret();
    }

    public override void SelectAll()
    {
      if (MaskBox != null)
        MaskBox.SelectAll();
    }

    /// <summary>Copies the edit value into the hosted control as text.</summary>
    protected virtual void SyncInnerFromValue()
    {
      if (inner == null)
        return;
      string text = Properties.GetDisplayText(Properties.RaiseFormatEditValue(EditValue));
      if (inner.Text == text)
        return;
      updatingInner = true;
      try
      {
        inner.Text = text;
      }
      finally
      {
        updatingInner = false;
      }
    }

    protected bool UpdatingInner
    {
      get { return updatingInner; }
      set { updatingInner = value; }
    }

    /// <summary>The user's typing becomes the edit value.</summary>
    protected virtual void OnInnerTextChanged()
    {
      if (!updatingInner)
        base.EditValue = Properties.RaiseParseEditValue(inner.Text);
      OnTextChanged(EventArgs.Empty);
    }

    /// <summary>The typed text becomes the edit value through the ParseEditValue handlers and the item's own parsing (which may throw on text it can't read).</summary>
    public virtual void ParseEditorValue()
    {
      if (inner == null)
        return;
      object value = Properties.RaiseParseEditValue(inner.Text);
      bool handled;
      object parsed = Properties.DoParseEditValue(value, out handled);
      EditValue = handled ? parsed : value;
    }

    protected override void OnEditValueRejected()
    {
      SyncInnerFromValue();
    }

    protected override void OnValidating(CancelEventArgs e)
    {
      if (MaskBox != null && !Properties.Mask.IsValid(MaskBox.Text))
        e.Cancel = true;
      base.OnValidating(e);
    }

    protected override void OnGotFocus(EventArgs e)
    {
      base.OnGotFocus(e);
      if (inner != null && inner.CanFocus && !inner.Focused)
        inner.Focus();
    }

    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      if (inner == null)
        return;
      RepositoryItemTextEdit p = Properties;
      TextBox box = MaskBox;
      if (box != null)
      {
        box.ReadOnly = p.ReadOnly || IsTextEditorDisabled;
        box.MaxLength = p.MaxLength > 0 ? p.MaxLength : 32767;
        box.PasswordChar = p.PasswordChar;
        box.UseSystemPasswordChar = p.UseSystemPasswordChar;
        box.CharacterCasing = p.CharacterCasing;
        box.HideSelection = p.HideSelection;
        box.TextAlign = p.TextAlignment == HorzAlignment.Center ? HorizontalAlignment.Center : p.TextAlignment == HorzAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        if (p.Appearance.IsFontSet)
          box.Font = p.Appearance.Font;
        if (!p.Appearance.ForeColor.IsEmpty)
          box.ForeColor = p.Appearance.ForeColor;
        // A text box paints no transparent background: a see-through colour takes the colour behind the editor.
        if (!p.Appearance.BackColor.IsEmpty)
          box.BackColor = p.Appearance.BackColor.A == 255 ? p.Appearance.BackColor : Parent != null ? Parent.BackColor : SystemColors.Window;
      }
      Padding = p.BorderStyle == BorderStyles.NoBorder ? Padding.Empty : new Padding(1);
      UpdateButtons();
    }

    protected virtual bool IsTextEditorDisabled
    {
      get
      {
        RepositoryItemButtonEdit buttons = base.Properties as RepositoryItemButtonEdit;
        return buttons != null && buttons.TextEditStyle != TextEditStyles.Standard;
      }
    }

    /// <summary>Whether a button of the given kind is drawn by the editor; the combo's own arrow is not.</summary>
    protected virtual bool ShowsButton(EditorButton button)
    {
      return button.Visible;
    }

    private bool removingButtons; // a button taken away can move the focus and change the properties again

    private void UpdateButtons()
    {
      if (removingButtons)
        return;
      RepositoryItemButtonEdit p = base.Properties as RepositoryItemButtonEdit;
      removingButtons = true;
      foreach (Button control in buttonControls)
      {
        Controls.Remove(control);
        control.Dispose();
      }
      removingButtons = false;
      buttonControls.Clear();
      if (p == null)
        return;
      foreach (EditorButton button in p.Buttons)
      {
        if (!ShowsButton(button))
          continue;
        EditorButton current = button;
        Button control = new Button();
        control.FlatStyle = FlatStyle.Flat;
        control.FlatAppearance.BorderSize = 0;
        control.TabStop = false;
        control.Text = button.Image == null ? button.DisplayText : string.Empty;
        control.Image = button.Image;
        control.Enabled = button.Enabled;
        control.Width = button.Width > 0 ? button.Width : 18;
        control.Dock = button.IsLeft ? DockStyle.Left : DockStyle.Right;
        control.MouseDown += delegate(object sender, MouseEventArgs e)
        {
          if (e.Button == MouseButtons.Left)
            OnPressButton(new DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs(current));
        };
        control.Click += delegate { OnButtonClick(current); };
        buttonControls.Add(control);
        Controls.Add(control);
        control.BringToFront();
      }
      inner.BringToFront();
    }

    /// <summary>A button is pressed (left mouse down): raises ButtonPressed.</summary>
    protected virtual void OnPressButton(DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs buttonInfo)
    {
      RepositoryItemButtonEdit p = base.Properties as RepositoryItemButtonEdit;
      if (p != null)
        p.RaiseButtonPressed(new ButtonPressedEventArgs(buttonInfo.Button));
    }

    protected virtual void OnButtonClick(EditorButton button)
    {
      RepositoryItemButtonEdit p = base.Properties as RepositoryItemButtonEdit;
      if (p != null)
        p.RaiseButtonClick(new ButtonPressedEventArgs(button));
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);
      if (Padding.Left > 0)
        ControlPaint.DrawBorder(e.Graphics, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
    }
  }

  public class ButtonEdit : TextEdit
  {
    public event ButtonPressedEventHandler ButtonClick
    {
      add { Properties.ButtonClick += value; }
      remove { Properties.ButtonClick -= value; }
    }

    public event ButtonPressedEventHandler ButtonPressed
    {
      add { Properties.ButtonPressed += value; }
      remove { Properties.ButtonPressed -= value; }
    }

    public new RepositoryItemButtonEdit Properties
    {
      get { return (RepositoryItemButtonEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemButtonEdit();
    }

    public void PerformClick(EditorButton button)
    {
      OnButtonClick(button);
    }

    /// <summary>A key that is a button's shortcut clicks that button.</summary>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      foreach (EditorButton button in Properties.Buttons)
      {
        if (button.Visible && button.Enabled && button.Shortcut != null && button.Shortcut.IsExist && button.Shortcut.Key == keyData)
        {
          OnButtonClick(button);
          return true;
        }
      }
      return base.ProcessCmdKey(ref msg, keyData);
    }
  }

  public class MemoEdit : TextEdit
  {
    public new RepositoryItemMemoEdit Properties
    {
      get { return (RepositoryItemMemoEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemMemoEdit();
    }

    protected override Control CreateInnerControl()
    {
      TextBox box = new TextBox();
      box.BorderStyle = System.Windows.Forms.BorderStyle.None;
      box.Multiline = true;
      box.AcceptsReturn = true;
      return box;
    }

    public string[] Lines
    {
      get { return MaskBox.Lines; }
      set { MaskBox.Lines = value; }
    }

    protected override void OnPropertiesChanged()
    {
      base.OnPropertiesChanged();
      if (MaskBox == null)
        return;
      MaskBox.ScrollBars = Properties.ScrollBars;
      MaskBox.WordWrap = Properties.WordWrap;
      MaskBox.AcceptsTab = Properties.AcceptsTab;
      MaskBox.AcceptsReturn = Properties.AcceptsReturn;
    }
  }

  /// <summary>The mask box's own selection call, on the stand-in's plain text box.</summary>
  public static class MaskBoxExtensions
  {
    public static void MaskBoxSelect(this TextBox maskBox, int start, int length)
    {
      maskBox.Select(start, length);
    }
  }
}
