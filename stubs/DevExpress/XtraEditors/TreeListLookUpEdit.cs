// Stand-in for the DevExpress.XtraEditors TreeListLookUpEdit, its settings (RepositoryItemTreeListLookUpEdit), its popup
// form and view info: a lookup editor whose drop-down is a TreeList of the settings' rows. Its value is the ValueMember
// of the chosen row and its text the DisplayMember; typed text is kept as the auto search text, and text that matches
// no row is offered to ProcessNewValue.
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Popup;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraEditors.Repository
{
  public class RepositoryItemTreeListLookUpEdit : RepositoryItemPopupBase
  {
    /// <summary>Drops the texts shown for values, so the editors show them anew from the tree.</summary>
    public void ClearTextCache()
    {
      OnPropertiesChanged();
    }

    private TreeList treeList;
    private object dataSource;

    /// <summary>The tree the drop-down shows, made on first use.</summary>
    public TreeList TreeList
    {
      get { return treeList ?? (treeList = new TreeList()); }
    }

    public object DataSource
    {
      get { return dataSource; }
      set
      {
        dataSource = value;
        TreeList.DataSource = value;
        OnPropertiesChanged();
      }
    }

    public string DisplayMember { get; set; }

    public string ValueMember { get; set; }

    public bool AutoComplete { get; set; }

    public DevExpress.Utils.DefaultBoolean AllowNullInput { get; set; }

    public bool AutoExpandAllNodes { get; set; }

    /// <summary>Typed text that matches no row: ProcessNewValue may take it.</summary>
    public event ProcessNewValueEventHandler ProcessNewValue;

    /// <summary>Offers typed text to ProcessNewValue; true, with the value to take, when a handler took it.</summary>
    protected virtual bool OnProcessInputNewValue(string text, out object keyValue)
    {
      ProcessNewValueEventArgs e = new ProcessNewValueEventArgs(text);
      if (ProcessNewValue != null)
        ProcessNewValue(OwnerEdit ?? (object)this, e);
      keyValue = e.Handled ? e.DisplayValue : null;
      return e.Handled;
    }

    /// <summary>The row of the data source whose ValueMember is the value, or null.</summary>
    public object GetRowByKeyValue(object keyValue)
    {
      IEnumerable rows = dataSource as IEnumerable;
      if (rows == null || keyValue == null || string.IsNullOrEmpty(ValueMember))
        return null;
      foreach (object row in rows)
        if (Equals(GetMemberValue(row, ValueMember), keyValue))
          return row;
      return null;
    }

    /// <summary>The DisplayMember of the row whose value it is; a value of no row shows as itself.</summary>
    public override string GetDisplayText(object editValue)
    {
      object row = GetRowByKeyValue(editValue);
      if (row != null && !string.IsNullOrEmpty(DisplayMember))
        return Convert.ToString(GetMemberValue(row, DisplayMember));
      return base.GetDisplayText(editValue);
    }

    internal static object GetMemberValue(object row, string member)
    {
      PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(member, true);
      return property == null ? null : property.GetValue(row);
    }

    public override BaseEdit CreateEditor()
    {
      return new TreeListLookUpEdit();
    }
  }
}

namespace DevExpress.XtraEditors
{
  public class TreeListLookUpEdit : PopupBaseEdit
  {
    private bool popupOpen;
    private string autoSearchText = string.Empty;

    public TreeListLookUpEdit()
    {
      ButtonClick += delegate
      {
        if (popupOpen)
          ClosePopup(PopupCloseMode.ButtonClick);
        else
          ShowPopup();
      };
    }

    public new RepositoryItemTreeListLookUpEdit Properties
    {
      get { return (RepositoryItemTreeListLookUpEdit)base.Properties; }
    }

    protected override RepositoryItem CreateRepositoryItem()
    {
      return new RepositoryItemTreeListLookUpEdit();
    }

    protected override PopupBaseForm CreatePopupForm()
    {
      return new TreeListLookUpEditPopupForm(this);
    }

    public event ProcessNewValueEventHandler ProcessNewValue
    {
      add { Properties.ProcessNewValue += value; }
      remove { Properties.ProcessNewValue -= value; }
    }

    public event CancelEventHandler QueryCloseUp
    {
      add { Properties.QueryCloseUp += value; }
      remove { Properties.QueryCloseUp -= value; }
    }

    /// <summary>The text typed since the editor took its value.</summary>
    public string AutoSearchText
    {
      get { return autoSearchText; }
    }

    public override bool IsPopupOpen
    {
      get { return popupOpen; }
    }

    public override void ShowPopup()
    {
      if (popupOpen)
        return;
      CancelEventArgs query = new CancelEventArgs();
      Properties.RaiseQueryPopUp(this, query);
      if (query.Cancel)
        return;
      popupOpen = true;
      if (Properties.AutoExpandAllNodes)
        Properties.TreeList.ExpandAll();
      ((TreeListLookUpEditPopupForm)PopupForm).ShowPopupForm();
      Properties.RaisePopup(this, EventArgs.Empty);
    }

    public override void ClosePopup()
    {
      ClosePopup(PopupCloseMode.Normal);
    }

    public override void CancelPopup()
    {
      ClosePopup(PopupCloseMode.Cancel);
    }

    /// <summary>Closes the drop-down for the reason given, unless the editor refuses that reason or QueryCloseUp cancels.</summary>
    public void ClosePopup(PopupCloseMode closeMode)
    {
      if (!popupOpen || !IsAcceptCloseMode(closeMode))
        return;
      CancelEventArgs query = new CancelEventArgs();
      Properties.RaiseQueryCloseUp(this, query);
      if (query.Cancel)
        return;
      TreeListLookUpEditPopupForm form = (TreeListLookUpEditPopupForm)PopupForm;
      bool accept = closeMode != PopupCloseMode.Cancel;
      object value = accept ? form.ResultValue : EditValue;
      popupOpen = false;
      form.HidePopupForm();
      CloseUpEventArgs args = new CloseUpEventArgs(value, accept);
      Properties.RaiseCloseUp(this, args);
      if (args.AcceptValue)
      {
        EditValue = args.Value;
        autoSearchText = string.Empty;
      }
    }

    /// <summary>Focuses the row at the index in the drop-down (the first row the search text matches).</summary>
    protected virtual void FindUpdatePopupSelectedItem(int itemIndex)
    {
      TreeListNode node = Properties.TreeList.GetNodeByVisibleIndex(itemIndex);
      if (node != null)
        Properties.TreeList.SetFocusedNode(node);
    }

    /// <summary>Adds the typed character to the search text (Backspace takes the last one off) and finds the first row it starts.</summary>
    protected virtual void ProcessAutoSearchChar(KeyPressEventArgs e)
    {
      if (e.KeyChar == '\b')
        autoSearchText = autoSearchText.Length > 0 ? autoSearchText.Substring(0, autoSearchText.Length - 1) : string.Empty;
      else if (!char.IsControl(e.KeyChar))
        autoSearchText += e.KeyChar;
      else
        return;
      IEnumerable rows = Properties.DataSource as IEnumerable;
      if (rows == null || string.IsNullOrEmpty(Properties.DisplayMember))
        return;
      int index = 0;
      foreach (object row in rows)
      {
        string display = Convert.ToString(RepositoryItemTreeListLookUpEdit.GetMemberValue(row, Properties.DisplayMember));
        if (autoSearchText.Length > 0 && display.StartsWith(autoSearchText, StringComparison.CurrentCultureIgnoreCase))
        {
          FindUpdatePopupSelectedItem(index);
          return;
        }
        index++;
      }
    }

    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      base.OnKeyPress(e);
      if (!e.Handled && !Properties.ReadOnly)
        ProcessAutoSearchChar(e);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
      if (popupOpen)
      {
        ((TreeListLookUpEditPopupForm)PopupForm).ProcessKeyDown(e);
        if (e.Handled)
          return;
      }
      else if (e.KeyCode == Keys.Down && e.Alt)
      {
        ShowPopup();
        e.Handled = true;
        return;
      }
      base.OnKeyDown(e);
    }
  }
}

namespace DevExpress.XtraEditors.Popup
{
  /// <summary>The drop-down of a TreeListLookUpEdit: the settings' TreeList, shown in a ToolStripDropDown under the editor.</summary>
  public class TreeListLookUpEditPopupForm : PopupBaseForm
  {
    private ToolStripDropDown dropDown;

    public TreeListLookUpEditPopupForm(TreeListLookUpEdit ownerEdit) : base(ownerEdit)
    {
    }

    public new TreeListLookUpEdit OwnerEdit
    {
      get { return (TreeListLookUpEdit)base.OwnerEdit; }
    }

    public RepositoryItemTreeListLookUpEdit Properties
    {
      get { return OwnerEdit.Properties; }
    }

    /// <summary>The value the editor takes on closing (QueryResultValue).</summary>
    public object ResultValue
    {
      get { return QueryResultValue(); }
    }

    /// <summary>The ValueMember of the focused row, or null where no row is focused.</summary>
    protected virtual object QueryResultValue()
    {
      TreeListNode node = Properties.TreeList.FocusedNode;
      if (node == null)
        return null;
      object row = Properties.TreeList.GetDataRecordByNode(node);
      if (row != null && !string.IsNullOrEmpty(Properties.ValueMember))
        return RepositoryItemTreeListLookUpEdit.GetMemberValue(row, Properties.ValueMember);
      return string.IsNullOrEmpty(Properties.ValueMember) ? null : node.GetValue(Properties.ValueMember);
    }

    /// <summary>A key pressed while the drop-down is open: Enter takes the focused row, Escape closes, Up and Down move.</summary>
    public virtual void ProcessKeyDown(KeyEventArgs e)
    {
      TreeList tree = Properties.TreeList;
      switch (e.KeyCode)
      {
        case Keys.Enter:
          OwnerEdit.ClosePopup(PopupCloseMode.Normal);
          break;
        case Keys.Escape:
          OwnerEdit.ClosePopup(PopupCloseMode.Cancel);
          break;
        case Keys.Up:
        case Keys.Down:
          TreeListNode focused = tree.FocusedNode;
          int index = focused == null ? -1 : tree.GetVisibleIndexByNode(focused);
          TreeListNode next = tree.GetNodeByVisibleIndex(e.KeyCode == Keys.Up ? Math.Max(0, index - 1) : index + 1);
          if (next != null)
            tree.SetFocusedNode(next);
          break;
        default:
          return;
      }
      e.Handled = true;
    }

    public virtual void ShowPopupForm()
    {
      TreeList tree = Properties.TreeList;
      if (tree.Parent != this)
      {
        tree.Dock = DockStyle.Fill;
        Controls.Add(tree);
      }
      Size = new System.Drawing.Size(Math.Max(OwnerEdit.Width, Properties.PopupFormMinSize.Width), Math.Max(200, Properties.PopupFormMinSize.Height));
      Visible = true;
      if (dropDown == null)
      {
        ToolStripControlHost host = new ToolStripControlHost(this);
        host.Margin = Padding.Empty;
        host.Padding = Padding.Empty;
        host.AutoSize = false;
        dropDown = new ToolStripDropDown();
        dropDown.Padding = Padding.Empty;
        dropDown.AutoClose = true;
        dropDown.Items.Add(host);
        dropDown.Closed += delegate { if (OwnerEdit.IsPopupOpen) OwnerEdit.ClosePopup(PopupCloseMode.Cancel); };
        tree.MouseDoubleClick += delegate { OwnerEdit.ClosePopup(PopupCloseMode.Normal); };
      }
      ((ToolStripControlHost)dropDown.Items[0]).Size = Size;
      dropDown.Show(OwnerEdit, new System.Drawing.Point(0, OwnerEdit.Height));
    }

    public virtual void HidePopupForm()
    {
      if (dropDown != null && dropDown.Visible)
        dropDown.Close();
    }
  }
}

namespace DevExpress.XtraEditors.ViewInfo
{
  /// <summary>The view info a TreeListLookUpEdit kind registers: that of a button editor.</summary>
  public class TreeListLookUpEditBaseViewInfo : ButtonEditViewInfo
  {
    public TreeListLookUpEditBaseViewInfo(RepositoryItem item) : base(item)
    {
    }
  }
}
