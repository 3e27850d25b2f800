/*
 * Shows a dialog where the user browses directories on the left, builds an ordered list of search
 * folders on the right, and can save that list as a named folder set in the parameters'
 * RecentFolders. The constructor turns the incoming value into currentSet, and LoadControls then
 * fills the set combo with an unnamed placeholder followed by the named recent sets. Choosing a
 * set in the combo stores any edits made to the placeholder, then reloads the right-hand list from
 * the chosen set. Apply and OK write the list back as a semicolon-joined string through
 * ApplyChanges, and CurrentFolders hands back the result with the placeholder unwrapped.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;

using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace Devart.Shell
{
  internal class ChooseFolderForm : SizeableDialog
  {
    private System.ComponentModel.IContainer components;

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.lbText = new DevExpress.XtraEditors.LabelControl();
      this.lbFolderSet = new DevExpress.XtraEditors.LabelControl();
      this.cbNamedFolders = new DevExpress.XtraEditors.ComboBoxEdit();
      this.btnApply = new DevExpress.XtraEditors.SimpleButton();
      this.btnDelete = new DevExpress.XtraEditors.SimpleButton();
      this.gbAvailableFolders = new DevExpress.XtraEditors.GroupControl();
      this.cbAvailableFolders = new DevExpress.XtraEditors.MRUEdit();
      this.btnFolderUp = new DevExpress.XtraEditors.SimpleButton();
      this.lbxFolderContent = new ImageListBox();
      this.btnAddFolder = new DevExpress.XtraEditors.SimpleButton();
      this.btnRemoveFolder = new DevExpress.XtraEditors.SimpleButton();
      this.lbSelectedFolders = new DevExpress.XtraEditors.LabelControl();
      this.lbxSelectedFolders = new DevExpress.XtraEditors.ListBoxControl();
      this.btnMoveUp = new DevExpress.XtraEditors.SimpleButton();
      this.btnMoveDown = new DevExpress.XtraEditors.SimpleButton();
      this.btnOK = new DevExpress.XtraEditors.SimpleButton();
      this.btnCancel = new DevExpress.XtraEditors.SimpleButton();
      this.gbAvailableFolders.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.cbAvailableFolders.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbNamedFolders.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // lbText
      // 
      this.lbText.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbText.Location = new System.Drawing.Point(8, 9);
      this.lbText.Name = "lbText";
      this.lbText.Size = new System.Drawing.Size(481, 34);
      this.lbText.Text = "Choose the search folders from available folders. You may also create a new set o" +
          "f search folders or modify an existing set of search folders.";
      this.lbText.UseMnemonic = false;
      // 
      // lbFolderSet
      // 
      this.lbFolderSet.AutoSize = true;
      this.lbFolderSet.Location = new System.Drawing.Point(8, 52);
      this.lbFolderSet.Name = "lbFolderSet";
      this.lbFolderSet.TabIndex = 0;
      this.lbFolderSet.Text = "Folder &set:";
      // 
      // cbNamedFolders
      // 
      this.cbNamedFolders.Location = new System.Drawing.Point(8, 68);
      this.cbNamedFolders.Name = "cbNamedFolders";
      this.cbNamedFolders.Properties.AutoComplete = false;
      this.cbNamedFolders.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbNamedFolders.Size = new System.Drawing.Size(224, 20);
      this.cbNamedFolders.TabIndex = 1;
      this.cbNamedFolders.SelectedIndexChanged += new System.EventHandler(this.cbNamedFolders_SelectedIndexChanged);
      this.cbNamedFolders.TextChanged += new System.EventHandler(this.cbNamedFolders_TextChanged);
      this.cbNamedFolders.LostFocus += new System.EventHandler(this.cbNamedFolders_LostFocus);
      // 
      // btnApply
      // 
      this.btnApply.Enabled = false;
      this.btnApply.Location = new System.Drawing.Point(240, 68);
      this.btnApply.Name = "btnApply";
      this.btnApply.Size = new System.Drawing.Size(80, 23);
      this.btnApply.TabIndex = 2;
      this.btnApply.Text = "&Apply";
      this.btnApply.Click += new System.EventHandler(this.btnApply_Clicked);
      // 
      // btnDelete
      // 
      this.btnDelete.Location = new System.Drawing.Point(328, 68);
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Size = new System.Drawing.Size(80, 23);
      this.btnDelete.TabIndex = 2;
      this.btnDelete.Text = "&Delete";
      this.btnDelete.Click += new System.EventHandler(this.btnDelete_Clicked);
      // 
      // gbAvailableFolders
      // 
      this.gbAvailableFolders.Controls.Add(this.cbAvailableFolders);
      this.gbAvailableFolders.Controls.Add(this.btnFolderUp);
      this.gbAvailableFolders.Controls.Add(this.lbxFolderContent);
      this.gbAvailableFolders.Location = new System.Drawing.Point(8, 98);
      this.gbAvailableFolders.Name = "gbAvailableFolders";
      this.gbAvailableFolders.Size = new System.Drawing.Size(224, 215);
      this.gbAvailableFolders.TabIndex = 3;
      this.gbAvailableFolders.Text = "A&vailable folders";
      // 
      // cbAvailableFolders
      // 
      this.cbAvailableFolders.EditValue = "";
      this.cbAvailableFolders.Location = new System.Drawing.Point(8, 18);
      this.cbAvailableFolders.Name = "cbAvailableFolders";
      this.cbAvailableFolders.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbAvailableFolders.Properties.ValidateOnEnterKey = true;
      this.cbAvailableFolders.Size = new System.Drawing.Size(180, 20);
      this.cbAvailableFolders.TabIndex = 0;
      this.cbAvailableFolders.KeyUp += new System.Windows.Forms.KeyEventHandler(this.cbAvailableFolders_KeyUp);
      // 
      // btnFolderUp
      // 
      this.btnFolderUp.Image = ServiceManager.Images.GetImage(58);
      this.btnFolderUp.Location = new System.Drawing.Point(194, 18);
      this.btnFolderUp.Name = "btnFolderUp";
      this.btnFolderUp.Size = new System.Drawing.Size(23, 23);
      this.btnFolderUp.TabIndex = 1;
      this.btnFolderUp.Click += new System.EventHandler(this.btnFolderUp_Click);
      // 
      // lbxFolderContent
      // 
      this.lbxFolderContent.ImageList = ServiceManager.Images.ImageList;
      this.lbxFolderContent.Location = new System.Drawing.Point(8, 48);
      this.lbxFolderContent.Name = "lbxFolderContent";
      this.lbxFolderContent.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
      this.lbxFolderContent.Size = new System.Drawing.Size(208, 159);
      this.lbxFolderContent.TabIndex = 2;
      this.lbxFolderContent.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbxFolderContent_MouseDoubleClick);
      this.lbxFolderContent.SelectedValueChanged += new System.EventHandler(this.lbxFolderContent_SelectedValueChanged);
      // 
      // btnAddFolder
      // 
      this.btnAddFolder.Enabled = false;
      this.btnAddFolder.Image = ServiceManager.Images.GetImage(53);
      this.btnAddFolder.Location = new System.Drawing.Point(240, 188);
      this.btnAddFolder.Name = "btnAddFolder";
      this.btnAddFolder.Size = new System.Drawing.Size(23, 23);
      this.btnAddFolder.TabIndex = 4;
      this.btnAddFolder.Click += new System.EventHandler(this.btnAddFolder_Clicked);
      // 
      // btnRemoveFolder
      // 
      this.btnRemoveFolder.Enabled = false;
      this.btnRemoveFolder.Image = ServiceManager.Images.GetImage(52);
      this.btnRemoveFolder.Location = new System.Drawing.Point(240, 217);
      this.btnRemoveFolder.Name = "btnRemoveFolder";
      this.btnRemoveFolder.Size = new System.Drawing.Size(23, 23);
      this.btnRemoveFolder.TabIndex = 5;
      this.btnRemoveFolder.Click += new System.EventHandler(this.btnRemoveFolder_Clicked);
      // 
      // lbSelectedFolders
      // 
      this.lbSelectedFolders.AutoSize = true;
      this.lbSelectedFolders.Location = new System.Drawing.Point(271, 98);
      this.lbSelectedFolders.Name = "lbSelectedFolders";
      this.lbSelectedFolders.TabIndex = 6;
      this.lbSelectedFolders.Text = "S&elected folders:";
      // 
      // lbxSelectedFolders
      // 
      this.lbxSelectedFolders.HorizontalScrollbar = true;
      this.lbxSelectedFolders.Location = new System.Drawing.Point(271, 114);
      this.lbxSelectedFolders.Name = "lbxSelectedFolders";
      this.lbxSelectedFolders.Size = new System.Drawing.Size(194, 199);
      this.lbxSelectedFolders.TabIndex = 7;
      this.lbxSelectedFolders.SelectedValueChanged += new System.EventHandler(this.lbxSelectedFolders_SelectedValueChanged);
      // 
      // btnMoveUp
      // 
      this.btnMoveUp.Image = ServiceManager.Images.GetImage(55);
      this.btnMoveUp.Location = new System.Drawing.Point(473, 114);
      this.btnMoveUp.Name = "btnMoveUp";
      this.btnMoveUp.Size = new System.Drawing.Size(23, 23);
      this.btnMoveUp.TabIndex = 8;
      this.btnMoveUp.Tag = -1;
      this.btnMoveUp.Click += new System.EventHandler(this.btnMove_Clicked);
      // 
      // btnMoveDown
      // 
      this.btnMoveDown.Image = ServiceManager.Images.GetImage(54);
      this.btnMoveDown.Location = new System.Drawing.Point(473, 145);
      this.btnMoveDown.Name = "btnMoveDown";
      this.btnMoveDown.Size = new System.Drawing.Size(23, 23);
      this.btnMoveDown.TabIndex = 9;
      this.btnMoveDown.Tag = 1;
      this.btnMoveDown.Click += new System.EventHandler(this.btnMove_Clicked);
      // 
      // btnOK
      // 
      this.btnOK.Location = new System.Drawing.Point(328, 321);
      this.btnOK.Name = "btnOK";
      this.btnOK.Size = new System.Drawing.Size(80, 23);
      this.btnOK.TabIndex = 10;
      this.btnOK.Text = "OK";
      this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
      // 
      // btnCancel
      // 
      this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnCancel.Location = new System.Drawing.Point(416, 321);
      this.btnCancel.Name = "btnCancel";
      this.btnCancel.Size = new System.Drawing.Size(80, 23);
      this.btnCancel.TabIndex = 10;
      this.btnCancel.Text = "Cancel";
      // 
      // ChooseFolderForm
      // 
      this.CancelButton = btnCancel;
      this.ClientSize = new System.Drawing.Size(502, 351);
      this.Controls.Add(this.lbText);
      this.Controls.Add(this.lbFolderSet);
      this.Controls.Add(this.cbNamedFolders);
      this.Controls.Add(this.btnApply);
      this.Controls.Add(this.btnDelete);
      this.Controls.Add(this.gbAvailableFolders);
      this.Controls.Add(this.btnAddFolder);
      this.Controls.Add(this.btnRemoveFolder);
      this.Controls.Add(this.lbSelectedFolders);
      this.Controls.Add(this.lbxSelectedFolders);
      this.Controls.Add(this.btnMoveDown);
      this.Controls.Add(this.btnMoveUp);
      this.Controls.Add(this.btnOK);
      this.Controls.Add(this.btnCancel);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "ChooseFolderForm";
      this.Text = "Choose Search Folders";
      this.gbAvailableFolders.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.cbAvailableFolders.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbNamedFolders.Properties)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    /// <summary>
    /// Replaces the designer captions with resource strings, so it must run after
    /// InitializeComponent has created the controls.
    /// </summary>
    private void InitializeStrings()
    {
      this.lbFolderSet.Text = ShellRes.ChooseFolderForm_lbFolderSet_Text;
      this.btnApply.Text = ShellRes.ChooseFolderForm_btnApply_Text;
      this.btnDelete.Text = ShellRes.ChooseFolderForm_btnDelete_Text;
      this.gbAvailableFolders.Text = ShellRes.ChooseFolderForm_gbAvailableFolders_Text;
      this.lbSelectedFolders.Text = ShellRes.ChooseFolderForm_lbSelectedFolders_Text;
      this.btnCancel.Text = ShellRes.ChooseFolderForm_btnCancel_Text;
      this.btnOK.Text = ShellRes.ChooseFolderForm_btnOK_Text;
      this.lbText.Text = ShellRes.ChooseFolderForm_lbText_Text;
      this.Text = ShellRes.ChooseFolderForm_this_Text;
    }

    /// <summary>
    /// InitCurrentSet must run before LoadControls, because LoadControls wraps currentSet in the
    /// placeholder and selects it.
    /// </summary>
    public ChooseFolderForm(IFindReplaceParameters parameters, object currentFolders)
    {
      InitializeComponent();
      InitializeStrings();
      this.parameters = parameters;
      InitCurrentSet(currentFolders);
      LoadControls();
    }

    /// <summary>
    /// Placeholder with a null name that is always first in the set combo. When the incoming set
    /// was unnamed, it is wrapped so edits reach that same object. When the incoming set was named
    /// or null, a fresh set starting with RootFolder is wrapped and the placeholder itself starts
    /// empty.
    /// </summary>
    private class UnnamedFolderSet : FolderSet
    {
      private FolderSet internalSet;

      public UnnamedFolderSet(FolderSet internalSet)
        : base(null, string.Empty)
      {
        if (internalSet == null || internalSet.IsNamed)
          this.internalSet = new FolderSet(null, RootFolder);
        else
        {
          this.internalSet = internalSet;
          this.Folders = internalSet.Folders;
        }
      }

      /// <summary>
      /// Each read copies the placeholder's Folders into the wrapped set, so the caller receives
      /// the latest unnamed edits.
      /// </summary>
      public FolderSet OriginalSet
      {
        get
        {
          internalSet.Folders = this.Folders;
          return internalSet;
        }
      }

      public override string ToString()
      {
        return ShellSR.UnnamedFolderSet;
      }
    }

    /// <summary>
    /// A browse entry that holds a trimmed path and its display text. An empty path stands for the
    /// drive list and is displayed as MyComputerFolder.
    /// </summary>
    private class FolderItem
    {
      private string folderPath;
      private string folderName;
      private bool lastFolderAsName;

      /// <summary>
      /// lastFolderAsName true shows only the last path segment, as in the browse list; false shows
      /// the full path, as in the path box.
      /// </summary>
      public FolderItem(string folder, bool lastFolderAsName = true)
      {
        this.lastFolderAsName = lastFolderAsName;
        FolderPath = folder;
      }

      public string FolderPath
      {
        get { return folderPath; }
        private set
        {
          // Setting the path always recomputes the display name, so the two cannot drift apart.
          folderPath = value.Trim();
          UpdateFolderName();
        }
      }

      /// <summary>
      /// False at the drive-list level, which keeps the Up button disabled there.
      /// </summary>
      public bool HasParent
      {
        get
        {
          return !string.IsNullOrEmpty(folderPath) && folderPath != StringsRes.MyComputerFolder;
        }
      }

      public override string ToString()
      {
        return folderName;
      }

      private void UpdateFolderName()
      {
        if (string.IsNullOrEmpty(folderPath))
          folderName = StringsRes.MyComputerFolder;
        else
        {
          if (lastFolderAsName)
          {
            // For example, "C:\Work\Src\" is trimmed to "C:\Work\Src", split into three parts, and
            // shown as "Src"; a drive root "C:\" is shown as "C:".
            var path = folderPath.TrimEnd(Path.DirectorySeparatorChar).Split(Path.DirectorySeparatorChar);
            folderName = path != null && path.Length != 0 ? path[path.Length - 1] : string.Empty;
          }
          else
            folderName = folderPath;
        }
      }
    }

    /// <summary>
    /// Fallback used when a folder has no parent. If it is empty, FolderItem and
    /// UpdateFolderContent treat it as the drive list.
    /// </summary>
    private static readonly string RootFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyComputer);
    private UnnamedFolderSet unnamed;
    /// <summary>
    /// The set whose folders the right-hand list shows; it may be the unnamed placeholder itself.
    /// </summary>
    private FolderSet currentSet;
    private IFindReplaceParameters parameters;
    private LabelControl lbText;
    private SimpleButton btnApply;
    private SimpleButton btnDelete;
    private ImageListBox lbxFolderContent;
    private GroupControl gbAvailableFolders;
    private LabelControl lbSelectedFolders;
    private LabelControl lbFolderSet;
    private ComboBoxEdit cbNamedFolders;
    private MRUEdit cbAvailableFolders;
    private SimpleButton btnFolderUp;
    private SimpleButton btnAddFolder;
    private SimpleButton btnRemoveFolder;
    private ListBoxControl lbxSelectedFolders;
    private SimpleButton btnMoveUp;
    private SimpleButton btnMoveDown;
    private SimpleButton btnOK;
    private SimpleButton btnCancel;

    /// <summary>
    /// Unwraps the placeholder, so callers receive the wrapped FolderSet rather than
    /// UnnamedFolderSet.
    /// </summary>
    public FolderSet CurrentFolders
    {
      get { return currentSet == unnamed ? unnamed.OriginalSet : currentSet; }
    }

    protected override string HelpKeyword
    {
      get { return CommonHelpKeywords.ChooseSearchFoldersForm; }
    }

    /// <summary>
    /// Joins the list entries with ';' and drops the trailing separator. For example, "C:\A" and
    /// "D:\B" give "C:\A;D:\B", and an empty list gives "".
    /// </summary>
    private string CurrentFolderString
    {
      get
      {
        var result = new System.Text.StringBuilder();
        foreach (var folder in lbxSelectedFolders.Items)
          result.AppendFormat("{0};", folder);
        if (result.Length > 0)
          result.Remove(result.Length - 1, 1);
        return result.ToString();
      }
    }

    /// <summary>
    /// True when no name is typed or when the placeholder is selected; this controls whether Apply
    /// and Delete are enabled.
    /// </summary>
    private bool IsFolderSetNameEmpty
    {
      get { return string.IsNullOrEmpty(cbNamedFolders.Text) || cbNamedFolders.SelectedItem == unnamed; }
    }

    /// <summary>
    /// Creates a set named after the typed text, with no folders yet, and puts it at the front of
    /// RecentFolders. When RecentFolders holds exactly 20 sets, the last one is dropped first, so
    /// the count stays at 20.
    /// </summary>
    private FolderSet AddFolderSet()
    {
      var result = new FolderSet(cbNamedFolders.Text, string.Empty);
      if (parameters.RecentFolders.Count == 20)
        parameters.RecentFolders.RemoveAt(parameters.RecentFolders.Count - 1);
      parameters.RecentFolders.Insert(0, result);
      cbNamedFolders.Properties.Items.Add(result);
      return result;
    }

    /// <summary>
    /// Refuses an empty list with an error. Typed text that matches no item leaves SelectedItem as
    /// something other than a FolderSet, so a new named set is created; otherwise currentSet
    /// receives the folders. Apply passes selectApplied so a newly created set appears selected in
    /// the combo.
    /// </summary>
    private bool ApplyChanges(bool selectApplied)
    {
      if (lbxSelectedFolders.Items.Count == 0)
      {
        ServiceManager.Messages.ShowError(this, ErrorsRes.EmptyFolderSet);
        return false;
      }
      var applied = cbNamedFolders.SelectedItem as FolderSet;
      if (applied == null)
        applied = AddFolderSet();
      else
        applied = currentSet;
      applied.Folders = CurrentFolderString;
      currentSet = applied;
      if (selectApplied && applied != cbNamedFolders.SelectedItem)
        cbNamedFolders.SelectedItem = applied;
      return true;
    }

    /// <summary>
    /// Compares the list with currentSet's folders in order, ignoring case. It returns false when
    /// the user declines to save or when saving fails. A null current set or the placeholder counts
    /// as unchanged.
    /// </summary>
    private bool CheckModifications()
    {
      if (currentSet == null || currentSet == unnamed)
        return true;

      var parts = currentSet.GetFolders();
      // Different counts count as modified at once. With equal counts, entries are compared
      // position by position, so a reordered list also counts as modified.
      var modified = parts.Length != lbxSelectedFolders.ItemCount;
      if (!modified)
      {
        var index = -1;
        foreach (var value in parts)
        {
          modified = string.Compare(value, lbxSelectedFolders.Items[++index].ToString(),
            StringComparison.OrdinalIgnoreCase) != 0;
          if (modified)
            break;
        }
      }

      return !modified || (ServiceManager.Messages.AskQuestion(this, ShellSR.SaveFolderSetQuestion) &&
        ApplyChanges(false));
    }

    /// <summary>
    /// Returns the parent directory shown by its full path. When there is no parent, or
    /// Directory.GetParent throws, it returns RootFolder. For example, "C:\Work\Src" gives
    /// "C:\Work", and "C:\" gives RootFolder.
    /// </summary>
    private FolderItem GetParentFolder(string folder)
    {
      DirectoryInfo current = null;
      try
      {
        current = Directory.GetParent(folder);
      }
      catch { }
      return new FolderItem(current != null ? current.FullName : RootFolder, false);
    }

    /// <summary>
    /// A FolderSet is used as it is. Any other value becomes an unnamed set built from its
    /// ToString, and null becomes an unnamed set with an empty folder string.
    /// </summary>
    private void InitCurrentSet(object currentFolders)
    {
      currentSet = currentFolders as FolderSet;
      if (currentSet == null)
        currentSet = new FolderSet(null, currentFolders == null ? string.Empty : currentFolders.ToString());
    }

    /// <summary>
    /// Named recent sets are listed after the placeholder; unnamed entries in RecentFolders are
    /// skipped. The selection handler ignores a set that already equals currentSet, so a named
    /// set's folders are loaded here directly.
    /// </summary>
    private void LoadControls()
    {
      unnamed = new UnnamedFolderSet(currentSet);
      cbNamedFolders.Properties.Items.Add(unnamed);
      foreach (FolderSet folderSet in parameters.RecentFolders)
      {
        if (folderSet.IsNamed)
          cbNamedFolders.Properties.Items.Add(folderSet);
      }
      cbNamedFolders.SelectedItem = currentSet.IsNamed ? currentSet : unnamed;
      if (currentSet.IsNamed)
        UpdateFolders();
    }

    /// <summary>
    /// A null argument means the typed path box text is used, and the Up button is then disabled.
    /// An empty path lists the logical drives; any other path lists its subdirectories. Any
    /// failure, such as a missing or inaccessible directory, is swallowed and leaves whatever
    /// entries were already added.
    /// </summary>
    private void UpdateFolderContent(FolderItem folder)
    {
      btnFolderUp.Enabled = folder != null && folder.HasParent;
      cbAvailableFolders.EditValue = folder = new FolderItem(
        folder != null ? folder.FolderPath : cbAvailableFolders.Text, false);
      lbxFolderContent.Items.Clear();
      try
      {
        IEnumerable<string> directories;
        if (!string.IsNullOrEmpty(folder.FolderPath))
          directories = Directory.EnumerateDirectories(folder.FolderPath);
        else
        {
          IEnumerable<string> drives = Directory.GetLogicalDrives();
          directories = drives;
        }
        int imageIndex = ServiceManager.Images.GetImageIndex(31);
        foreach (string directory in directories)
          lbxFolderContent.Items.Add(new DevExpress.XtraEditors.Controls.ImageListBoxItem(new FolderItem(directory),
            imageIndex));
      }
      catch { }
    }

    /// <summary>
    /// Reloads the right-hand list from currentSet and skips blank entries. Only while the browse
    /// list is still empty does it open the parent of the last folder; for an empty set that parent
    /// is RootFolder.
    /// </summary>
    private void UpdateFolders()
    {
      string folder = string.Empty;
      lbxSelectedFolders.Items.Clear();
      foreach (string value in currentSet.GetFolders())
      {
        if (!string.IsNullOrWhiteSpace(value))
        {
          lbxSelectedFolders.Items.Add(value);
          folder = value;
        }
      }
      if (lbxFolderContent.ItemCount == 0)
      {
        try
        {
          UpdateFolderContent(GetParentFolder(folder));
        }
        catch { }
      }
      UpdateUpDownButtons();
    }

    #region Event Handlers

    /// <summary>
    /// Typed text that is not a set, and reselecting the current set, are both ignored. Before
    /// leaving the placeholder, its list is saved into it so switching back restores those edits.
    /// Edits to a named set are not saved here.
    /// </summary>
    private void cbNamedFolders_SelectedIndexChanged(object sender, EventArgs e)
    {
      FolderSet selected = cbNamedFolders.SelectedItem as FolderSet;
      if (selected == null || currentSet == selected)
        return;
      if (currentSet == unnamed)
        unnamed.Folders = CurrentFolderString;
      currentSet = selected;
      UpdateFolders();
    }

    private void cbNamedFolders_TextChanged(object sender, EventArgs e)
    {
      btnDelete.Enabled = btnApply.Enabled = !IsFolderSetNameEmpty;
    }

    /// <summary>
    /// Clearing the set name falls back to the placeholder.
    /// </summary>
    private void cbNamedFolders_LostFocus(object sender, EventArgs e)
    {
      if (string.IsNullOrEmpty(cbNamedFolders.Text))
        cbNamedFolders.SelectedItem = unnamed;
    }

    private void btnApply_Clicked(object sender, EventArgs e)
    {
      ApplyChanges(true);
    }

    /// <summary>
    /// Removes the selected named set from RecentFolders and from the combo. The placeholder is
    /// selected afterwards in every case.
    /// </summary>
    private void btnDelete_Clicked(object sender, EventArgs e)
    {
      var selected = cbNamedFolders.SelectedItem as FolderSet;
      if (selected != null)
      {
        parameters.RecentFolders.Remove(selected);
        cbNamedFolders.Properties.Items.Remove(selected);
      }
      cbNamedFolders.SelectedItem = unnamed;
    }

    private void cbAvailableFolders_KeyUp(object sender, KeyEventArgs e)
    {
      if (e.KeyCode == Keys.Return)
        UpdateFolderContent(cbAvailableFolders.EditValue as FolderItem);
    }

    /// <summary>
    /// Any failure, including a null edit value, leaves the browse list unchanged.
    /// </summary>
    private void btnFolderUp_Click(object sender, EventArgs e)
    {
      try
      {
        UpdateFolderContent(GetParentFolder(cbAvailableFolders.EditValue.ToString()));
      }
      catch { }
    }

    /// <summary>
    /// Hit-tests only the visible rows, starting at TopIndex. For example, a height of 159 with an
    /// item height of 16 checks ceil(9.94) + 1 = 11 rows. A miss leaves start equal to end, so
    /// nothing happens.
    /// </summary>
    private void lbxFolderContent_MouseDoubleClick(object sender, MouseEventArgs e)
    {
      if (lbxFolderContent.ItemCount == 0)
        return;
      int start = lbxFolderContent.TopIndex;
      int end = start + (int)Math.Ceiling(((double)lbxFolderContent.DisplayRectangle.Height /
        (double)lbxFolderContent.ViewInfo.ItemHeight)) + 1;
      for (; start < end; start++)
      {
        if (lbxFolderContent.GetItemRectangle(start).Contains(e.Location))
          break;
      }
      if (start < end)
        UpdateFolderContent(lbxFolderContent.Items[start].Value as FolderItem);
    }

    private void lbxFolderContent_SelectedValueChanged(object sender, EventArgs e)
    {
      btnAddFolder.Enabled = lbxFolderContent.SelectedItems.Count > 0;
    }

    /// <summary>
    /// Adds each selected path unless the same string is already in the list. It then selects the
    /// row after the last index processed, so repeated clicks walk down the list. Any failure still
    /// falls through to the button update.
    /// </summary>
    private void btnAddFolder_Clicked(object sender, EventArgs e)
    {
      var index = 0;
      try
      {
        for (int i = 0; i < lbxFolderContent.SelectedIndices.Count; i++)
        {
          index = lbxFolderContent.SelectedIndices[i];
          var folder = (lbxFolderContent.Items[index].Value as FolderItem).FolderPath;
          if (!lbxSelectedFolders.Items.Contains(folder))
            lbxSelectedFolders.Items.Add(folder);
        }
        if (++index < lbxFolderContent.Items.Count)
          lbxFolderContent.SelectedIndex = index;
      }
      catch { }
      UpdateUpDownButtons();
    }

    private void btnRemoveFolder_Clicked(object sender, EventArgs e)
    {
      // The selection is copied first, because removing items changes the live SelectedItems
      // collection.
      var list = new ArrayList(lbxSelectedFolders.SelectedItems.Count);
      list.AddRange(lbxSelectedFolders.SelectedItems);
      int index = lbxSelectedFolders.SelectedIndices[lbxSelectedFolders.SelectedIndices.Count - 1];
      foreach (var folder in list)
        lbxSelectedFolders.Items.Remove(folder);
      // For example, with A, B, C, D and B and C selected, index is 2. Only A and D remain, so
      // index 1, which is D, is selected.
      if (lbxSelectedFolders.Items.Count > 0)
        lbxSelectedFolders.SelectedIndex = index < lbxSelectedFolders.Items.Count ? index :
          lbxSelectedFolders.Items.Count - 1;
      UpdateUpDownButtons();
    }

    /// <summary>
    /// Enabled whenever the list has items, regardless of selection; btnMove_Clicked checks the
    /// selection itself.
    /// </summary>
    private void UpdateUpDownButtons()
    {
      btnMoveDown.Enabled = btnMoveUp.Enabled = lbxSelectedFolders.ItemCount > 0;
    }

    private void lbxSelectedFolders_SelectedValueChanged(object sender, EventArgs e)
    {
      btnRemoveFolder.Enabled = lbxSelectedFolders.SelectedItems.Count > 0;
    }

    private void btnMove_Clicked(object sender, EventArgs e)
    {
      int selectedIndex = lbxSelectedFolders.SelectedIndex;
      if (selectedIndex >= 0)
      {
        lbxSelectedFolders.BeginUpdate();
        try
        {
          // Tag is -1 for Up and 1 for Down. A move past either end, such as Up on index 0, is
          // ignored, and EndUpdate in finally resumes redrawing even if the move throws.
          int insertIndex = selectedIndex + (int)((SimpleButton)sender).Tag;
          if (insertIndex >= 0 && insertIndex < lbxSelectedFolders.Items.Count)
          {
            object selectedValue = lbxSelectedFolders.Items[selectedIndex];
            lbxSelectedFolders.Items.RemoveAt(selectedIndex);
            lbxSelectedFolders.Items.Insert(insertIndex, selectedValue);
            lbxSelectedFolders.SelectedIndex = insertIndex;
          }
        }
        finally
        {
          lbxSelectedFolders.EndUpdate();
        }
      }
    }

    /// <summary>
    /// The dialog closes with OK only when ApplyChanges succeeds; with an empty list it stays open
    /// after showing the error.
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
      if (ApplyChanges(false))
        DialogResult = DialogResult.OK;
    }

    #endregion
  }
}
