using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  /// <summary>
  /// Asks whether to save the listed items before they close: Yes saves the checked items, No
  /// saves none, Cancel (when shown) stops the closing. Items are listed in the order added; an
  /// indented item stands under the last item that is not indented (a project and its documents);
  /// a string is a heading of its own. Without AllowSelectItems the checks cannot be changed.
  /// </summary>
  internal sealed class SavePromptForm : SizeableDialog
  {
    private readonly List<SaveItem> items = new List<SaveItem>();
    private Label lbPrompt;
    private ListView lvItems;
    private TableLayoutPanel tlpLayout;
    private FlowLayoutPanel pnButtons;
    private SimpleButton btYes;
    private SimpleButton btNo;
    private SimpleButton btCancel;
    private bool allowSelectItems = true;
    private bool filling;

    public SavePromptForm()
    {
      InitializeComponent();
    }

    public SavePromptForm(IEnumerable<SaveItem> saveItems)
      : this()
    {
      if (saveItems == null)
        return;
      foreach (SaveItem item in saveItems)
        AddItem(item, false, true);
    }

    /// <summary>Whether the user may check and uncheck the listed items.</summary>
    public bool AllowSelectItems
    {
      get { return allowSelectItems; }
      set { allowSelectItems = value; }
    }

    public bool ShowCancelButton
    {
      get { return btCancel.Visible; }
      set
      {
        btCancel.Visible = value;
        CancelButton = value ? btCancel : btNo;
        ControlBox = value;
      }
    }

    /// <summary>
    /// Lists an item: a SaveItem as it is, any other object (a save record, a heading text)
    /// wrapped in a SaveItem; the row shows the object's text.
    /// </summary>
    public void AddItem(object item, bool indented, bool isChecked)
    {
      SaveItem saveItem = item as SaveItem ?? new SaveItem(item, SaveOptions.None, null);
      saveItem.IsSelected = isChecked;
      items.Add(saveItem);
      string text = saveItem.Item is string ? (string)saveItem.Item : Convert.ToString(saveItem.Item);
      ListViewItem row = new ListViewItem(text) { Tag = saveItem, Checked = isChecked, IndentCount = indented ? 1 : 0 };
      filling = true;
      try
      {
        lvItems.Items.Add(row);
      }
      finally
      {
        filling = false;
      }
    }

    /// <summary>The checked items, headings left out, in the order they were added.</summary>
    public SaveItem[] GetSelectedItems()
    {
      List<SaveItem> result = new List<SaveItem>();
      foreach (SaveItem item in items)
      {
        if (item.IsSelected && !(item.Item is string))
          result.Add(item);
      }
      return result.ToArray();
    }

    private void OnItemCheck(object sender, ItemCheckEventArgs e)
    {
      if (!filling && !allowSelectItems)
        e.NewValue = e.CurrentValue;
    }

    private void OnItemChecked(object sender, ItemCheckedEventArgs e)
    {
      SaveItem item = (SaveItem)e.Item.Tag;
      if (item != null)
        item.IsSelected = e.Item.Checked;
    }

    private void InitializeComponent()
    {
      this.tlpLayout = new TableLayoutPanel();
      this.lbPrompt = new Label();
      this.lvItems = new ListView();
      this.pnButtons = new FlowLayoutPanel();
      this.btYes = new SimpleButton();
      this.btNo = new SimpleButton();
      this.btCancel = new SimpleButton();
      this.tlpLayout.SuspendLayout();
      this.pnButtons.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbPrompt
      // 
      this.lbPrompt.AutoSize = true;
      this.lbPrompt.Margin = new Padding(0, 0, 0, 6);
      this.lbPrompt.Name = "lbPrompt";
      this.lbPrompt.Text = "Save changes to the following items?";
      // 
      // lvItems
      // 
      this.lvItems.Dock = DockStyle.Fill;
      this.lvItems.CheckBoxes = true;
      this.lvItems.FullRowSelect = true;
      this.lvItems.HeaderStyle = ColumnHeaderStyle.None;
      this.lvItems.HideSelection = false;
      this.lvItems.MultiSelect = false;
      this.lvItems.Name = "lvItems";
      this.lvItems.View = View.Details;
      this.lvItems.Columns.Add(string.Empty, 340);
      this.lvItems.ItemCheck += new ItemCheckEventHandler(this.OnItemCheck);
      this.lvItems.ItemChecked += new ItemCheckedEventHandler(this.OnItemChecked);
      this.lvItems.Resize += (s, e) => this.lvItems.Columns[0].Width = Math.Max(100, this.lvItems.ClientSize.Width - 4);
      // 
      // btYes
      // 
      this.btYes.DialogResult = DialogResult.Yes;
      this.btYes.Name = "btYes";
      this.btYes.Size = new Size(75, 25);
      this.btYes.Text = "&Yes";
      // 
      // btNo
      // 
      this.btNo.DialogResult = DialogResult.No;
      this.btNo.Name = "btNo";
      this.btNo.Size = new Size(75, 25);
      this.btNo.Text = "&No";
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new Size(75, 25);
      this.btCancel.Text = "Cancel";
      // 
      // pnButtons
      // 
      this.pnButtons.AutoSize = true;
      this.pnButtons.Anchor = AnchorStyles.Right;
      this.pnButtons.FlowDirection = FlowDirection.LeftToRight;
      this.pnButtons.Margin = new Padding(0, 8, 0, 0);
      this.pnButtons.Controls.Add(this.btYes);
      this.pnButtons.Controls.Add(this.btNo);
      this.pnButtons.Controls.Add(this.btCancel);
      // 
      // tlpLayout
      // 
      this.tlpLayout.Dock = DockStyle.Fill;
      this.tlpLayout.ColumnCount = 1;
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tlpLayout.RowCount = 3;
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.Controls.Add(this.lbPrompt, 0, 0);
      this.tlpLayout.Controls.Add(this.lvItems, 0, 1);
      this.tlpLayout.Controls.Add(this.pnButtons, 0, 2);
      // 
      // SavePromptForm
      // 
      this.AcceptButton = this.btYes;
      this.CancelButton = this.btCancel;
      this.ClientSize = new Size(380, 300);
      this.Controls.Add(this.tlpLayout);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new Size(300, 220);
      this.Name = "SavePromptForm";
      this.Padding = new Padding(8);
      this.ShowInTaskbar = false;
      this.StartPosition = FormStartPosition.CenterParent;
      this.Text = Application.ProductName;
      this.pnButtons.ResumeLayout(false);
      this.pnButtons.PerformLayout();
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
