/*
 * Collects a new profile's name, base profile, file path and activation flag. On OK, whichever of
 * name or path was left blank is filled from the other before both are validated. The
 * isGeneratedPath flag marks path text that was built from the name, so the next OK can rebuild
 * it. Typed paths go through IsPathInvalid and then GetFullPath, which puts bare file names in
 * defaultFolder and adds a .xml extension. Errors show on the editors through errorProvider and
 * are cleared when the user edits the editor.
 */
using DevExpress.Utils.Text;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows.Forms;
using DevExpress.Utils;

namespace Devart.SytaTor.Controls
{
  public class OptionsProfileNewDialog : SizeableDialog
  {
    #region Constants
    /// <summary>
    /// Replaces each character that cannot appear in a file name when a path is built from the
    /// profile name.
    /// </summary>
    const char replaceChar = '_';
    #endregion Constants

    #region Fields
    string defaultFolder;
    /// <summary>
    /// True while the path text came from the profile name; any later write to the path editor
    /// clears it.
    /// </summary>
    bool isGeneratedPath;
    /// <summary>
    /// Enumerated again on every ValidatePath call to reject a file path that another profile
    /// already uses.
    /// </summary>
    IEnumerable<ProfileItem> profiles;
    #endregion Fields

    #region Constructor
    public OptionsProfileNewDialog(IEnumerable<ProfileItem> profiles, string selectedProfileName, string defaultFolder, string helpKeyword = null)
    {
      InitializeComponent();
      // Overwrites the designer captions, so it must run after InitializeComponent.
      InitializeStrings();
      this.profiles = profiles;
      this.defaultFolder = defaultFolder;
      InitializeProfileList(profiles.Select(x => x.ProfileName).ToList(), selectedProfileName);
      InitializeErrorProvider();
      if (helpKeyword != null)
        HelpKeyword = helpKeyword;
    }
    #endregion Constructor

    #region Properties

    public string ProfileName
    {
      get { return tbProfileName.Text.Trim(); }
      set { tbProfileName.Text = value; }
    }

    public string ProfilePath
    {
      get { return tbeFilePath.EditValue?.ToString().Trim(); }
    }

    public string BaseProfile
    {
      // Gives the default-options text when that entry is chosen rather than an existing profile
      // name.
      get { return cbBaseProfile.SelectedItem.ToString(); }
    }

    public bool IsActive
    {
      get { return chbActivate.Checked; }
    }
    #endregion Properties

    #region Events
    public event EventHandler ProfilePathChanged;
    #endregion Events

    #region Methods
    void InitializeProfileList(IList<string> baseProfiles, string selectedProfileName)
    {
      cbBaseProfile.Properties.Items.Add(ControlsSR.OptionsProfileNewDialog_DefaultOptions_Text);
      cbBaseProfile.Properties.Items.AddRange(baseProfiles as ICollection);
      cbBaseProfile.SelectedItem = string.IsNullOrEmpty(selectedProfileName)
        ? ControlsSR.OptionsProfileNewDialog_DefaultOptions_Text
        : selectedProfileName;
    }

    void InitializeErrorProvider()
    {
      // Negative padding pulls the error icon inside the editor; the path editor uses a fixed
      // offset instead of the icon width.
      int indent = errorProvider.Icon.Size.Width + 2;
      errorProvider.SetIconPadding(tbProfileName, -indent);
      errorProvider.SetIconPadding(tbeFilePath, -33);
    }

    void ProfileNamePath_TextChanged(object sender, EventArgs e)
    {
      Control control = (Control)sender;
      if (!string.IsNullOrEmpty(errorProvider.GetError(control)))
        errorProvider.SetError(control, string.Empty);

      // This also fires when btOk_Click writes a generated path, which is why btOk_Click sets
      // isGeneratedPath only after the write.
      if (control == tbeFilePath)
        isGeneratedPath = false;
    }

    bool ValidateName(string name)
    {
      string errorMsg = string.Empty;
      // Only empty names and names holding the directory separator are rejected; other invalid
      // file-name characters are replaced later when a path is built.
      if (string.IsNullOrEmpty(name))
        errorMsg = ControlsSR.OptionsProfileNewDialog_ErrorMsg_EmptyProfileName;
      else if (name.Contains(Path.DirectorySeparatorChar))
        errorMsg = string.Format(ControlsSR.OptionsProfileNewDialog_ErrorMsg_InvalidProfileName, Path.DirectorySeparatorChar);

      errorProvider.SetError(tbProfileName, errorMsg);
      return string.IsNullOrEmpty(errorMsg);
    }

    bool ValidatePath(string path)
    {
      string errorMsg = string.Empty;
      if (IsPathInvalid(path))
        errorMsg = ControlsSR.OptionsProfileNewDialog_ErrorMsg_PathInvalidCharacters;
      else if (profiles.Any(profile => string.Compare(path, profile.FilePath, true) == 0))
        errorMsg = ControlsSR.OptionsProfileNewDialog_ErrorMsg_ProfilePathExist;

      errorProvider.SetError(tbeFilePath, errorMsg);
      return string.IsNullOrEmpty(errorMsg);
    }

    bool IsPathInvalid(string path)
    {
      // Starts as invalid, so every swallowed path exception leaves the result true.
      bool result = true;
      try
      {
        Path.GetFullPath(path);
        result = string.IsNullOrEmpty(Path.GetFileName(path)) || IsRelativePath(path);
      }
      catch (ArgumentException) { }
      catch (NotSupportedException) { }
      catch (PathTooLongException) { }
      catch (SecurityException ex)
      {
        throw new MessageException(ex.Message, ex);
      }
      return result;
    }

    bool IsRelativePath(string path)
    {
      if (FileIsPath(path))
        return false;

      string pathRoot = Path.GetPathRoot(path);
      // For a path rooted at the current drive, \a.xml is accepted because GetFullPath moves it
      // into defaultFolder, while \sub\a.xml counts as relative.
      if (pathRoot == Path.DirectorySeparatorChar.ToString())
        return !FileInRootDirectory(path);
      else
        return !Path.IsPathRooted(path);
    }

    bool FileInRootDirectory(string path)
    {
      return Path.GetDirectoryName(path) == Path.DirectorySeparatorChar.ToString();
    }

    bool FileIsPath(string path)
    {
      return Path.GetFileName(path) == path;
    }

    string GetPathFromProfileName(string profileName)
    {
      // For example, with defaultFolder C:\P, the name My:Profile becomes My_Profile and then
      // C:\P\My_Profile.xml.
      profileName = Path.GetInvalidFileNameChars().Aggregate(profileName, (c1, c2) => c1.Replace(c2, replaceChar));
      return GetFullPath(profileName);
    }

    string GetFullPath(string rawPath)
    {
      if (FileInRootDirectory(rawPath))
        rawPath = Path.GetFileName(rawPath);

      if (FileIsPath(rawPath))
        rawPath = Path.Combine(defaultFolder, rawPath);

      return GetProfilePathWhithExtension(rawPath);
    }

    string GetProfilePathWhithExtension(string profileName)
    {
      string extension = Path.GetExtension(profileName);
      // Any other extension is kept and .xml is appended, so a.txt becomes a.txt.xml, while a.XML
      // stays as it is.
      if (string.IsNullOrEmpty(extension) || string.Compare(extension, ".xml", true) != 0)
        profileName += ".xml";

      return profileName;
    }

    void btOk_Click(object sender, EventArgs e)
    {
      string path = ProfilePath;
      string name = ProfileName;
      // A path generated on an earlier OK counts as unfilled, so a changed name gets a fresh path.
      bool pathIsFill = !string.IsNullOrEmpty(path) && !isGeneratedPath;
      bool nameIsFill = !string.IsNullOrEmpty(name);

      if (pathIsFill || nameIsFill)
      {
        // A typed path is validated before it is expanded; if it is bad, the method stops here and
        // the error stays shown.
        if (!pathIsFill)
        {
          tbeFilePath.Text = GetPathFromProfileName(name);
          isGeneratedPath = true;
        }
        else if (pathIsFill && ValidatePath(path))
          tbeFilePath.Text = GetFullPath(path);
        else
          return;

        if (!nameIsFill)
          tbProfileName.Text = Path.GetFileNameWithoutExtension(ProfilePath);
      }

      // The non-short-circuit & runs both validations, so both editors show their errors at once.
      if (!(ValidateName(ProfileName) & ValidatePath(ProfilePath)))
        return;

      DialogResult = DialogResult.OK;
    }

    void tbeFilePath_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      using (SaveFileDialog saveFileDialog = new SaveFileDialog())
      {
        saveFileDialog.Title = ControlsSR.OptionsProfileNewDialog_saveFileDialog_Title;
        saveFileDialog.Filter = GlossaryRes.XmlFileFilter;
        saveFileDialog.RestoreDirectory = true; // restore current directory on the open file dialog is closed
        // There is no overwrite prompt; a path already used by another profile is caught by
        // ValidatePath on OK instead.
        saveFileDialog.OverwritePrompt = false;
        saveFileDialog.InitialDirectory = string.IsNullOrEmpty(ProfilePath) ? defaultFolder : ProfilePath;

        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
          tbeFilePath.Text = saveFileDialog.FileName;
          ProfilePathChanged?.Invoke(this, EventArgs.Empty);
          if (string.IsNullOrEmpty(ProfileName))
            tbProfileName.Text = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);

          tbeFilePath.SelectionStart = tbeFilePath.Text.Length;
        }
      }
    }

    void tbeFilePath_CustomDisplayText(object sender, CustomDisplayTextEventArgs e)
    {
      string path = ((string)e.Value)?.Trim();
      if (string.IsNullOrEmpty(path))
        return;

      // A path inside defaultFolder (compared ignoring case) shows only its file name.
      if (string.Compare(Path.GetDirectoryName(path), defaultFolder, true) == 0)
      {
        e.DisplayText = Path.GetFileName(path);
        return;
      }

      int size = tbeFilePath.Controls[0].Width - 4;
      int fitSize = GetTextWidth(tbeFilePath, e.DisplayText);
      if (size < fitSize)
      {
        string valueStr = e.DisplayText;
        // Binary search over the length passed to FileUtils.GetShortPath, measuring each candidate
        // against the width available in the inner text control.
        for (int first = 0, last = e.DisplayText.Length;first < last;)
        {
          int mid = (first + last) / 2;
          valueStr = FileUtils.GetShortPath(e.DisplayText, mid);
          int stringSize = GetTextWidth(tbeFilePath, valueStr);
          // When a bound already equals mid, it moves one past mid so the loop cannot stall.
          if (size < stringSize)
            last = last == mid ? mid - 1 : mid;
          else
            first = first == mid ? mid + 1 : mid;
        }
        e.DisplayText = valueStr;
      }
    }

    int GetTextWidth(ButtonEdit control, string text)
    {
      int[] positions;
      using (Graphics graphics = Graphics.FromHwnd(control.Handle))
        positions = TextUtils.GetMeasureString(graphics, text, control.Properties.Appearance.Font, control.Properties.Appearance.GetStringFormat());

      int width = 0;
      for (int i = 0; i < positions.Length; i++)
      {
        width += positions[i];
      }
      return width;
    }

    private void ToolTipController_GetActiveObjectInfo1(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e)
    {
      e.Info = null;
      // Over the inner text area, the tooltip shows the full path, since the display text may be
      // shortened or cut to a file name.
      if (tbeFilePath.Controls[0].ClientRectangle.Contains(e.ControlMousePosition))
        e.Info = new ToolTipControlInfo(tbeFilePath, ProfilePath);
    }
    #endregion Methods

    #region Dispose
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion Dispose

    #region The Component Designer generated code
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    IContainer components = null;

    /// <summary>
    /// Besides the layout, this wires the TextChanged, ButtonClick, CustomDisplayText and tooltip
    /// handlers that the logic above depends on.
    /// </summary>
    void InitializeComponent()
    {
      this.tablePanel = new System.Windows.Forms.TableLayoutPanel();
      this.lbProfileName = new DevExpress.XtraEditors.LabelControl();
      this.lbCopySettings = new DevExpress.XtraEditors.LabelControl();
      this.lbPath = new DevExpress.XtraEditors.LabelControl();
      this.tbProfileName = new DevExpress.XtraEditors.TextEdit();
      this.cbBaseProfile = new DevExpress.XtraEditors.ComboBoxEdit();
      this.tbeFilePath = new DevExpress.XtraEditors.ButtonEdit();
      this.chbActivate = new DevExpress.XtraEditors.CheckEdit();
      this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.btOk = new DevExpress.XtraEditors.SimpleButton();
      this.borderControl = new BorderControl();
      this.errorProvider = new System.Windows.Forms.ErrorProvider();
      this.tablePanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tbProfileName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbProfileName)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbeFilePath.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbeFilePath)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbActivate.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbActivate)).BeginInit();
      this.tlpButtons.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
      this.SuspendLayout();
      // 
      // tablePanel
      // 
      this.tablePanel.AutoSize = true;
      this.tablePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tablePanel.ColumnCount = 2;
      this.tablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tablePanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tablePanel.Controls.Add(this.lbProfileName, 0, 0);
      this.tablePanel.Controls.Add(this.lbCopySettings, 0, 1);
      this.tablePanel.Controls.Add(this.lbPath, 0, 2);
      this.tablePanel.Controls.Add(this.tbProfileName, 1, 0);
      this.tablePanel.Controls.Add(this.cbBaseProfile, 1, 1);
      this.tablePanel.Controls.Add(this.tbeFilePath, 1, 2);
      this.tablePanel.Controls.Add(this.chbActivate, 1, 3);
      this.tablePanel.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tablePanel.Location = new System.Drawing.Point(0, 0);
      this.tablePanel.Margin = new System.Windows.Forms.Padding(0);
      this.tablePanel.Name = "tablePanel";
      this.tablePanel.Padding = new System.Windows.Forms.Padding(12);
      this.tablePanel.RowCount = 4;
      this.tablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tablePanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tablePanel.Size = new System.Drawing.Size(354, 122);
      this.tablePanel.TabIndex = 0;
      // 
      // lbProfileName
      // 
      this.lbProfileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.lbProfileName.Location = new System.Drawing.Point(12, 15);
      this.lbProfileName.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
      this.lbProfileName.Name = "lbProfileName";
      this.lbProfileName.Size = new System.Drawing.Size(31, 13);
      this.lbProfileName.TabIndex = 0;
      this.lbProfileName.Text = "&Name:";
      // 
      // lbCopySettings
      // 
      this.lbCopySettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.lbCopySettings.Location = new System.Drawing.Point(12, 43);
      this.lbCopySettings.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
      this.lbCopySettings.Name = "lbCopySettings";
      this.lbCopySettings.Size = new System.Drawing.Size(95, 13);
      this.lbCopySettings.TabIndex = 2;
      this.lbCopySettings.Text = "Copy &settings from:";
      // 
      // lbPath
      // 
      this.lbPath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
      this.lbPath.Location = new System.Drawing.Point(12, 71);
      this.lbPath.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
      this.lbPath.Name = "lbPath";
      this.lbPath.Size = new System.Drawing.Size(45, 13);
      this.lbPath.TabIndex = 4;
      this.lbPath.Text = "File &Path:";
      // 
      // tbProfileName
      // 
      this.tbProfileName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tbProfileName.Location = new System.Drawing.Point(111, 12);
      this.tbProfileName.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.tbProfileName.Name = "tbProfileName";
      this.tbProfileName.Size = new System.Drawing.Size(231, 20);
      this.tbProfileName.TabIndex = 1;
      this.tbProfileName.TextChanged += new System.EventHandler(this.ProfileNamePath_TextChanged);
      // 
      // cbBaseProfile
      // 
      this.cbBaseProfile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.cbBaseProfile.Location = new System.Drawing.Point(111, 40);
      this.cbBaseProfile.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.cbBaseProfile.Name = "cbBaseProfile";
      this.cbBaseProfile.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
      this.cbBaseProfile.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cbBaseProfile.Size = new System.Drawing.Size(231, 20);
      this.cbBaseProfile.TabIndex = 3;
      // 
      // tbeFilePath
      // 
      this.tbeFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.tbeFilePath.Location = new System.Drawing.Point(111, 68);
      this.tbeFilePath.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.tbeFilePath.Name = "tbeFilePath";
      this.tbeFilePath.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
      this.tbeFilePath.Size = new System.Drawing.Size(231, 20);
      this.tbeFilePath.ToolTipController = new ToolTipController();
      this.tbeFilePath.ToolTipController.GetActiveObjectInfo += ToolTipController_GetActiveObjectInfo1;
      this.tbeFilePath.TabIndex = 5;
      this.tbeFilePath.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.tbeFilePath_ButtonClick);
      this.tbeFilePath.TextChanged += new System.EventHandler(this.ProfileNamePath_TextChanged);
      this.tbeFilePath.CustomDisplayText += tbeFilePath_CustomDisplayText;
      // 
      // chbActivate
      // 
      this.chbActivate.Location = new System.Drawing.Point(111, 96);
      this.chbActivate.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.chbActivate.Name = "chbActivate";
      this.chbActivate.Properties.AutoWidth = true;
      this.chbActivate.Properties.Caption = "&Set Active";
      this.chbActivate.Size = new System.Drawing.Size(71, 19);
      this.chbActivate.TabIndex = 6;
      // 
      // tlpButtons
      // 
      this.tlpButtons.AutoSize = true;
      this.tlpButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.tlpButtons.ColumnCount = 2;
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
      this.tlpButtons.Controls.Add(this.btCancel, 1, 1);
      this.tlpButtons.Controls.Add(this.btOk, 0, 1);
      this.tlpButtons.Controls.Add(this.borderControl, 0, 0);
      this.tlpButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.tlpButtons.Location = new System.Drawing.Point(0, 122);
      this.tlpButtons.Margin = new System.Windows.Forms.Padding(0, 8, 0, 0);
      this.tlpButtons.Name = "tlpButtons";
      this.tlpButtons.RowCount = 2;
      this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
      this.tlpButtons.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tlpButtons.Size = new System.Drawing.Size(354, 40);
      this.tlpButtons.TabIndex = 9;
      // 
      // btCancel
      // 
      this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btCancel.CausesValidation = false;
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(271, 9);
      this.btCancel.Margin = new System.Windows.Forms.Padding(0, 8, 8, 8);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 8;
      this.btCancel.Text = "&Cancel";
      // 
      // btOk
      // 
      this.btOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
      this.btOk.Location = new System.Drawing.Point(188, 9);
      this.btOk.Margin = new System.Windows.Forms.Padding(0, 8, 8, 8);
      this.btOk.Name = "btOk";
      this.btOk.Size = new System.Drawing.Size(75, 23);
      this.btOk.TabIndex = 7;
      this.btOk.Text = "&OK";
      this.btOk.Click += new System.EventHandler(this.btOk_Click);
      // 
      // borderControl
      // 
      this.borderControl.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right))));
      this.tlpButtons.SetColumnSpan(this.borderControl, 3);
      this.borderControl.Location = new System.Drawing.Point(0, 0);
      this.borderControl.Margin = new System.Windows.Forms.Padding(0);
      this.borderControl.Name = "borderControl";
      this.borderControl.Size = new System.Drawing.Size(354, 1);
      this.borderControl.TabIndex = 9;
      // 
      // errorProvider
      // 
      this.errorProvider.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
      this.errorProvider.ContainerControl = this;
      // 
      // OptionsProfileNewDialog
      // 
      this.AcceptButton = this.btOk;
      this.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(354, 162);
      this.Controls.Add(this.tablePanel);
      this.Controls.Add(this.tlpButtons);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "OptionsProfileNewDialog";
      this.Text = "New Profile";
      this.tablePanel.ResumeLayout(false);
      this.tablePanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tbProfileName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbProfileName)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbeFilePath.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.tbeFilePath)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbActivate.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.chbActivate)).EndInit();
      this.tlpButtons.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion The Component Designer generated code

    #region Localize
    void InitializeStrings()
    {
      this.lbProfileName.Text = UIRes.OptionsProfileNewDialog_lbProfileName_Text;
      this.lbCopySettings.Text = UIRes.OptionsProfileNewDialog_lbCopySettings_Text;
      this.lbPath.Text = UIRes.OptionsProfileNewDialog_lbPath_Text;
      this.btOk.Text = UIRes.OptionsProfileNewDialog_btOk_Text;
      this.btCancel.Text = UIRes.OptionsProfileNewDialog_btCancel_Text;
      this.Text = UIRes.OptionsProfileNewDialog_this_Text;
      this.chbActivate.Properties.Caption = UIRes.OptionsProfileNewDialog_chbActivate_Properties_Caption;
    }
    #endregion Localize
    private TableLayoutPanel tablePanel;
    private LabelControl lbProfileName;
    private LabelControl lbCopySettings;
    private LabelControl lbPath;
    private TextEdit tbProfileName;
    private ComboBoxEdit cbBaseProfile;
    private BorderControl borderControl;
    private ButtonEdit tbeFilePath;
    private ErrorProvider errorProvider;
    private SimpleButton btOk;
    private SimpleButton btCancel;
    private TableLayoutPanel tlpButtons;
    private CheckEdit chbActivate;
  }
}
