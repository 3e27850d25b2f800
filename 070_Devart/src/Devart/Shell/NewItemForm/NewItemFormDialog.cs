/*
 * Runs the modal dialog that lets the user pick a file template, name the new file and have it
 * created. The constructor fills the list from the collector, either as categories or as a
 * filtered group list. Picking an item stores it as selectedNewItem and proposes the first unused
 * name from its pattern. Add checks the name for invalid characters and for clashes with open
 * documents and project items before closing with OK. Show then turns the name into a moniker with
 * the template's extension, creates the document and its window, and registers it with the project
 * when one is given.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Microsoft.Win32;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using Screen = System.Windows.Forms.Screen;
using Size = System.Drawing.Size;

namespace Devart.Shell.NewItemForm
{
  internal sealed partial class NewItemFormDialog : SizeableDialog
  {
    private DevExpress.XtraEditors.LabelControl lbName;
    private DevExpress.XtraEditors.TextEdit edName;
    private DevExpress.XtraEditors.SimpleButton btAdd;
    private DevExpress.XtraEditors.SimpleButton btCancel;
    private CategoryListView lvNewItems;
    private NewItemFormInitParams initParameters;
    private TableLayoutPanel tlpLayout;

    /// <summary>
    /// Template last picked in the list; Cancel clears it, so Show treats the result as no
    /// selection.
    /// </summary>
    private FileItemInfo selectedNewItem;
    private readonly NewItemInfoCollector collector;

    /// <summary>
    /// Typed name with the template's extension appended unless it already ends with it, compared
    /// case-insensitively: "Report" with ".sql" gives "Report.sql", while "Report.SQL" is kept.
    /// Needs a selected item.
    /// </summary>
    internal string NewItemMoniker
    {
      get
      {
        string name = this.edName.Text;
        string extension = Path.GetExtension(this.selectedNewItem.Pattern);
        if (String.Compare(Path.GetExtension(name), extension, StringComparison.InvariantCultureIgnoreCase) != 0)
          name += extension;

        return name;
      }
    }

    /// <summary>
    /// Returns true only when a document was created. The moniker is read before the dialog is
    /// disposed, because it is built from the dialog's name box.
    /// </summary>
    internal static bool Show(ref NewItemFormInitParams parameters)
    {
      NewItemFormDialog dialog = new NewItemFormDialog(ref parameters);
      if (dialog.ShowDialog(ServiceManager.Windows.DialogOwner) != DialogResult.OK ||
          dialog.selectedNewItem == null)
      {
        dialog.Dispose();
        return false;
      }

      string moniker = dialog.NewItemMoniker;
      IDocument doc = ServiceManager.Documents.CreateDocument(moniker, dialog.selectedNewItem.InitialViewName,
        dialog.selectedNewItem.FactoryId, true, null, parameters.Project, null);
      dialog.Dispose();
      if (doc == null)
        return false;

      // A window is created when the new document has none, so Activate below has a window to act
      // on.
      if (doc.Window == null)
        ServiceManager.Windows.CreateDocumentWindow(doc);

      // With a project, the file is added under the given node and its status is then refreshed.
      if (parameters.Project != null)
        doc.Item = parameters.Project.AddFileItem(parameters.Node, moniker, false, true, doc.ImageId);

      if (parameters.Project != null)
        parameters.Project.UpdateNodeStatus(doc.Item);

      doc.Window.Activate();
      return true;
    }
    


    public NewItemFormDialog(ref NewItemFormInitParams parameters)
    {
       this.initParameters = parameters;
       this.useRegistrySaving = true;

      InitializeComponent();
      InitializeStrings();

      this.collector = new NewItemInfoCollector();
      IEnumerable<GroupInfo> groups = this.collector.Collect();
      if (this.initParameters.HideDescription)
      {
        this.lvNewItems.ShowDescription = false;
      }
      // With categories shown, an empty-named category with no group is added first, ahead of
      // every collected group.
      if (this.initParameters.ShowCategories)
      {
        this.lvNewItems.ShowCategories = true;
        this.lvNewItems.AddCategory(String.Empty, null);
        foreach (GroupInfo item in groups)
        {
          this.lvNewItems.AddCategory(item.DisplayName, item);
        }
      }
      else
      {
        this.ShowGroups(parameters.Groups, groups);
      }
      if (!string.IsNullOrEmpty(this.initParameters.DialogCaption))
      {
        Text = this.initParameters.DialogCaption;
      }
      if (!string.IsNullOrEmpty(this.initParameters.LabelCategoriesText))
      {
        this.lvNewItems.CategoryHeader =
          this.initParameters.LabelCategoriesText;
      }
      if (!string.IsNullOrEmpty(this.initParameters.LabelNameText))
      {
        this.lbName.Text = this.initParameters.LabelNameText;
      }
      if (!string.IsNullOrEmpty(this.initParameters.ButtonNewText))
      {
        this.btAdd.Text = this.initParameters.ButtonNewText;
      }
      if (!string.IsNullOrEmpty(this.initParameters.ButtonCancelText))
      {
        this.btCancel.Text = this.initParameters.ButtonCancelText;
      }
      if (!string.IsNullOrEmpty(this.initParameters.HelpKeyword))
      {
        this.HelpKeyword = this.initParameters.HelpKeyword;
      }
    }

    /// <summary>
    /// Shows the groups named in groups, in that order, skipping null names and names with no
    /// collected group; a null array shows every collected group in sorted order. A name given
    /// twice shows its group twice.
    /// </summary>
    internal void ShowGroups(string[] groups, IEnumerable<GroupInfo> collectedGroups)
    {
      List<GroupInfo> finalGroups = new List<GroupInfo>();
      if (groups == null)
      {
        finalGroups.AddRange(collectedGroups);
      }
      else
      {
        foreach (string groupName in groups)
        {
          if (groupName == null)
            continue;
            
          GroupInfo collectedGroup = collectedGroups
            .FirstOrDefault(g => g.Name == groupName);
          if (collectedGroup != null)
          {
            finalGroups.Add(collectedGroup);
          }
        }
      }
      this.lvNewItems.ShowGroups(finalGroups);
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      this.lvNewItems.Select();
    }

    /// <summary>
    /// The list view's own state is restored from and saved to the dialog's registry key.
    /// </summary>
    protected override void LoadRegistryAdditionalInfo(RegistryKey key)
    {
      this.lvNewItems.LoadRegistryInfo(key);
    }

    protected override void SaveRegistryAdditionalInfo(RegistryKey key)
    {
      this.lvNewItems.SaveRegistryInfo(key, false);
    }

    /// <summary>
    /// Tries counters 1, 2, 3 and so on in the pattern until CheckNameUsage accepts the name
    /// silently. With "Query{0}.sql", if "Query1.sql" is open the result is "Query2.sql".
    /// </summary>
    private string GenerateItemName(FileItemInfo item)
    {
      string newFileName = string.Empty;
      int i = 1;
      while (true)
      {
        newFileName = string.Format(CultureInfo.CurrentCulture, item.Pattern, i);
        if (CheckNameUsage(newFileName, true))
          break;

        i++;
      }
      return newFileName;
    }

    /// <summary>
    /// A name is taken when a document with that name is open, or when the project, if any, has an
    /// item with that moniker; silent suppresses the warning.
    /// </summary>
    private bool CheckNameUsage(string name, bool silent)
    {
      if (ServiceManager.Documents.FindDocument(name) != null)
      {
        if (!silent)
          ServiceManager.Messages.ShowWarning(this, ShellSR.DocumentNameUsed, name);

        return false;
      }

      if (this.initParameters.Project != null &&
          this.initParameters.Project.GetItemByMoniker(name, true) != null)
      {
        if (!silent)
          ServiceManager.Messages.ShowWarning(this, string.Format(CultureInfo.CurrentCulture,
            ShellSR.FileItemAlreadyExists, name, this.initParameters.Project.Name));

        return false;
      }

      return true;
    }

    /// <summary>
    /// Add is enabled only while the name box is enabled and not empty.
    /// </summary>
    private void UpdateControls()
    {
      this.btAdd.Enabled = this.edName.Enabled && this.edName.Text != string.Empty;
    }

    /// <summary>
    /// Designer layout: a three-column table with the list spanning row 0, the label and name box
    /// in row 1, and Add and Cancel in row 2. Add and Cancel act as the Enter and Escape buttons.
    /// </summary>
    private void InitializeComponent()
    {
      this.btAdd = new DevExpress.XtraEditors.SimpleButton();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.lbName = new DevExpress.XtraEditors.LabelControl();
      this.edName = new DevExpress.XtraEditors.TextEdit();
      this.lvNewItems = new CategoryListView();
      this.tlpLayout = new System.Windows.Forms.TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.edName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).BeginInit();
      this.tlpLayout.SuspendLayout();
      this.SuspendLayout();
      // 
      // btAdd
      // 
      this.btAdd.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btAdd.Location = new System.Drawing.Point(410, 390);
      this.btAdd.Margin = new System.Windows.Forms.Padding(0, 8, 8, 0);
      this.btAdd.Name = "btAdd";
      this.btAdd.Size = new System.Drawing.Size(75, 25);
      this.btAdd.TabIndex = 6;
      this.btAdd.Click += new System.EventHandler(this.btAdd_Click);
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(493, 390);
      this.btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 25);
      this.btCancel.TabIndex = 7;
      this.btCancel.Text = "Cancel";
      this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
      // 
      // lbName
      // 
      this.lbName.Anchor = System.Windows.Forms.AnchorStyles.Left;
      this.lbName.Location = new System.Drawing.Point(3, 365);
      this.lbName.Margin = new System.Windows.Forms.Padding(3, 0, 4, 0);
      this.lbName.Name = "lbName";
      this.lbName.Size = new System.Drawing.Size(31, 13);
      this.lbName.TabIndex = 4;
      this.lbName.Text = "&Name:";
      // 
      // edName
      // 
      this.edName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tlpLayout.SetColumnSpan(this.edName, 2);
      this.edName.EditValue = "";
      this.edName.Location = new System.Drawing.Point(38, 362);
      this.edName.Margin = new System.Windows.Forms.Padding(0);
      this.edName.Name = "edName";
      this.edName.Size = new System.Drawing.Size(530, 20);
      this.edName.TabIndex = 5;
      this.edName.TextChanged += new System.EventHandler(this.edName_TextChanged);
      // 
      // lvNewItems
      // 
      this.lvNewItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.lvNewItems.CategoryHeader = "&Categories:";
      this.tlpLayout.SetColumnSpan(this.lvNewItems, 3);
      this.lvNewItems.LargeImageSize = new System.Drawing.Size(32, 32);
      this.lvNewItems.Location = new System.Drawing.Point(0, 0);
      this.lvNewItems.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.lvNewItems.Name = "lvNewItems";
      this.lvNewItems.ShowCategories = false;
      this.lvNewItems.ShowDescription = true;
      this.lvNewItems.Size = new System.Drawing.Size(568, 354);
      this.lvNewItems.SmallImageSize = new System.Drawing.Size(16, 16);
      this.lvNewItems.TabIndex = 1;
      this.lvNewItems.SelectedIndexChanged += new System.EventHandler<Devart.Shell.Controls.CategoryListEventArgs>(this.lvNewItems_SelectedIndexChanged);
      this.lvNewItems.ItemDoubleClick += new System.EventHandler<Controls.CategoryListEventArgs>(this.lvNewItems_DoubleClick);
      // 
      // tlpLayout
      // 
      this.tlpLayout.ColumnCount = 3;
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpLayout.Controls.Add(this.edName, 1, 1);
      this.tlpLayout.Controls.Add(this.btCancel, 2, 2);
      this.tlpLayout.Controls.Add(this.lbName, 0, 1);
      this.tlpLayout.Controls.Add(this.btAdd, 1, 2);
      this.tlpLayout.Controls.Add(this.lvNewItems, 0, 0);
      this.tlpLayout.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpLayout.Location = new System.Drawing.Point(8, 8);
      this.tlpLayout.Name = "tlpLayout";
      this.tlpLayout.RowCount = 3;
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpLayout.Size = new System.Drawing.Size(568, 415);
      this.tlpLayout.TabIndex = 8;
      // 
      // NewItemFormDialog
      // 
      this.AcceptButton = this.btAdd;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(584, 431);
      this.Controls.Add(this.tlpLayout);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "NewItemForm";
      this.Padding = new System.Windows.Forms.Padding(8);
      ((System.ComponentModel.ISupportInitialize)(this.edName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edName)).EndInit();
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);

    }

    private void InitializeStrings()
    {
      this.btCancel.Text = ShellRes.NewItemFormDialog_btCancel_Text;
      this.lbName.Text = ShellRes.NewItemFormDialog_lbName_Text;
    }

    /// <summary>
    /// Selecting a template replaces whatever name was typed with a freshly generated one. Clearing
    /// the selection disables the name box but keeps the previous selectedNewItem.
    /// </summary>
    private void lvNewItems_SelectedIndexChanged(object sender, CategoryListEventArgs e)
    {
      if (e.SelectedItem != null)
      {
        this.lbName.Enabled = this.edName.Enabled = true;
        this.selectedNewItem = (FileItemInfo)e.SelectedItem;
        this.edName.Text = this.GenerateItemName(this.selectedNewItem);
      }
      else
      {
        this.lbName.Enabled = this.edName.Enabled = false;
      }
      this.UpdateControls();
    }

    private void btAdd_Click(object sender, EventArgs e)
    {
      // Invalid characters are checked on the raw text. The clash check uses the moniker with the
      // extension, and the dialog stays open when that check fails.
      if (this.edName.Text.IndexOfAny(ShellConstants.InvalidCharacters) >= 0)
      {
        ServiceManager.Messages.ShowWarning(this, String.Format(CultureInfo.CurrentCulture, ErrorsRes.FileNameHasInvalidCharacters,
          FileUtils.GetInvalidCharsString(false)));
        return;
      }

      if (this.CheckNameUsage(this.NewItemMoniker, false))
        this.DialogResult = DialogResult.OK;
    }

    /// <summary>
    /// Cancel closes the form through its DialogResult; clearing the selection also makes Show
    /// return false.
    /// </summary>
    private void btCancel_Click(object sender, EventArgs e)
    {
      this.selectedNewItem = null;
    }

    private void btHelp_Click(object sender, EventArgs e)
    {
      this.ShowHelp();
    }

    private void edName_TextChanged(object sender, EventArgs e)
    {
      this.UpdateControls();
    }

    /// <summary>
    /// Double-click acts as Add only when Add is enabled, so the same name checks apply.
    /// </summary>
    private void lvNewItems_DoubleClick(object sender, CategoryListEventArgs e)
    {
      if (this.btAdd.Enabled)
        this.btAdd.PerformClick();
    }
  }
}
