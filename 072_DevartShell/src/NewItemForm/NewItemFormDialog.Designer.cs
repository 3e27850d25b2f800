using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Shell.Controls;

namespace Devart.Shell.NewItemForm
{
  partial class NewItemFormDialog
  {
    private LabelControl lbName;
    private TextEdit edName;
    private SimpleButton btAdd;
    private SimpleButton btCancel;
    private CategoryListView lvNewItems;
    private TableLayoutPanel tlpLayout;

    private void InitializeComponent()
    {
      this.btAdd = new SimpleButton();
      this.btCancel = new SimpleButton();
      this.lbName = new LabelControl();
      this.edName = new TextEdit();
      this.lvNewItems = new CategoryListView();
      this.tlpLayout = new TableLayoutPanel();

      ((System.ComponentModel.ISupportInitialize)(this.edName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).BeginInit();
      this.tlpLayout.SuspendLayout();
      this.SuspendLayout();

      // btAdd
      this.btAdd.Anchor = AnchorStyles.Top | AnchorStyles.Right;
      this.btAdd.Location = new System.Drawing.Point(410, 390);
      this.btAdd.Margin = new Padding(0, 8, 8, 0);
      this.btAdd.Name = "btAdd";
      this.btAdd.Size = new System.Drawing.Size(75, 25);
      this.btAdd.TabIndex = 6;
      this.btAdd.Click += new System.EventHandler(this.OnBtAddClick);

      // btCancel
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(493, 390);
      this.btCancel.Margin = new Padding(0, 8, 0, 0);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 25);
      this.btCancel.TabIndex = 7;
      this.btCancel.Text = "Cancel";
      this.btCancel.Click += new System.EventHandler(this.OnBtCancelClick);

      // lbName
      this.lbName.Anchor = AnchorStyles.Left;
      this.lbName.Location = new System.Drawing.Point(3, 365);
      this.lbName.Margin = new Padding(3, 0, 4, 0);
      this.lbName.Name = "lbName";
      this.lbName.Size = new System.Drawing.Size(31, 13);
      this.lbName.TabIndex = 4;
      this.lbName.Text = "&Name:";

      // edName
      this.edName.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
      this.tlpLayout.SetColumnSpan(this.edName, 2);
      this.edName.EditValue = "";
      this.edName.Location = new System.Drawing.Point(38, 362);
      this.edName.Margin = new Padding(0);
      this.edName.Name = "edName";
      this.edName.Size = new System.Drawing.Size(530, 20);
      this.edName.TabIndex = 5;
      this.edName.TextChanged += new System.EventHandler(this.OnEdNameTextChanged);

      // lvNewItems
      this.lvNewItems.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
      this.lvNewItems.CategoryHeader = "&Categories:";
      this.tlpLayout.SetColumnSpan(this.lvNewItems, 3);
      this.lvNewItems.LargeImageSize = new System.Drawing.Size(32, 32);
      this.lvNewItems.Location = new System.Drawing.Point(0, 0);
      this.lvNewItems.Margin = new Padding(0, 0, 0, 8);
      this.lvNewItems.Name = "lvNewItems";
      this.lvNewItems.ShowCategories = false;
      this.lvNewItems.ShowDescription = true;
      this.lvNewItems.Size = new System.Drawing.Size(568, 354);
      this.lvNewItems.SmallImageSize = new System.Drawing.Size(16, 16);
      this.lvNewItems.TabIndex = 1;
      this.lvNewItems.SelectedIndexChanged += new EventHandler<CategoryListEventArgs>(this.OnLvNewItemsSelectedIndexChanged);
      this.lvNewItems.ItemDoubleClick += new EventHandler<CategoryListEventArgs>(this.OnLvNewItemsItemDoubleClick);

      // tlpLayout
      this.tlpLayout.ColumnCount = 3;
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle());
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle());
      this.tlpLayout.Controls.Add(this.edName, 1, 1);
      this.tlpLayout.Controls.Add(this.btCancel, 2, 2);
      this.tlpLayout.Controls.Add(this.lbName, 0, 1);
      this.tlpLayout.Controls.Add(this.btAdd, 1, 2);
      this.tlpLayout.Controls.Add(this.lvNewItems, 0, 0);
      this.tlpLayout.Dock = DockStyle.Fill;
      this.tlpLayout.Location = new System.Drawing.Point(8, 8);
      this.tlpLayout.Name = "tlpLayout";
      this.tlpLayout.RowCount = 3;
      this.tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.Size = new System.Drawing.Size(568, 415);
      this.tlpLayout.TabIndex = 8;

      // NewItemFormDialog
      this.AcceptButton = this.btAdd;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(584, 431);
      this.Controls.Add(this.tlpLayout);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.Name = "NewItemForm";
      this.Padding = new Padding(8);

      ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName)).EndInit();
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
