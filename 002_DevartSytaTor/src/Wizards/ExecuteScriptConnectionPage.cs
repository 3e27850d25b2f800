/*
 * Lets the user pick a SQL script or a zip archive holding one, and choose the target database for
 * running it. It extends the schema connection page with an archive-information group, a "create
 * database if not exists" check box and a warning label. The database list starts with the "as in
 * script" entry. The constructor wires the database editor's events to keep that entry selected
 * and the warning current. LoadStateInternal and SaveState copy the check box value to and from
 * the owning ExecuteScriptWizard. Choosing a zip file fills the archive group with the inner SQL
 * file name, encoding and comment.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars;
using Devart.Shell.Wizard;
using Devart.Shell.Controls;
using Devart.SytaTor.Data;
using Devart.Shell.Common.Utils;
using Devart.Shell.Images;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// The wizard passed in must be an ExecuteScriptWizard, or the cast in the constructor throws.
  /// </summary>
  public class ExecuteScriptConnectionPage : SchemaConnectionPage
  {
    #region Private Members
    /// <summary>
    /// Shared left x position for the file, encoding, check box and warning controls laid out in
    /// InitializeComponent.
    /// </summary>
    private const int LeftMargin = 20;
    private const int Middle = 15;
    private LabelControl lbArchiveComment;
    private MemoEdit edArchiveCommnent;
    private GroupControl gbArchiveInfo;
    private LabelControl lbSqlFilename;
    private CheckEdit chkCreateIfExists;
    /// <summary>
    /// Typed view of the owning wizard, read for connection support, the database caption and the
    /// create-database flag.
    /// </summary>
    private ExecuteScriptWizard executeScriptWizard;
    private PictureBox pnPicture;
    private LabelControl lbWarningText;
    private BarManager barManager;
    // Methods
    public ExecuteScriptConnectionPage(Devart.Shell.IWizard wizard)
      : base(wizard)
    {
      this.InitializeComponent();
      this.InitializeStrings();
      // Default warning text; callers may assign WarningText before the page shows it.
      WarningText = ProviderSR.WarningExecuteToDatabase;
      executeScriptWizard = ((ExecuteScriptWizard)wizard);
      // Only when creation is allowed does the database combo accept free text (standard edit
      // style, no auto-complete), so a new name can be typed, and the check box is shown.
      if (executeScriptWizard.AllowDatabaseCreation)
      {
        ((RepositoryItemButtonEdit)((RepositoryItemImageComboBox)((ImageComboBoxWithActiveItem)this.DatabaseControl).Properties)).TextEditStyle = TextEditStyles.Standard;
        ((RepositoryItemComboBox)((RepositoryItemImageComboBox)((ImageComboBoxWithActiveItem)this.DatabaseControl).Properties)).AutoComplete = false;
        ((ComboBoxEdit)this.DatabaseControl).SelectedIndexChanged += delegate
                                                                       {
                                                                         // SelectedItem is compared by reference to the "as
                                                                         // in script" string, so the check box is disabled
                                                                         // only while that entry is selected.
                                                                         chkCreateIfExists.Enabled = ((ComboBoxEdit)DatabaseControl).SelectedItem != (object)ProviderSR.AsInScript;
                                                                       };
        this.chkCreateIfExists.Visible = true;
      }
      if (!string.IsNullOrEmpty(executeScriptWizard.DatabaseCaption))
      {
        lbDatabase.Text = executeScriptWizard.DatabaseCaption;
      }
      this.DatabaseControl.EditValueChanged += new EventHandler(DatabaseControl_EditValueChanged);
      initialDirectory = GetDirFromRegistry();
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Detaches the handler attached in the constructor.
        this.DatabaseControl.EditValueChanged -= new EventHandler(DatabaseControl_EditValueChanged);
      }
      base.Dispose(disposing);
    }

    public string WarningText { get; set; }

    protected override bool CustomDatabases
    {
      get { return true; }
    }

    protected override bool UseEncodings
    {
      get { return true; }
    }

    protected override FileDialog FileDialog
    {
      get
      {
        FileDialog fileDialog = base.FileDialog;
        fileDialog.Filter = DbStringsRes.SchemaImportFileFilter;
        // The any-file filter is appended after the import filters, so the import filters stay
        // first in the dialog.
        fileDialog.Filter = fileDialog.Filter + "|" + GlossaryRes.AnyFileFilter;
        return fileDialog;
      }
    }

    protected override System.Collections.ICollection GetCustomDatabases(bool force)
    {
      // With no connection support the list is empty and has no "as in script" entry.
      if (executeScriptWizard.ConnectionSupport == null)
      {
        return new string[0];
      }
      executeScriptWizard.ConnectionSupport.Open();
      ArrayList custom = new ArrayList(executeScriptWizard.ConnectionSupport.GetDatabaseNames(force));
      // Index 0 always holds "as in script", ahead of the server's database names.
      custom.Insert(0, ProviderSR.AsInScript);
      return custom;
    }

    protected override void LoadStateInternal(bool reload)
    {
      base.LoadStateInternal(reload);
      // Only a reload refreshes the check box, the default database and the warning.
      if (!reload)
        return;

      if (chkCreateIfExists.Visible)
      {
        chkCreateIfExists.Checked = executeScriptWizard.CreateDbIfNotExists;
      }
      if (String.IsNullOrEmpty(DatabaseName))
      {
        this.DatabaseControl.EditValue = ProviderSR.AsInScript;
      }
      this.UpdateWarning();
    }

    public override void SaveState()
    {
      base.SaveState();

      // The wizard flag is written only when the check box is visible, that is when database
      // creation is allowed.
      if (chkCreateIfExists.Visible)
      {
        executeScriptWizard.CreateDbIfNotExists = chkCreateIfExists.Checked;
      }
    }

    private void UpdateWarning()
    {
      // Indexes 0 and 1 never warn, and index 2 and above always do. Index -1 means the text
      // matches no item; it warns when the text is non-empty, e.g. a typed "db1" that is not in
      // the list.
      if (((ComboBoxEdit) DatabaseControl).SelectedIndex > 1 || 
        (((ComboBoxEdit) DatabaseControl).SelectedIndex == -1 && DatabaseControl.EditValue != null && 
        !string.IsNullOrEmpty(DatabaseControl.EditValue.ToString())))
      {
        ShowWarning(WarningText);
      }
      else
      {
        ShowWarning(null);
      }
    }

    private void ShowWarning(string text)
    {
      if (string.IsNullOrEmpty(text))
      {
        pnPicture.Visible = false;
        lbWarningText.Visible = false;
      }
      else
      {
        // The warning image is loaded once, on first display.
        if (pnPicture.Image == null)
          pnPicture.Image = XamlImage.Load(ShellImages.Warning_32x, 32, 32, true);
        pnPicture.Visible = true;
        lbWarningText.Visible = true;
        lbWarningText.Text = text;
        lbWarningText.BringToFront();
        // Places the label 6 pixels above the page bottom; a 400-high page and a 50-high label
        // give Top 344.
        lbWarningText.Top = Size.Height - lbWarningText.Height - 6;
      }
    }

    private string GetDirFromRegistry()
    {
      // Falls back to the user's Personal folder when the "DbImportFolder" value yields no
      // directory.
      return RegUtils.GetDirectoryFromRegistry(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DbImportFolder", false);
    }

    protected override void UpdateFileInfo(string fileName)
    {
      string ext = Path.GetExtension(fileName);
      // Case-insensitive, so ".ZIP" also matches.
      if (string.Compare(ext, ".zip", true) == 0)
      {
        string filename;
        Encoding encoding;
        string comment;

        try
        {
          Devart.SytaTor.Restore.GetSqlFileInfoFromZip(fileName, out filename, out encoding, out comment);
        }
        catch (ArgumentException)
        {
          // An ArgumentException from reading the archive is shown in the group as the
          // several-SQL-files error, then rethrown as a MessageException for the caller.
          lbSqlFilename.Text = string.Empty;
          edArchiveCommnent.Text = SytaTor.DbErrorsRes.ErrorSeveralSqlInArchive;

          gbArchiveInfo.Visible = true;
          edArchiveCommnent.Visible = true;
          lbArchiveComment.Visible = true;
          throw new MessageException(SytaTor.DbErrorsRes.ErrorSeveralSqlInArchive);
        }

        // The archive's encoding is applied here; the zip branch returns without calling
        // base.UpdateFileInfo.
        SetEncoding(encoding);

        lbSqlFilename.Text = filename;
        edArchiveCommnent.Text = comment;

        gbArchiveInfo.Visible = true;

        // With no comment in the archive, only the SQL file name stays visible in the group.
        if (edArchiveCommnent.Text == string.Empty)
        {
          edArchiveCommnent.Visible = false;
          lbArchiveComment.Visible = false;
        }
        else
        {
          edArchiveCommnent.Visible = true;
          lbArchiveComment.Visible = true;
        }
        return;
      }
      else if (string.Compare(ext, ".sql", true) == 0)
      {
        // Other extensions leave the archive group's visibility unchanged before the base
        // handling.
        gbArchiveInfo.Visible = false;
      }

      base.UpdateFileInfo(fileName);
    }

    /// <summary>
    /// Positions the inherited file and encoding controls. Adds the archive group and the
    /// bottom-anchored warning picture and label. Places the check box in column 1, row 2 of the
    /// connection panel.
    /// </summary>
    private void InitializeComponent()
    {
      this.lbArchiveComment = new LabelControl();
      this.edArchiveCommnent = new MemoEdit();
      this.gbArchiveInfo = new GroupControl();
      this.lbSqlFilename = new LabelControl();
      this.chkCreateIfExists = new CheckEdit();
      this.pnPicture = new PictureBox();
      this.lbWarningText = new LabelControl();
      this.gbArchiveInfo.SuspendLayout();
      this.SuspendLayout();
      // 
      // lbFileName
      // 
      this.lbFileName.Location = new System.Drawing.Point(LeftMargin, 61);
      this.lbFileName.TabIndex = 5;
      // 
      // edFileName
      // 
      this.edFileName.Location = new System.Drawing.Point(LeftMargin, 77);
      this.edFileName.Size = new System.Drawing.Size(363, 21);
      this.edFileName.TabIndex = 6;
      // 
      // btBrowse
      // 
      this.btBrowse.Location = new System.Drawing.Point(393, 76);
      this.btBrowse.Size = new System.Drawing.Size(75, 23);
      this.btBrowse.TabIndex = 7;
      // 
      // lbFileEncoding
      // 
      this.lbFileEncoding.Location = new System.Drawing.Point(LeftMargin, 106);
      this.lbFileEncoding.Text = "SQL file &encoding:";
      this.lbFileEncoding.TabIndex = 9;
      // 
      // cbFileEncoding
      // 
      this.cbFileEncoding.Location = new System.Drawing.Point(LeftMargin, 122);
      this.cbFileEncoding.Size = new System.Drawing.Size(448, 22);
      this.cbFileEncoding.TabIndex = 10;
      this.cbFileEncoding.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                                    | AnchorStyles.Right)));
      // 
      // lbArchiveComment
      // 
      this.lbArchiveComment.AutoSize = true;
      this.lbArchiveComment.Location = new System.Drawing.Point(10, 40);
      this.lbArchiveComment.Name = "lbArchiveComment";
      this.lbArchiveComment.Size = new System.Drawing.Size(56, 13);
      this.lbArchiveComment.TabIndex = 1;
      this.lbArchiveComment.Text = "Co&mment:";
      // 
      // edArchiveCommnent
      // 
      this.edArchiveCommnent.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                                                                     | AnchorStyles.Left)
                                                                     | AnchorStyles.Right));
      this.edArchiveCommnent.Location = new System.Drawing.Point(8, 56);
      this.edArchiveCommnent.Name = "edArchiveCommnent";
      this.edArchiveCommnent.Properties.ReadOnly = true;
      this.edArchiveCommnent.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.edArchiveCommnent.Size = new System.Drawing.Size(430, 78);
      this.edArchiveCommnent.TabIndex = 2;
      this.edArchiveCommnent.Properties.WordWrap = false;
      // 
      // gbArchiveInfo
      // 
      this.gbArchiveInfo.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left)
                                                   | AnchorStyles.Right)));
      this.gbArchiveInfo.Controls.Add(this.lbSqlFilename);
      this.gbArchiveInfo.Controls.Add(this.edArchiveCommnent);
      this.gbArchiveInfo.Controls.Add(this.lbArchiveComment);
      this.gbArchiveInfo.Location = new System.Drawing.Point(11, 168);
      this.gbArchiveInfo.Name = "gbArchiveInfo";
      this.gbArchiveInfo.Size = new System.Drawing.Size(466, 138);
      this.gbArchiveInfo.TabIndex = 11;
      this.gbArchiveInfo.TabStop = false;
      this.gbArchiveInfo.Text = "Archive information:";
      this.gbArchiveInfo.Visible = false;
      // 
      // lbSqlFilename
      // 
      this.lbSqlFilename.AutoSize = true;
      this.lbSqlFilename.Location = new System.Drawing.Point(10, 26);
      this.lbSqlFilename.Name = "lbSqlFilename";
      this.lbSqlFilename.Size = new System.Drawing.Size(71, 13);
      this.lbSqlFilename.TabIndex = 0;
      this.lbSqlFilename.Text = "SQL file name:";
      // 
      // chkCreateIfExists
      // 
      this.chkCreateIfExists.Name = "chkCreateIfExists";
      this.chkCreateIfExists.Text = "Create database if not e&xists";
      this.chkCreateIfExists.Size = new Size(215, 13);
      this.chkCreateIfExists.TabIndex = 4;
      this.chkCreateIfExists.Location = new Point(LeftMargin + 240, 55);
      this.chkCreateIfExists.Visible = false;
      this.chkCreateIfExists.Dock = DockStyle.Fill;
      // 
      // pnPicture
      // 
      this.pnPicture.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Left)));
      this.pnPicture.BorderStyle = BorderStyle.None;
      this.pnPicture.Location = new System.Drawing.Point(LeftMargin, 355);
      this.pnPicture.Name = "pnPicture";
      this.pnPicture.Size = new System.Drawing.Size(32, 32);
      this.pnPicture.SizeMode = PictureBoxSizeMode.CenterImage;
      this.pnPicture.TabIndex = 0;
      this.pnPicture.Visible = false;
      // 
      // lbWarningText
      // 
      this.lbWarningText.Anchor = ((AnchorStyles)(((AnchorStyles.Bottom | AnchorStyles.Left)
                                                   | AnchorStyles.Right)));
      this.lbWarningText.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbWarningText.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
      this.lbWarningText.Name = "lbWarningText";
      this.lbWarningText.Location = new System.Drawing.Point(LeftMargin + 40, 356);
      this.lbWarningText.Size = new Size(400, 50);
      // 
      // tlpConnectionDatabasePanel
      // 
      this.tlpConnectionDatabasePanel.ColumnCount = 2;
      this.tlpConnectionDatabasePanel.RowCount = 3;
      this.tlpConnectionDatabasePanel.RowStyles.Add(new RowStyle());
      this.tlpConnectionDatabasePanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
      this.tlpConnectionDatabasePanel.Controls.Add(chkCreateIfExists, 1, 2);
      // 
      // ExecuteScriptConnectionPage
      // 
      this.Name = "ExecuteScriptConnectionPage";
      this.Controls.Add(this.gbArchiveInfo);
      this.Controls.Add(this.pnPicture);
      this.Controls.Add(this.lbWarningText);
      this.Size = new System.Drawing.Size(488, 400);
      this.gbArchiveInfo.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    /// <summary>
    /// Must run after InitializeComponent, which creates these controls; it replaces their designer
    /// text with resource strings.
    /// </summary>
    private void InitializeStrings()
    {
      this.lbFileEncoding.Text = SytaTor.ProviderRes.ExecuteScriptConnectionPage_lbFileEncoding_Text;
      this.lbArchiveComment.Text = SytaTor.ProviderRes.ExecuteScriptConnectionPage_lbArchiveComment_Text;
      this.gbArchiveInfo.Text = SytaTor.ProviderRes.ExecuteScriptConnectionPage_gbArchiveInfo_Text;
      this.lbSqlFilename.Text = SytaTor.ProviderRes.ExecuteScriptConnectionPage_lbSqlFilename_Text;
      this.chkCreateIfExists.Text = SytaTor.ProviderRes.ExecuteScriptConnectionPage_chkCreateIfExists_Text;
    }

    #endregion

    #region Private Methods
    private void DatabaseControl_EditValueChanged(object sender, EventArgs e)
    {
      // When no database is chosen, "as in script" is added if missing and then selected. It goes
      // at position 1, or at 0 when the list is empty.
      if (!DatabaseControl.HasSelectedDatabase)
      {
        if (!((ImageComboBoxWithActiveItem)DatabaseControl).Properties.Items.Contains(ProviderSR.AsInScript))
        {
          ((ImageComboBoxWithActiveItem)DatabaseControl).Properties.Items.Insert(((ImageComboBoxWithActiveItem)DatabaseControl).Properties.Items.Count == 0 ? 0 : 1, ProviderSR.AsInScript);
        }

        ((ComboBoxEdit)DatabaseControl).SelectedItem = ProviderSR.AsInScript;
      }

      UpdateWarning();
    }
    #endregion
  }
}
