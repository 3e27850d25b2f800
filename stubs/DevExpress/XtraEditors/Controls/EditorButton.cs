// Stand-in for the DevExpress.XtraEditors.Controls EditorButton and its collection: the buttons at the right of a button editor.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors.Controls
{
  public class EditorButton
  {
    private bool visible = true;
    private bool enabled = true;

    internal event EventHandler Changed;

    /// <summary>Raised when the button of the editor is clicked (after the editor's ButtonClick).</summary>
    public event EventHandler Click;

    internal void RaiseClick()
    {
      if (Click != null)
        Click(this, EventArgs.Empty);
    }

    public EditorButton() : this(ButtonPredefines.Ellipsis)
    {
    }

    public EditorButton(ButtonPredefines kind)
    {
      Kind = kind;
    }

    public EditorButton(ButtonPredefines kind, string caption) : this(kind)
    {
      Caption = caption;
    }

    public ButtonPredefines Kind { get; set; }

    public string Caption { get; set; }

    public string ToolTip { get; set; }

    public Image Image { get; set; }

    public object Tag { get; set; }

    /// <summary>The button's colours and font.</summary>
    public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();

    public int Width { get; set; } = -1;

    public bool IsLeft { get; set; }

    public DevExpress.Utils.KeyShortcut Shortcut { get; set; } = DevExpress.Utils.KeyShortcut.Empty;

    public bool IsDefaultButton { get; set; }

    public int Index { get; internal set; }

    public bool Visible
    {
      get { return visible; }
      set
      {
        visible = value;
        OnChanged();
      }
    }

    /// <summary>Where the button's image stands in the button.</summary>
    public DevExpress.Utils.HorzAlignment ImageAlignment { get; set; }

    public bool Enabled
    {
      get { return enabled; }
      set
      {
        enabled = value;
        OnChanged();
      }
    }

    /// <summary>The text a button of this kind shows when it has no caption or image.</summary>
    internal string DisplayText
    {
      get
      {
        if (!string.IsNullOrEmpty(Caption))
          return Caption;
        switch (Kind)
        {
          case ButtonPredefines.Ellipsis:
            return "...";
          case ButtonPredefines.Close:
          case ButtonPredefines.Delete:
          case ButtonPredefines.Clear:
            return "x";
          case ButtonPredefines.Plus:
            return "+";
          case ButtonPredefines.Minus:
            return "-";
          case ButtonPredefines.OK:
            return "OK";
          case ButtonPredefines.Left:
          case ButtonPredefines.SpinLeft:
            return "<";
          case ButtonPredefines.Right:
          case ButtonPredefines.SpinRight:
            return ">";
          case ButtonPredefines.Up:
          case ButtonPredefines.SpinUp:
            return "\u25B2";
          case ButtonPredefines.Glyph:
            return string.Empty;
          default:
            return "\u25BC";
        }
      }
    }

    private void OnChanged()
    {
      if (Changed != null)
        Changed(this, EventArgs.Empty);
    }
  }

  public class EditorButtonCollection : Collection<EditorButton>
  {
    public event EventHandler CollectionChanged;

    public void AddRange(EditorButton[] buttons)
    {
      foreach (EditorButton button in buttons)
        Add(button);
    }

    public int VisibleCount
    {
      get
      {
        int count = 0;
        foreach (EditorButton button in this)
          if (button.Visible)
            count++;
        return count;
      }
    }

    /// <summary>The button a new item has: the first button added takes its place, as designer code adds the item's whole set.</summary>
    internal EditorButton DefaultButton { get; set; }

    protected override void InsertItem(int index, EditorButton item)
    {
      if (DefaultButton != null && Count == 1 && this[0] == DefaultButton)
      {
        DefaultButton.Changed -= OnButtonChanged;
        base.RemoveItem(0);
        index = 0;
      }
      if (item != DefaultButton)
        DefaultButton = null;
      base.InsertItem(index, item);
      item.Changed += OnButtonChanged;
      Renumber();
    }

    protected override void RemoveItem(int index)
    {
      this[index].Changed -= OnButtonChanged;
      base.RemoveItem(index);
      Renumber();
    }

    protected override void ClearItems()
    {
      foreach (EditorButton button in this)
        button.Changed -= OnButtonChanged;
      base.ClearItems();
      OnChanged();
    }

    private void Renumber()
    {
      for (int i = 0; i < Count; i++)
        this[i].Index = i;
      OnChanged();
    }

    private void OnButtonChanged(object sender, EventArgs e)
    {
      OnChanged();
    }

    private void OnChanged()
    {
      if (CollectionChanged != null)
        CollectionChanged(this, EventArgs.Empty);
    }
  }

  public class ButtonPressedEventArgs : EventArgs
  {
    public ButtonPressedEventArgs(EditorButton button)
    {
      Button = button;
    }

    public EditorButton Button { get; private set; }
  }

  public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

  public class CloseUpEventArgs : EventArgs
  {
    public CloseUpEventArgs(object value) : this(value, true)
    {
    }

    public CloseUpEventArgs(object value, bool acceptValue)
    {
      Value = value;
      AcceptValue = acceptValue;
    }

    public object Value { get; set; }

    public bool AcceptValue { get; set; }

    public PopupCloseMode CloseMode { get; set; }
  }

  public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

  public class ClosedEventArgs : EventArgs
  {
    public ClosedEventArgs(PopupCloseMode closeMode)
    {
      CloseMode = closeMode;
    }

    public PopupCloseMode CloseMode { get; private set; }
  }

  public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

  public class ChangingEventArgs : System.ComponentModel.CancelEventArgs
  {
    public ChangingEventArgs(object oldValue, object newValue)
    {
      OldValue = oldValue;
      NewValue = newValue;
    }

    public object OldValue { get; private set; }

    public object NewValue { get; set; }
  }

  public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

  public class BaseContainerValidateEditorEventArgs : EventArgs
  {
    public BaseContainerValidateEditorEventArgs(object value)
    {
      Value = value;
      Valid = true;
    }

    public object Value { get; set; }

    public bool Valid { get; set; }

    public string ErrorText { get; set; }
  }

  public delegate void BaseContainerValidateEditorEventHandler(object sender, BaseContainerValidateEditorEventArgs e);
}
