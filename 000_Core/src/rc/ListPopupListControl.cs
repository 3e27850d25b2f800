using System;
using System.Windows.Forms;
using Devart.Shell;
using DevExpress.XtraBars;

namespace rc
{
  /// <summary>
  /// The list shown by a list popup bar: a list box filled with the list command's items; a
  /// click on an item runs the command with that item.
  /// </summary>
  internal sealed class ListPopupListControl : CommandBarControl
  {
    private readonly IPopupListCommand listCommand;
    private ListBox listBox;

    public ListPopupListControl(nH parent, CommandBarControlType type, IPopupListCommand listCommand)
      : base(parent, type, listCommand, 0)
    {
      this.listCommand = listCommand;
    }

    /// <summary>
    /// The list box, created with the items on first access.
    /// </summary>
    public Control Lq5()
    {
      if (this.listBox == null)
      {
        this.listBox = new ListBox();
        this.listBox.Dock = DockStyle.Fill;
        this.listBox.IntegralHeight = false;
        this.listBox.MouseClick += this.OnListMouseClick;
        this.listBox.KeyDown += this.OnListKeyDown;
        this.IqC();
      }
      return this.listBox;
    }

    /// <summary>
    /// Refills the list from the command's items and selects the command's selected item.
    /// </summary>
    public void IqC()
    {
      if (this.listBox == null)
      {
        return;
      }
      this.listBox.BeginUpdate();
      try
      {
        this.listBox.Items.Clear();
        if (this.listCommand != null && this.listCommand.Items != null)
        {
          foreach (object item in this.listCommand.Items)
          {
            this.listBox.Items.Add(item);
          }
          this.listBox.SelectedItem = this.listCommand.SelectedItem;
        }
      }
      finally
      {
        this.listBox.EndUpdate();
      }
    }

    protected override void CreateItem()
    {
      BarStaticItem item = new BarStaticItem();
      item.Tag = this;
      this.SetItem(item);
    }

    public override string Caption
    {
      get { return string.Empty; }
      set { }
    }

    public override string ToolTip
    {
      get { return string.Empty; }
      set { }
    }

    public override bool Enabled
    {
      get { return this.listBox == null || this.listBox.Enabled; }
      set
      {
        if (this.listBox != null)
        {
          this.listBox.Enabled = value;
        }
      }
    }

    private void OnListMouseClick(object sender, MouseEventArgs e)
    {
      int index = this.listBox.IndexFromPoint(e.Location);
      if (index != ListBox.NoMatches)
      {
        this.Choose(this.listBox.Items[index]);
      }
    }

    private void OnListKeyDown(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Enter && this.listBox.SelectedItem != null)
      {
        e.Handled = true;
        this.Choose(this.listBox.SelectedItem);
      }
    }

    private void Choose(object item)
    {
      this.GetParent().InvokeCommand(this, item);
    }
  }
}
