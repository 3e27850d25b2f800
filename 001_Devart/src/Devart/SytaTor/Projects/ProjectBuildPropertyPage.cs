/*
 * Edits the build settings of one project configuration on a WinForms page. LoadControls copies
 * the configuration's output type, paths and flags into the controls. After that, every control
 * change runs OnPropertyChanged, which writes all controls back into the same configuration object
 * and then notifies the base page. The loading flag set by LoadControls stops the change events
 * raised while the controls are being filled from writing half-loaded values back. Each edit to
 * either text box is checked, and a rejected value is replaced with the one still stored in the
 * configuration.
 */
using System;
using System.Data.Common;
using System.Drawing;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

using Microsoft.Win32;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.CommonRes;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The type argument only fixes which ProjectConfiguration type LoadControls casts to; a
  /// configuration of any other type fails that cast.
  /// </summary>
  public class ProjectBuildPropertyPage<TServerInformation> : ProjectPropertyPage
    where TServerInformation : IServerInformation, new()
  {
    // GUI elements

    // common
    protected Label lbBuildOutputPath;
    protected Button btBrowseOutput;
    protected RadioButton rbSingleFile;
    protected RadioButton rbBatch;
    protected CheckBox chkRecreateObjects;
    protected Label lbTargetName;

    // for batch
    protected Panel pnlBatchOptions;
    protected RadioButton rbBatchOnly;
    protected RadioButton rbKeepFolders;
    protected RadioButton rbOneFolder;
    protected TextBox edBuildOutputPath;
    protected TextBox edTargetName;

    // for single file
    protected Panel pnlSingeFileOptions;
    protected CheckBox chkFullPaths;
    protected CheckBox chkRegions;
    protected CheckBox chkKeepOriginalObjects;
    protected CheckBox chkCheckReferences;
    protected Devart.Shell.Controls.LineControl lbDelim1;
    protected Label lbErrors;
    protected Devart.Shell.Controls.LineControl lbDelim2;
    protected Label lbOutput;
    protected CheckBox chkIgnoreErrors;

    private System.ComponentModel.Container components = null;

    /// <summary>
    /// Null until LoadControls runs. OnPropertyChanged and both text handlers dereference it, so
    /// LoadControls must run before the user edits the page.
    /// </summary>
    ProjectConfiguration<TServerInformation> configuration;
    public ProjectBuildPropertyPage()
      : base()
    {
      // InitializeStrings must follow InitializeComponent so that the ProviderRes strings replace
      // the literal captions the designer code assigns.
      InitializeComponent();
      InitializeStrings();
      helpKeyword = Utils.DbHelpKeywords.ProjectBuildPage;
      btBrowseOutput.Text = "...";
    }

    #region Overloaded methods and properties
    /// <summary>
    /// Assigning Checked and Text here raises the handlers below. With loading set,
    /// OnPropertyChanged leaves the configuration alone and rbBatch_CheckedChanged picks no default
    /// sub-option.
    /// </summary>
    public override void LoadControls(IProjectConfiguration configuration)
    {
      this.loading = true;
      this.configuration = (ProjectConfiguration<TServerInformation>)configuration;

      // The text handlers still validate while loading; a stored value they reject shows an error,
      // and the same stored text is put back.
      edBuildOutputPath.Text = this.configuration.OutputPath;
      edTargetName.Text = this.configuration.TargetName;

      // pnlBatchOptions is not set here. rbSingleFile_CheckedChanged updates it whenever this
      // assignment changes rbSingleFile's value. For a SingleFile configuration, none of the three
      // batch sub-options ends up checked.
      rbSingleFile.Checked = (this.configuration.OutputType == OutputType.SingleFile);
      rbBatch.Checked = !rbSingleFile.Checked;
      chkRegions.Checked = this.configuration.Regions;
      chkFullPaths.Checked = this.configuration.FullPaths;
      chkRegions.Enabled = rbSingleFile.Checked;
      chkFullPaths.Enabled = rbSingleFile.Checked;
      rbKeepFolders.Checked = this.configuration.OutputType == OutputType.BatchKeepFolders;
      rbOneFolder.Checked = (this.configuration.OutputType == OutputType.BatchOneFolder);
      rbBatchOnly.Checked = this.configuration.OutputType == OutputType.BatchOnly;

      chkRecreateObjects.Checked = this.configuration.RecreateObjects;
      chkKeepOriginalObjects.Checked = this.configuration.KeepOriginalObjects;
      chkCheckReferences.Checked = this.configuration.CheckReferences;
      chkIgnoreErrors.Checked = this.configuration.IgnoreErrors;
      chkRecreateObjects.Enabled = !chkKeepOriginalObjects.Checked;

      this.loading = false;
    }

    /// <summary>
    /// Cleans up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
          components.Dispose();
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Protected properties
    protected ProjectConfiguration<TServerInformation> Configuration
    {
      get { return this.configuration; }
    }
    #endregion

    #region Component Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.chkRecreateObjects = new System.Windows.Forms.CheckBox();
      this.lbBuildOutputPath = new System.Windows.Forms.Label();
      this.btBrowseOutput = new System.Windows.Forms.Button();
      this.rbSingleFile = new System.Windows.Forms.RadioButton();
      this.rbBatch = new System.Windows.Forms.RadioButton();
      this.lbTargetName = new System.Windows.Forms.Label();
      this.pnlBatchOptions = new System.Windows.Forms.Panel();
      this.rbBatchOnly = new System.Windows.Forms.RadioButton();
      this.rbKeepFolders = new System.Windows.Forms.RadioButton();
      this.rbOneFolder = new System.Windows.Forms.RadioButton();
      this.edBuildOutputPath = new System.Windows.Forms.TextBox();
      this.edTargetName = new System.Windows.Forms.TextBox();
      this.pnlSingeFileOptions = new System.Windows.Forms.Panel();
      this.chkFullPaths = new CheckBox();
      this.chkRegions = new System.Windows.Forms.CheckBox();
      this.chkKeepOriginalObjects = new CheckBox();
      this.chkCheckReferences = new CheckBox();
      this.lbDelim1 = new Devart.Shell.Controls.LineControl();
      this.lbErrors = new System.Windows.Forms.Label();
      this.lbDelim2 = new Devart.Shell.Controls.LineControl();
      this.lbOutput = new System.Windows.Forms.Label();
      this.chkIgnoreErrors = new CheckBox();
      this.pnlBatchOptions.SuspendLayout();
      this.pnlSingeFileOptions.SuspendLayout();
      this.SuspendLayout();
      // 
      // chkRecreateObjects
      // 
      this.chkRecreateObjects.AutoSize = true;
      this.chkRecreateObjects.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkRecreateObjects.Location = new System.Drawing.Point(16, 193);
      this.chkRecreateObjects.Name = "chkRecreateObjects";
      this.chkRecreateObjects.Size = new System.Drawing.Size(25, 5);
      this.chkRecreateObjects.TabIndex = 170;
      this.chkRecreateObjects.CheckedChanged += new EventHandler(chkRecreateObjects_CheckedChanged);
      // 
      // lbBuildOutputPath
      // 
      this.lbBuildOutputPath.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbBuildOutputPath.Location = new System.Drawing.Point(16, 117);
      this.lbBuildOutputPath.Name = "lbBuildOutputPath";
      this.lbBuildOutputPath.Size = new System.Drawing.Size(179, 23);
      this.lbBuildOutputPath.TabIndex = 110;
      // 
      // btBrowseOutput
      // 
      this.btBrowseOutput.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btBrowseOutput.Location = new System.Drawing.Point(447, 113);
      this.btBrowseOutput.Name = "btBrowseOutput";
      this.btBrowseOutput.Size = new System.Drawing.Size(25, 21);
      this.btBrowseOutput.TabIndex = 130;
      this.btBrowseOutput.Click += new EventHandler(btBrowseOutput_Click);
      // 
      // rbSingleFile
      // 
      this.rbSingleFile.AutoSize = true;
      this.rbSingleFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbSingleFile.Location = new System.Drawing.Point(16, 217);
      this.rbSingleFile.Name = "rbSingleFile";
      this.rbSingleFile.Size = new System.Drawing.Size(24, 5);
      this.rbSingleFile.TabIndex = 180;
      this.rbSingleFile.TabStop = true;
      this.rbSingleFile.CheckedChanged += new System.EventHandler(this.rbSingleFile_CheckedChanged);
      // 
      // rbBatch
      // 
      this.rbBatch.AutoSize = true;
      this.rbBatch.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbBatch.Location = new System.Drawing.Point(16, 289);
      this.rbBatch.Name = "rbBatch";
      this.rbBatch.Size = new System.Drawing.Size(24, 5);
      this.rbBatch.TabIndex = 200;
      this.rbBatch.TabStop = true;
      this.rbBatch.CheckedChanged += new System.EventHandler(rbBatch_CheckedChanged);
      // 
      // lbTargetName
      // 
      this.lbTargetName.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbTargetName.Location = new System.Drawing.Point(16, 149);
      this.lbTargetName.Name = "lbTargetName";
      this.lbTargetName.Size = new System.Drawing.Size(224, 23);
      this.lbTargetName.TabIndex = 140;
      // 
      // pnlBatchOptions
      // 
      this.pnlBatchOptions.Controls.Add(this.rbBatchOnly);
      this.pnlBatchOptions.Controls.Add(this.rbKeepFolders);
      this.pnlBatchOptions.Controls.Add(this.rbOneFolder);
      this.pnlBatchOptions.Location = new System.Drawing.Point(24, 313);
      this.pnlBatchOptions.Name = "pnlBatchOptions";
      this.pnlBatchOptions.Size = new System.Drawing.Size(352, 80);
      this.pnlBatchOptions.TabIndex = 210;
      this.pnlBatchOptions.TabStop = true;
      // 
      // rbBatchOnly
      // 
      this.rbBatchOnly.AutoSize = true;
      this.rbBatchOnly.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbBatchOnly.Location = new System.Drawing.Point(9, 50);
      this.rbBatchOnly.Name = "rbBatchOnly";
      this.rbBatchOnly.Size = new System.Drawing.Size(24, 5);
      this.rbBatchOnly.TabIndex = 3;
      this.rbBatchOnly.TabStop = true;
      this.rbBatchOnly.CheckedChanged += new EventHandler(rbBatchOnly_CheckedChanged);
      // 
      // rbKeepFolders
      // 
      this.rbKeepFolders.AutoSize = true;
      this.rbKeepFolders.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbKeepFolders.Location = new System.Drawing.Point(9, 26);
      this.rbKeepFolders.Name = "rbKeepFolders";
      this.rbKeepFolders.Size = new System.Drawing.Size(24, 5);
      this.rbKeepFolders.TabIndex = 2;
      this.rbKeepFolders.TabStop = true;
      this.rbKeepFolders.CheckedChanged += new EventHandler(rbKeepFolders_CheckedChanged);
      // 
      // rbOneFolder
      // 
      this.rbOneFolder.AutoSize = true;
      this.rbOneFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.rbOneFolder.Location = new System.Drawing.Point(9, 2);
      this.rbOneFolder.Name = "rbOneFolder";
      this.rbOneFolder.Size = new System.Drawing.Size(24, 5);
      this.rbOneFolder.TabIndex = 1;
      this.rbOneFolder.TabStop = true;
      this.rbOneFolder.CheckedChanged += new EventHandler(rbOneFolder_CheckedChanged);
      // 
      // edBuildOutputPath
      // 
      this.edBuildOutputPath.Location = new System.Drawing.Point(159, 114);
      this.edBuildOutputPath.Name = "edBuildOutputPath";
      this.edBuildOutputPath.Size = new System.Drawing.Size(283, 21);
      this.edBuildOutputPath.TabIndex = 120;
      this.edBuildOutputPath.TextChanged += new EventHandler(edBuildOutputPath_TextChanged);
      // 
      // edTargetName
      // 
      this.edTargetName.Location = new System.Drawing.Point(159, 145);
      this.edTargetName.Name = "edTargetName";
      this.edTargetName.Size = new System.Drawing.Size(200, 21);
      this.edTargetName.TabIndex = 150;
      this.edTargetName.TextChanged += new EventHandler(edTargetName_TextChanged);
      // 
      // pnlSingeFileOptions
      // 
      this.pnlSingeFileOptions.Controls.Add(this.chkFullPaths);
      this.pnlSingeFileOptions.Controls.Add(this.chkRegions);
      this.pnlSingeFileOptions.Location = new System.Drawing.Point(24, 241);
      this.pnlSingeFileOptions.Name = "pnlSingeFileOptions";
      this.pnlSingeFileOptions.Size = new System.Drawing.Size(384, 50);
      this.pnlSingeFileOptions.TabIndex = 190;
      // 
      // chkFullPaths
      // 
      this.chkFullPaths.AutoSize = true;
      this.chkFullPaths.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkFullPaths.Location = new System.Drawing.Point(8, 26);
      this.chkFullPaths.Name = "chkFullPaths";
      this.chkFullPaths.Size = new System.Drawing.Size(25, 5);
      this.chkFullPaths.TabIndex = 13;
      this.chkFullPaths.CheckedChanged += new System.EventHandler(chkFullPaths_CheckedChanged);
      // 
      // chkRegions
      // 
      this.chkRegions.AutoSize = true;
      this.chkRegions.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkRegions.Location = new System.Drawing.Point(8, 2);
      this.chkRegions.Name = "chkRegions";
      this.chkRegions.Size = new System.Drawing.Size(25, 5);
      this.chkRegions.TabIndex = 12;
      this.chkRegions.CheckedChanged += new System.EventHandler(this.chkRegions_CheckedChanged);
      // 
      // chkKeepOriginalObjects
      // 
      this.chkKeepOriginalObjects.AutoSize = true;
      this.chkKeepOriginalObjects.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkKeepOriginalObjects.Location = new System.Drawing.Point(16, 169);
      this.chkKeepOriginalObjects.Name = "chkKeepOriginalObjects";
      this.chkKeepOriginalObjects.Size = new System.Drawing.Size(25, 5);
      this.chkKeepOriginalObjects.TabIndex = 160;
      this.chkKeepOriginalObjects.CheckedChanged += new EventHandler(chkKeepOriginalObjects_CheckedChanged);
      // 
      // chkCheckReferences
      // 
      this.chkCheckReferences.AutoSize = true;
      this.chkCheckReferences.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkCheckReferences.Location = new System.Drawing.Point(16, 35);
      this.chkCheckReferences.Name = "chkCheckReferences";
      this.chkCheckReferences.Size = new System.Drawing.Size(25, 5);
      this.chkCheckReferences.TabIndex = 70;
      this.chkCheckReferences.CheckedChanged += new EventHandler(chkCheckReferences_CheckedChanged);
      // 
      // lbDelim1
      // 
      this.lbDelim1.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right));
      this.lbDelim1.Location = new System.Drawing.Point(120, 24);
      this.lbDelim1.Name = "lbDelim1";
      this.lbDelim1.Size = new System.Drawing.Size(350, 2);
      // 
      // lbErrors
      // 
      this.lbErrors.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbErrors.Location = new System.Drawing.Point(16, 16);
      this.lbErrors.Name = "lbErrors";
      this.lbErrors.Size = new System.Drawing.Size(120, 23);
      this.lbErrors.TabIndex = 1000;
      // 
      // lbDelim2
      // 
      this.lbDelim2.Anchor = (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
        | System.Windows.Forms.AnchorStyles.Right));
      this.lbDelim2.Location = new System.Drawing.Point(64, 98);
      this.lbDelim2.Name = "lbDelim2";
      this.lbDelim2.Size = new System.Drawing.Size(407, 2);
      // 
      // lbOutput
      // 
      this.lbOutput.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.lbOutput.Location = new System.Drawing.Point(16, 90);
      this.lbOutput.AutoSize = true;
      this.lbOutput.Name = "lbOutput";
      this.lbOutput.Size = new System.Drawing.Size(100, 23);
      this.lbOutput.TabIndex = 1002;
      // 
      // chkIgnoreErrors
      // 
      this.chkIgnoreErrors.AutoSize = true;
      this.chkIgnoreErrors.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.chkIgnoreErrors.Location = new System.Drawing.Point(16, 57);
      this.chkIgnoreErrors.Name = "chkIgnoreErrors";
      this.chkIgnoreErrors.Size = new System.Drawing.Size(25, 5);
      this.chkIgnoreErrors.TabIndex = 80;
      this.chkIgnoreErrors.CheckedChanged += new EventHandler(chkIgnoreErrors_CheckedChanged);
      this.chkRecreateObjects.Text = "&Re-create objects";
      this.lbBuildOutputPath.Text = "Build &output path:";
      this.rbSingleFile.Text = "&Generate single SQL file";
      this.rbBatch.Text = "Generate batch script fi&le";
      this.lbTargetName.Text = "Target file &name:";
      this.rbBatchOnly.Text = "Onl&y create batch file with absolute paths";
      this.rbKeepFolders.Text = "Generate relative paths and &keep project folders";
      this.rbOneFolder.Text = "&Place all project files into one folder";
      this.chkFullPaths.Text = "Write full path in co&mments";
      this.chkRegions.Text = "Incl&ude file contents into region";
      this.chkKeepOriginalObjects.Text = "Keep origin&al objects scripts";
      this.chkCheckReferences.Text = "Check r&eferences";
      this.lbErrors.Text = "Source validation";
      this.lbOutput.Text = "Output";
      this.chkIgnoreErrors.Text = "Ignore error&s";
      // 
      // ProjectBuildPropertyPage
      // 
      this.AutoScroll = true;
      this.AutoScrollMinSize = new System.Drawing.Size(448, 368);
      this.Controls.Add(this.chkIgnoreErrors);
      this.Controls.Add(this.lbDelim1);
      this.Controls.Add(this.lbDelim2);
      this.Controls.Add(this.chkCheckReferences);
      this.Controls.Add(this.lbErrors);
      this.Controls.Add(this.lbOutput);
      this.Controls.Add(this.chkKeepOriginalObjects);
      this.Controls.Add(this.pnlSingeFileOptions);
      this.Controls.Add(this.edTargetName);
      this.Controls.Add(this.edBuildOutputPath);
      this.Controls.Add(this.pnlBatchOptions);
      this.Controls.Add(this.lbTargetName);
      this.Controls.Add(this.rbBatch);
      this.Controls.Add(this.rbSingleFile);
      this.Controls.Add(this.btBrowseOutput);
      this.Controls.Add(this.lbBuildOutputPath);
      this.Controls.Add(this.chkRecreateObjects);
      this.Name = "ProjectBuildPropertyPage";
      this.Size = new System.Drawing.Size(519, 417);
      this.pnlBatchOptions.ResumeLayout(false);
      this.pnlBatchOptions.PerformLayout();
      this.pnlSingeFileOptions.ResumeLayout(false);
      this.pnlSingeFileOptions.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private void InitializeStrings()
    {
      chkRecreateObjects.Text = ProviderRes.ProjectBuildPropertyPage_chkRecreateObjects_Text;
      lbBuildOutputPath.Text = ProviderRes.ProjectBuildPropertyPage_lbBuildOutputPath_Text;
      rbSingleFile.Text = ProviderRes.ProjectBuildPropertyPage_rbSingleFile_Text;
      rbBatch.Text = ProviderRes.ProjectBuildPropertyPage_rbBatch_Text;
      lbTargetName.Text = ProviderRes.ProjectBuildPropertyPage_lbTargetName_Text;
      rbBatchOnly.Text = ProviderRes.ProjectBuildPropertyPage_rbBatchOnly_Text;
      rbKeepFolders.Text = ProviderRes.ProjectBuildPropertyPage_rbKeepFolders_Text;
      rbOneFolder.Text = ProviderRes.ProjectBuildPropertyPage_rbOneFolder_Text;
      chkFullPaths.Text = ProviderRes.ProjectBuildPropertyPage_chkFullPaths_Text;
      chkRegions.Text = ProviderRes.ProjectBuildPropertyPage_chkRegions_Text;
      chkKeepOriginalObjects.Text = ProviderRes.ProjectBuildPropertyPage_chkKeepOriginalObjects_Text;
      chkCheckReferences.Text = ProviderRes.ProjectBuildPropertyPage_chkCheckReferences_Text;
      lbErrors.Text = ProviderRes.ProjectBuildPropertyPage_lbErrors_Text;
      lbOutput.Text = ProviderRes.ProjectBuildPropertyPage_lbOutput_Text;
      chkIgnoreErrors.Text = ProviderRes.ProjectBuildPropertyPage_chkIgnoreErrors_Text;
    }   

    /// <summary>
    /// Writes every control back, not only the one that changed, so any handler can call this after
    /// any edit. If neither single file nor any batch option is checked, OutputType keeps its
    /// previous value.
    /// </summary>
    protected override void OnPropertyChanged()
    {
      if (!this.loading)
      {
        // Setting data
        if (rbSingleFile.Checked)
          configuration.OutputType = OutputType.SingleFile;
        else if (rbKeepFolders.Checked)
          configuration.OutputType = OutputType.BatchKeepFolders;
        else if (rbOneFolder.Checked)
          configuration.OutputType = OutputType.BatchOneFolder;
        else if (rbBatchOnly.Checked)
          configuration.OutputType = OutputType.BatchOnly;

        // RecreateObjects is stored even while its box is disabled because KeepOriginalObjects is
        // checked.
        configuration.RecreateObjects = chkRecreateObjects.Checked;
        configuration.KeepOriginalObjects = chkKeepOriginalObjects.Checked;
        configuration.Regions = chkRegions.Checked;
        configuration.FullPaths = chkFullPaths.Checked;
        configuration.TargetName = edTargetName.Text;
        configuration.OutputPath = edBuildOutputPath.Text;
        configuration.CheckReferences = chkCheckReferences.Checked;
        configuration.IgnoreErrors = chkIgnoreErrors.Checked;
      }

      // The base notification runs even while loading; only the copy into the configuration is
      // skipped.
      base.OnPropertyChanged();
    }


    #region Event Handlers
    /// <summary>
    /// Fires in both directions, because checking rbBatch unchecks this sibling. Single file
    /// disables the batch sub-options and enables the region and full-path boxes; batch reverses
    /// this.
    /// </summary>
    private void rbSingleFile_CheckedChanged(object sender, System.EventArgs e)
    {
      pnlBatchOptions.Enabled = !rbSingleFile.Checked;
      chkRegions.Enabled = rbSingleFile.Checked;
      chkFullPaths.Enabled = rbSingleFile.Checked;
      
      OnPropertyChanged();
    }

    /// <summary>
    /// Setting the text raises edBuildOutputPath_TextChanged, so a picked folder goes through the
    /// same checks as a typed one. Cancelling leaves the path untouched.
    /// </summary>
    private void btBrowseOutput_Click(object sender, System.EventArgs e)
    {
      using (FolderBrowserDialog dlg = new FolderBrowserDialog())
      {
        dlg.Description = SR.BrowseOuput;
        dlg.ShowNewFolderButton = true;
        if (dlg.ShowDialog(ServiceManager.MainWindow) == DialogResult.OK)
        {
          edBuildOutputPath.Text = dlg.SelectedPath;
        }
      }
    }

    private void chkRecreateObjects_CheckedChanged(object sender, System.EventArgs e)
    {
      OnPropertyChanged();
    }

    private void rbOneFolder_CheckedChanged(object sender, EventArgs e)
    {
      OnPropertyChanged();
    }

    private void rbKeepFolders_CheckedChanged(object sender, EventArgs e)
    {
      OnPropertyChanged();
    }

    private void rbBatchOnly_CheckedChanged(object sender, EventArgs e)
    {
      OnPropertyChanged();
    }

    /// <summary>
    /// Each keystroke is checked. Any invalid file-name character shows an error and restores the
    /// stored TargetName, which raises this handler again with that stored value.
    /// </summary>
    private void edTargetName_TextChanged(object sender, EventArgs e)
    {
      bool invalid = edTargetName.Text.IndexOfAny(FileUtils.GetInvalidFileChars()) >= 0;
      if (invalid)
      {
        ServiceManager.Messages.ShowError(ServiceManager.MainWindow,
          String.Format(DbErrorsRes.FileNameHasInvalidCharacters, FileUtils.GetInvalidCharsString(false)));
        edTargetName.Text = configuration.TargetName;
      }
      else
        OnPropertyChanged();
    }

    private void chkFullPaths_CheckedChanged(object sender, EventArgs e)
    {
      OnPropertyChanged();
    }

    private void chkRegions_CheckedChanged(object sender, System.EventArgs e)
    {
      OnPropertyChanged();
    }

    /// <summary>
    /// Choosing batch when no sub-option is checked, for example after loading a SingleFile
    /// configuration, selects rbOneFolder; that button's handler then saves the settings.
    /// </summary>
    private void rbBatch_CheckedChanged(object sender, EventArgs e)
    {
      if (!loading && !rbBatchOnly.Checked && !rbKeepFolders.Checked &&  !rbOneFolder.Checked)
        rbOneFolder.Checked = true;
    }

    private void chkCheckReferences_CheckedChanged(object sender, EventArgs e)
    {
      OnPropertyChanged();
    }

    private void chkIgnoreErrors_CheckedChanged(object sender, EventArgs e)
    {
      OnPropertyChanged();
    }

    /// <summary>
    /// Recreate stays disabled while original object scripts are kept.
    /// </summary>
    private void chkKeepOriginalObjects_CheckedChanged(object sender, EventArgs e)
    {
      chkRecreateObjects.Enabled = !chkKeepOriginalObjects.Checked;
      OnPropertyChanged();
    }

    /// <summary>
    /// The entry is resolved against the project file's folder, so a relative path is tested as the
    /// absolute folder it names. An empty entry is accepted unchanged.
    /// </summary>
    private void edBuildOutputPath_TextChanged(object sender, EventArgs e)
    {
      string dir = Path.GetDirectoryName(this.configuration.Project.ProjectPath);
      string basedir = edBuildOutputPath.Text;
      if (basedir != String.Empty)
        basedir = FileUtils.EvaluateAbsolutePath(dir, basedir);

      // The array grows by three and '?' and '*' fill the last two slots, so wildcards are
      // rejected along with the system's invalid path characters.
      char[] invalidChars = Path.GetInvalidPathChars();
      Array.Resize(ref invalidChars, invalidChars.Length + 3);
      invalidChars[invalidChars.Length - 1] = '?';
      invalidChars[invalidChars.Length - 2] = '*';
      bool valid = false;
      if (string.IsNullOrEmpty(basedir))
      {
        valid = true;
      }
      else if (basedir.IndexOfAny(invalidChars) >= 0)
      {
        ServiceManager.Messages.ShowError(ServiceManager.MainWindow, DbErrorsRes.InvalidOutputPath);
      }
      else
      {
        // A trailing separator is dropped so the string can equal DirectoryInfo.FullName below;
        // for example, C:\out\ becomes C:\out. A root such as C:\ keeps its separator because
        // GetPathRoot returns the whole string.
        if (basedir[basedir.Length - 1] == Path.DirectorySeparatorChar || basedir[basedir.Length - 1] == Path.AltDirectorySeparatorChar)
        {
          if (Path.GetPathRoot(basedir) != basedir)
            basedir = basedir.Substring(0, basedir.Length - 1);
        }
        // Walks from the project folder up to the drive root. If the output path equals any of
        // these folders, it is refused; for example, with the project in C:\a\b, both C:\a\b and
        // C:\a are rejected. The comparison ignores letter case where Windows file names do.
        DirectoryInfo cur = new DirectoryInfo(dir);
        StringComparison comparison = Environment.OSVersion.Platform == PlatformID.Win32NT ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
        
        for (; cur != null; cur = cur.Parent)
        {
          if (String.Equals(cur.FullName, basedir, comparison))
          {
            ServiceManager.Messages.ShowError(ServiceManager.MainWindow, DbErrorsRes.CannotBuildToProjectDirectory);
            break;
          }
        }

        // cur is null only when the walk found no match, so a subfolder of the project folder such
        // as C:\a\b\bin is accepted.
        if (cur == null)
        {
          valid = true;
        }
      }

      // A rejected path restores the stored OutputPath, which raises this handler again. Only
      // valid paths reach the configuration.
      if (!valid)
      {
        edBuildOutputPath.Text = configuration.OutputPath;
      }
      else
        OnPropertyChanged();
    }
    #endregion
  }
}
