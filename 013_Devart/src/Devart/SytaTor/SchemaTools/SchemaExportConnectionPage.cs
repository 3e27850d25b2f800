/*
 * A wizard page that gathers the schema export settings: connection, database, output folder and
 * file name, a timestamp option, auto-deletion of old files, and ZIP compression with optional
 * encryption. LoadStateInternal fills the controls from the SchemaExportWizard, and SaveState
 * copies them back. Event handlers push some values to the wizard right away, such as the
 * connection, destination folder and file name. Three flags track whether file-name changes come
 * from the user or from code, so that a database change rewrites the file name only until the user
 * edits the name or the path. The file extension is kept as the caption of edFileName's first
 * button, and SetExtension recomputes it from the compression and timestamp checkboxes.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Wizards;
using Devart.SytaTor.SchemaCompare;
using Devart.Shell.Common.Utils;
using Ionic.Zip;
using Ionic.Zlib;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Devart.SytaTor.Interfaces;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.Shell.Common.UI;
using Devart.Shell.UI;
using Devart.Shell.Wizards;
using Devart.SytaTor.Scripting.Export;
using Devart.SytaTor.Scripting;
using Devart.Windows.Forms.XtraEditors;

namespace Devart.SytaTor.SchemaTools
{
  public class SchemaExportConnectionPage : WizardPage
  {
    /// <summary>
    /// Disposed in Dispose when not null; InitializeComponent does not assign it.
    /// </summary>
    private System.ComponentModel.Container components = (System.ComponentModel.Container) null;
    private ConnectionComboBox cbConnection;
    private DatabaseComboBox cbDatabase;
    private ButtonEdit edFileName;
    private LabelControl lbConnection;
    private LabelControl lbDatabase;
    private LabelControl lbPath;
    private LabelControl lbFileName;
    private ButtonEdit edPath;
    private LabelControl lbAutodelete;
    private CheckEdit ckAutodelete;
    private LabelControl lbFilesOlder;
    private LabelControl lbQuantityMore;
    private LabelControl lbDays;
    private SpinEdit edQuantityMore;
    private SpinEdit edOlderThan;
    private LabelControl lbCompression;
    private CheckEdit ckCompression;
    private LabelControl lbCompressionLevel;
    private MemoPopupEdit edCompressionComment;
    private LabelControl lbCompressionComment;
    private ComboBoxEdit cbCompressionLevel;
    private CheckEdit chkAppendTimestamp;
    private TableLayoutPanel tableLayoutPanel;
    private TableLayoutPanel tlpGroup;
    private TableLayoutPanel tlpAutoDelete;
    private ComboBoxEdit cbEncoding;
    private LabelControl lbEncryptType;
    private LabelControl lbPassword;
    private DPasswordEdit edPassword;
    private TableLayoutPanel tlpZip;
    /// <summary>
    /// Set in LoadStateInternal, first from the wizard's registry folder and then from the wizard's
    /// FileName or the documents directory; it is passed to GetFileName.
    /// </summary>
    private string dirPath;
    /// <summary>
    /// Re-entry guard for cbConnection_SelectedIndexChanged while it pushes the connection to the
    /// wizard.
    /// </summary>
    private bool isConnectionLoading;
    /// <summary>
    /// Becomes true when the user edits the file name or path, through AutoUrlSetCheck; while true,
    /// database changes no longer regenerate the file name, and SaveState clears the wizard's
    /// AutoName.
    /// </summary>
    private bool autoFileName;
    /// <summary>
    /// True while code itself writes edFileName, so that AutoUrlSetCheck does not treat the
    /// resulting TextChanged as a user edit.
    /// </summary>
    private bool isAutoUrlChangeInProgress;
    private LoadProjectControl loadProjectControl;
    private SchemaExportWizard m_Wizard;
    /// <summary>
    /// The wizard caption captured at construction; SetSchemeLabelText appends the database name to
    /// it.
    /// </summary>
    private string fileNameEnd;
    /// <summary>
    /// Parallel to the items of cbCompressionLevel: combo index i maps to CompLevels[i]. For
    /// example, index 2 ("Fast") maps to Level3.
    /// </summary>
    private CompressionLevel[] CompLevels;
    private readonly int INVALID_NAME_CHAR;
    protected string exportFolderBrowseDescription;

    /// <summary>
    /// A combo item that pairs a ZIP encryption algorithm with its display text; ToString supplies
    /// the text shown in cbEncoding, and GetEncryptionType finds an item by its code.
    /// </summary>
    private class EncryptionType
    {
      private readonly EncryptionAlgorithm m_code;
      private string m_description;

      public EncryptionType(EncryptionAlgorithm code, string description)
      {
        this.m_code = code;
        this.m_description = description;
      }

      public EncryptionAlgorithm GetCode()
      {
        return this.m_code;
      }

      public override string ToString()
      {
        return this.m_description;
      }
    }

    public SchemaExportConnectionPage(IWizard wizard)
      : base(wizard)
    {
      this.InitializeComponent();
      this.InitializeLanguage();
      // The cast throws if the page is hosted by any other wizard type.
      this.m_Wizard = (SchemaExportWizard) wizard;
      this.ActiveControl = (Control) this.edFileName;
      this.cbConnection.Provider = this.m_Wizard.Provider;
      this.cbDatabase.Presenter = this.m_Wizard.DatabaseComboBoxPresenter;
      // lbDatabase.Text is assigned again below from GetSchemaLabelText, so that later value is
      // the one that remains.
      if (wizard.IsPropertySupported("Database"))
        this.lbDatabase.Text = (string) wizard.GetProperty("Database");
      // The timestamp checkbox is shown only when the wizard both supports this property and sets
      // it to true.
      this.chkAppendTimestamp.Visible = wizard.IsPropertySupported("WizardPropertyAllowAppendTimestamp") && (bool) wizard.GetProperty("WizardPropertyAllowAppendTimestamp");
      this.cbConnection.TabIndex = 2;
      this.cbDatabase.TabIndex = 4;
      this.cbDatabase.SelectedIndexChanged += new EventHandler(this.cbDatabase_SelectedIndexChanged);
      // "None" comes first, and GetEncryptionType falls back to index 0.
      this.cbEncoding.Properties.Items.AddRange(new object[3]
      {
        (object) new SchemaExportConnectionPage.EncryptionType(EncryptionAlgorithm.None, "None"),
        (object) new SchemaExportConnectionPage.EncryptionType(EncryptionAlgorithm.WinZipAes128, "AES128"),
        (object) new SchemaExportConnectionPage.EncryptionType(EncryptionAlgorithm.WinZipAes256, "AES256")
      });
      this.cbCompressionLevel.Properties.Items.AddRange(new object[6]
      {
        (object) Devart.SytaTor.SR.CompressionLevelNone,
        (object) Devart.SytaTor.SR.CompressionLevelBestSpeed,
        (object) Devart.SytaTor.SR.CompressionLevelFast,
        (object) Devart.SytaTor.SR.CompressionLevelDefault,
        (object) Devart.SytaTor.SR.CompressionLevelGood,
        (object) Devart.SytaTor.SR.CompressionLevelMaximum
      });
      // Index 3 matches CompLevels[3] (Default), which is also the fallback in
      // GetCompressionLevelIndex.
      this.cbCompressionLevel.SelectedIndex = 3;
      this.CompLevels = new CompressionLevel[6]
      {
        CompressionLevel.None,
        CompressionLevel.BestSpeed,
        CompressionLevel.Level3,
        CompressionLevel.Default,
        CompressionLevel.Level7,
        CompressionLevel.BestCompression
      };
      // The caption of the first button holds the file extension; SetExtension rewrites it, and
      // Browse and SaveState read it.
      this.edFileName.Properties.Buttons[0].Caption = ".sql";
      this.lbDatabase.Text = this.m_Wizard.GetSchemaLabelText();
      // Both start disabled. chkAppendTimestamp_CheckedChanged enables the checkbox, and
      // ckAutodelete_CheckedChanged enables the panel.
      this.tlpAutoDelete.Enabled = ((this.ckAutodelete.Enabled = false));
      this.tlpZip.Enabled = false;
      // Removed again in Dispose, so the wizard stops holding a reference to this page.
      this.m_Wizard.TemplateSaved += new EventHandler(this.TemplateSaved);
      this.loadProjectControl.LoadTemplate += new LoadProjectControl.LoadMethod(this.m_Wizard.LoadTemplate);
      this.loadProjectControl.SelectTemplate += new LoadProjectControl.SelectMethod(this.SelectTemplate);
      this.exportFolderBrowseDescription = Devart.SytaTor.ProviderSR.SchemaExportFolderBrowseDescription;
      // Captured before SetSchemeLabelText first changes the caption.
      this.fileNameEnd = this.m_Wizard.Caption;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        this.m_Wizard.TemplateSaved -= new EventHandler(this.TemplateSaved);
        if (this.components != null)
          this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Code generated by the Windows Forms Designer

    /// <summary>
    /// Designer layout: an outer table with two columns and nine rows. tlpGroup places the
    /// auto-delete and ZIP panels side by side. Both spin editors are limited to 0–9999 by a regex
    /// mask and MaxValue.
    /// </summary>
    private void InitializeComponent()
    {
      DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new EditorButtonImageOptions();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new SerializableAppearanceObject();
      DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new SerializableAppearanceObject();
      this.cbDatabase = new DatabaseComboBox();
      this.cbConnection = new ConnectionComboBox();
      this.lbDatabase = new LabelControl();
      this.lbConnection = new LabelControl();
      this.lbFileName = new LabelControl();
      this.edFileName = new ButtonEdit();
      this.loadProjectControl = new LoadProjectControl();
      this.chkAppendTimestamp = new CheckEdit();
      this.lbPath = new LabelControl();
      this.edPath = new ButtonEdit();
      this.lbAutodelete = new LabelControl();
      this.ckAutodelete = new CheckEdit();
      this.lbFilesOlder = new LabelControl();
      this.edOlderThan = new SpinEdit();
      this.lbDays = new LabelControl();
      this.lbQuantityMore = new LabelControl();
      this.edQuantityMore = new SpinEdit();
      this.ckCompression = new CheckEdit();
      this.lbCompression = new LabelControl();
      this.lbCompressionLevel = new LabelControl();
      this.cbCompressionLevel = new ComboBoxEdit();
      this.lbEncryptType = new LabelControl();
      this.cbEncoding = new ComboBoxEdit();
      this.lbPassword = new LabelControl();
      this.edPassword = new DPasswordEdit();
      this.edCompressionComment = new MemoPopupEdit();
      this.lbCompressionComment = new LabelControl();
      this.tlpZip = new TableLayoutPanel();
      this.tlpGroup = new TableLayoutPanel();
      this.tableLayoutPanel = new TableLayoutPanel();
      this.tlpAutoDelete = new TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edFileName.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edOlderThan.Properties)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.edQuantityMore.Properties)).BeginInit();
      this.tableLayoutPanel.SuspendLayout();
      this.SuspendLayout();
      // 
      // cbDatabase
      // 
      this.cbDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbDatabase.CanBeEmpty = false;
      this.cbDatabase.ForceRefresh = true;
      this.cbDatabase.Initialized = false;
      this.cbDatabase.Location = new Point(248, 25);
      this.cbDatabase.Margin = new Padding(0, 0, 8, 8);
      this.cbDatabase.Name = "cbDatabase";
      this.cbDatabase.ObjectsGetter = null;
      this.cbDatabase.Properties.ActiveItem = (object) "<Refresh...>";
      this.cbDatabase.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
      {
        new DevExpress.XtraEditors.Controls.EditorButton(ButtonPredefines.Combo)
      });
      this.cbDatabase.Properties.Initialized = false;
      this.cbDatabase.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[4]
      {
        new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", (object) "<Refresh...>", -1),
        new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", (object) "<Refresh...>", -1),
        new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", (object) "<Refresh...>", -1),
        new DevExpress.XtraEditors.Controls.ImageComboBoxItem("<Refresh...>", (object) "<Refresh...>", -1)
      });
      this.cbDatabase.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      this.cbDatabase.Size = new Size(232, 20);
      this.cbDatabase.TabIndex = 5;
      // 
      // cbConnection
      // 
      this.cbConnection.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbConnection.CanBeEmpty = false;
      this.cbConnection.EditValue = (object) "";
      this.cbConnection.ForceRefresh = true;
      this.cbConnection.Initialized = false;
      this.cbConnection.Location = new Point(8, 25);
      this.cbConnection.Margin = new Padding(8, 0, 8, 8);
      this.cbConnection.Name = "cbConnection";
      this.cbConnection.ObjectsGetter = null;
      this.cbConnection.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[1]
      {
        new DevExpress.XtraEditors.Controls.EditorButton(ButtonPredefines.Combo)
      });
      this.cbConnection.Provider = new Guid("00000000-0000-0000-0000-000000000000");
      this.cbConnection.Size = new Size(232, 20);
      this.cbConnection.TabIndex = 3;
      this.cbConnection.ManagerShow += new EventHandler<Devart.Shell.EventArgs<bool>>(this.cbConnection_ManagerShow);
      this.cbConnection.SelectedIndexChanged += new EventHandler(this.cbConnection_SelectedIndexChanged);
      // 
      // lbDatabase
      // 
      this.lbDatabase.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbDatabase.Location = new Point(250, 8);
      this.lbDatabase.Margin = new Padding(0, 0, 8, 4);
      this.lbDatabase.Name = "lbDatabase";
      this.lbDatabase.Size = new Size(41, 13);
      this.lbDatabase.TabIndex = 4;
      this.lbDatabase.Text = "&Database";
      // 
      // lbConnection
      // 
      this.lbConnection.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbConnection.Location = new Point(10, 8);
      this.lbConnection.Margin = new Padding(8, 0, 8, 4);
      this.lbConnection.Name = "lbConnection";
      this.lbConnection.Size = new Size(58, 13);
      this.lbConnection.TabIndex = 2;
      this.lbConnection.Text = "C&onnection:";
      // 
      // lbFileName
      // 
      this.lbFileName.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbFileName.Margin = new Padding(8, 0, 8, 4);
      this.lbFileName.Name = "lbFileName";
      this.lbFileName.Size = new Size(49, 13);
      this.lbFileName.TabIndex = 8;
      this.lbFileName.Text = "Output file nam&e:";
      // 
      // edFileName
      // 
      this.tableLayoutPanel.SetColumnSpan(this.edFileName, 2);
      this.edFileName.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edFileName.EditValue = (object) "";
      this.edFileName.Location = new Point(8, 25);
      this.edFileName.Margin = new Padding(8, 0, 8, 8);
      this.edFileName.Name = "edFileName";
      this.edFileName.Properties.Buttons.AddRange(new EditorButton[]
      {
        new EditorButton(ButtonPredefines.Glyph, "", -1, false, true, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, ToolTipAnchor.Default),
        new EditorButton()
      });
      this.edFileName.Size = new Size(472, 20);
      this.edFileName.TabIndex = 9;
      this.edFileName.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edFileName_ButtonClick);
      this.edFileName.TextChanged += new EventHandler(this.edFileName_TextChanged);
      // 
      // loadProjectControl
      // 
      this.tableLayoutPanel.SetColumnSpan(this.loadProjectControl, 2);
      this.loadProjectControl.AutoSize = true;
      this.loadProjectControl.Dock = DockStyle.Fill;
      this.loadProjectControl.Margin = new Padding(8);
      this.loadProjectControl.Name = "loadProjectControl";
      this.loadProjectControl.TabIndex = 1;
      // 
      // chkAppendTimestamp
      // 
      this.chkAppendTimestamp.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.chkAppendTimestamp.Enabled = true;
      this.chkAppendTimestamp.Margin = new Padding(8, 0, 8, 8);
      this.chkAppendTimestamp.Name = "chkAppendTimestamp";
      this.chkAppendTimestamp.Properties.AutoWidth = true;
      this.chkAppendTimestamp.TabIndex = 10;
      this.chkAppendTimestamp.Text = "&Append timestamp to the file name";
      this.chkAppendTimestamp.CheckedChanged += new EventHandler(this.chkAppendTimestamp_CheckedChanged);
      // 
      // lbPath
      // 
      this.lbPath.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbPath.Margin = new Padding(8, 0, 8, 4);
      this.lbPath.Name = "lbPath";
      this.lbPath.TabIndex = 6;
      this.lbPath.Text = "Pat&h:";
      // 
      // edPath
      // 
      this.tableLayoutPanel.SetColumnSpan(this.edPath, 2);
      this.edPath.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edPath.Margin = new Padding(8, 0, 8, 8);
      this.edPath.Name = "edPath";
      this.edPath.TabIndex = 7;
      this.edPath.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.ChangeDir);
      this.edPath.TextChanged += new EventHandler(this.edPath_TextChanged);
      // 
      // lbAutodelete
      // 
      this.lbAutodelete.Appearance.Options.UseFont = true;
      this.lbAutodelete.Dock = DockStyle.Fill;
      this.lbAutodelete.LineVisible = true;
      this.lbAutodelete.Margin = new Padding(0);
      this.lbAutodelete.Name = "lbAutodelete";
      this.lbAutodelete.TabIndex = 13;
      // 
      // ckAutodelete
      // 
      this.ckAutodelete.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.ckAutodelete.Enabled = false;
      this.ckAutodelete.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte) 204);
      this.ckAutodelete.Margin = new Padding(0);
      this.ckAutodelete.Name = "ckAutodelete";
      this.ckAutodelete.Properties.Appearance.BackColor = Color.Transparent;
      this.ckAutodelete.Properties.AutoWidth = true;
      this.ckAutodelete.TabIndex = 12;
      this.ckAutodelete.Text = "Auto delete old &files";
      this.ckAutodelete.CheckedChanged += new EventHandler(this.ckAutodelete_CheckedChanged);
      // 
      // lbFilesOlder
      // 
      this.lbFilesOlder.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbFilesOlder.Location = new Point(8, 46);
      this.lbFilesOlder.Margin = new Padding(0, 0, 4, 8);
      this.lbFilesOlder.Name = "lbFilesOlder";
      this.lbFilesOlder.TabIndex = 15;
      this.lbFilesOlder.Text = "Files older &than";
      // 
      // edOlderThan
      // 
      this.edOlderThan.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edOlderThan.EditValue = (object) new Decimal(new int[4]
      {
        30,
        0,
        0,
        0
      });
      this.edOlderThan.Location = new Point(2, 43);
      this.edOlderThan.Margin = new Padding(0, 0, 0, 8);
      this.edOlderThan.Name = "edOlderThan";
      this.edOlderThan.Properties.Buttons.AddRange(new EditorButton[1]
      {
        new EditorButton()
      });
      this.edOlderThan.Properties.IsFloatValue = false;
      this.edOlderThan.Properties.Mask.EditMask = "\\d{0,4}";
      this.edOlderThan.Properties.Mask.MaskType = MaskType.RegEx;
      this.edOlderThan.Properties.MaxValue = new Decimal(9999);
      this.edOlderThan.Size = new Size(75, 20);
      this.edOlderThan.TabIndex = 16;
      // 
      // lbDays
      // 
      this.lbDays.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbDays.Location = new Point(54, 46);
      this.lbDays.Margin = new Padding(4, 0, 0, 8);
      this.lbDays.Name = "lbDays";
      this.lbDays.TabIndex = 17;
      this.lbDays.Text = "days";
      // 
      // lbQuantityMore
      // 
      this.lbQuantityMore.Anchor = AnchorStyles.Left;
      this.lbQuantityMore.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbQuantityMore.Location = new Point(8, 90);
      this.lbQuantityMore.Margin = new Padding(0, 0, 4, 0);
      this.lbQuantityMore.Name = "lbQuantityMore";
      this.lbQuantityMore.TabIndex = 18;
      this.lbQuantityMore.Text = "&Quantity more than";
      // 
      // edQuantityMore
      // 
      this.edQuantityMore.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edQuantityMore.Location = new Point(2, 87);
      this.edQuantityMore.Margin = new Padding(0);
      this.edQuantityMore.Name = "edQuantityMore";
      this.edQuantityMore.Properties.Buttons.AddRange(new EditorButton[1]
      {
        new EditorButton()
      });
      this.edQuantityMore.Properties.IsFloatValue = false;
      this.edQuantityMore.Properties.Mask.EditMask = "\\d{0,4}";
      this.edQuantityMore.Properties.Mask.MaskType = MaskType.RegEx;
      this.edQuantityMore.Properties.MaxValue = new Decimal(9999);
      this.edQuantityMore.Size = new Size(49, 20);
      this.edQuantityMore.TabIndex = 19;
      // 
      // ckCompression
      // 
      this.ckCompression.Dock = DockStyle.Fill;
      this.ckCompression.Font = new Font("Tahoma", 8.25f, FontStyle.Bold, GraphicsUnit.Point, (byte) 204);
      this.ckCompression.Margin = new Padding(16, 0, 0, 0);
      this.ckCompression.Name = "ckCompression";
      this.ckCompression.Properties.Appearance.BackColor = Color.Transparent;
      this.ckCompression.Properties.AllowHtmlDraw = DefaultBoolean.True;
      this.ckCompression.Properties.AutoWidth = true;
      this.ckCompression.TabIndex = 20;
      this.ckCompression.Text = "Use compression (&ZIP)";
      this.ckCompression.CheckedChanged += new EventHandler(this.ckCompression_CheckedChanged);
      // 
      // lbCompression
      // 
      this.lbCompression.Appearance.Options.UseFont = true;
      this.lbCompression.AutoSizeMode = LabelAutoSizeMode.None;
      this.lbCompression.Dock = DockStyle.Fill;
      this.lbCompression.LineVisible = true;
      this.lbCompression.Margin = new Padding(0);
      this.lbCompression.Name = "lbCompression";
      this.lbCompression.ShowLineShadow = true;
      this.lbCompression.TabIndex = 21;
      // 
      // lbCompressionLevel
      // 
      this.lbCompressionLevel.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbCompressionLevel.Location = new Point(3, 3);
      this.lbCompressionLevel.Margin = new Padding(0, 0, 4, 8);
      this.lbCompressionLevel.Name = "lbCompressionLevel";
      this.lbCompressionLevel.Size = new Size(29, 13);
      this.lbCompressionLevel.TabIndex = 0;
      this.lbCompressionLevel.Text = "Le&vel:";
      // 
      // cbCompressionLevel
      // 
      this.cbCompressionLevel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbCompressionLevel.Location = new Point(3, 22);
      this.cbCompressionLevel.Margin = new Padding(0, 0, 8, 8);
      this.cbCompressionLevel.Name = "cbCompressionLevel";
      this.cbCompressionLevel.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      this.cbCompressionLevel.Size = new Size(159, 20);
      this.cbCompressionLevel.TabIndex = 1;
      // 
      // lbEncryptType
      // 
      this.lbEncryptType.Anchor = AnchorStyles.Left;
      this.lbEncryptType.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbEncryptType.Location = new Point(168, 3);
      this.lbEncryptType.Margin = new Padding(0, 0, 4, 0);
      this.lbEncryptType.Name = "lbEncryptType";
      this.lbEncryptType.Size = new Size(41, 13);
      this.lbEncryptType.TabIndex = 4;
      this.lbEncryptType.Text = "E&ncryption:";
      // 
      // cbEncoding
      // 
      this.cbEncoding.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      this.cbEncoding.Location = new Point(168, 22);
      this.cbEncoding.Margin = new Padding(0, 0, 8, 0);
      this.cbEncoding.Name = "cbEncoding";
      this.cbEncoding.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
      this.cbEncoding.Size = new Size(160, 20);
      this.cbEncoding.TabIndex = 25;
      // 
      // lbPassword
      // 
      this.lbPassword.Anchor = AnchorStyles.Left;
      this.lbPassword.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbPassword.Location = new Point(168, 48);
      this.lbPassword.Margin = new Padding(0, 0, 4, 0);
      this.lbPassword.Name = "lbPassword";
      this.lbPassword.Size = new Size(50, 13);
      this.lbPassword.TabIndex = 26;
      this.lbPassword.Text = "Pa&ssword:";
      // 
      // edPassword
      // 
      this.edPassword.Anchor = AnchorStyles.Left | AnchorStyles.Right;
      this.edPassword.EditValue = (object) null;
      this.edPassword.Location = new Point(168, 67);
      this.edPassword.Margin = new Padding(0);
      this.edPassword.Name = "edPassword";
      this.edPassword.Properties.NullValuePrompt = "Enter password";
      this.edPassword.Properties.NullValuePromptShowForEmptyValue = true;
      this.edPassword.Size = new Size(159, 20);
      this.edPassword.TabIndex = 27;
      // 
      // edCompressionComment
      // 
      this.edCompressionComment.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edCompressionComment.Location = new Point(3, 112);
      this.edCompressionComment.Margin = new Padding(0, 0, 0, 8);
      this.edCompressionComment.Name = "edCompressionComment";
      this.edCompressionComment.TabIndex = 3;
      // 
      // lbCompressionComment
      // 
      this.lbCompressionComment.AutoSizeMode = LabelAutoSizeMode.Vertical;
      this.lbCompressionComment.Location = new Point(3, 93);
      this.lbCompressionComment.Margin = new Padding(0, 0, 4, 8);
      this.lbCompressionComment.Name = "lbCompressionComment";
      this.lbCompressionComment.Size = new Size(49, 13);
      this.lbCompressionComment.TabIndex = 2;
      this.lbCompressionComment.Text = "Co&mment:";
      // 
      // tlpZip
      // 
      this.tlpGroup.SetColumnSpan(this.tlpZip, 2);
      this.tlpZip.AutoSize = true;
      this.tlpZip.ColumnCount = 4;
      this.tlpZip.ColumnStyles.Add(new ColumnStyle());
      this.tlpZip.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      this.tlpZip.ColumnStyles.Add(new ColumnStyle());
      this.tlpZip.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      this.tlpZip.Controls.Add((Control) this.lbCompressionLevel, 0, 0);
      this.tlpZip.Controls.Add((Control) this.cbCompressionLevel, 1, 0);
      this.tlpZip.Controls.Add((Control) this.lbCompressionComment, 2, 0);
      this.tlpZip.Controls.Add((Control) this.edCompressionComment, 3, 0);
      this.tlpZip.Controls.Add((Control) this.lbEncryptType, 0, 1);
      this.tlpZip.Controls.Add((Control) this.cbEncoding, 1, 1);
      this.tlpZip.Controls.Add((Control) this.lbPassword, 2, 1);
      this.tlpZip.Controls.Add((Control) this.edPassword, 3, 1);
      this.tlpZip.Dock = DockStyle.Fill;
      this.tlpZip.Margin = new Padding(32, 8, 0, 8);
      this.tlpZip.Name = "tlpZip";
      this.tlpZip.RowCount = 2;
      this.tlpZip.RowStyles.Add(new RowStyle());
      this.tlpZip.RowStyles.Add(new RowStyle());
      this.tlpZip.Size = new Size(330, 149);
      this.tlpZip.TabIndex = 22;
      // 
      // tlpGroup
      // 
      this.tableLayoutPanel.SetColumnSpan(this.tlpGroup, 2);
      this.tlpGroup.ColumnCount = 4;
      this.tlpGroup.ColumnStyles.Add(new ColumnStyle());
      this.tlpGroup.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25f));
      this.tlpGroup.ColumnStyles.Add(new ColumnStyle());
      this.tlpGroup.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75f));
      this.tlpGroup.Controls.Add((Control) this.ckAutodelete, 0, 0);
      this.tlpGroup.Controls.Add((Control) this.lbAutodelete, 1, 0);
      this.tlpGroup.Controls.Add((Control) this.tlpAutoDelete, 0, 1);
      this.tlpGroup.Controls.Add((Control) this.ckCompression, 2, 0);
      this.tlpGroup.Controls.Add((Control) this.lbCompression, 3, 0);
      this.tlpGroup.Controls.Add((Control) this.tlpZip, 2, 1);
      this.tlpGroup.Dock = DockStyle.Fill;
      this.tlpGroup.Margin = new Padding(0);
      this.tlpGroup.Name = "tlpGroup";
      this.tlpGroup.Padding = new Padding(8, 0, 8, 8);
      this.tlpGroup.RowCount = 3;
      this.tlpGroup.RowStyles.Add(new RowStyle());
      this.tlpGroup.RowStyles.Add(new RowStyle());
      this.tlpGroup.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      this.tlpGroup.Size = new Size(200, 100);
      this.tlpGroup.TabIndex = 11;
      // 
      // tableLayoutPanel
      // 
      this.tableLayoutPanel.ColumnCount = 2;
      this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      this.tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
      this.tableLayoutPanel.Controls.Add((Control) this.loadProjectControl, 0, 0);
      this.tableLayoutPanel.Controls.Add((Control) this.lbConnection, 0, 1);
      this.tableLayoutPanel.Controls.Add((Control) this.cbConnection, 0, 2);
      this.tableLayoutPanel.Controls.Add((Control) this.lbDatabase, 1, 1);
      this.tableLayoutPanel.Controls.Add((Control) this.cbDatabase, 1, 2);
      this.tableLayoutPanel.Controls.Add((Control) this.lbPath, 0, 3);
      this.tableLayoutPanel.Controls.Add((Control) this.edPath, 0, 4);
      this.tableLayoutPanel.Controls.Add((Control) this.lbFileName, 0, 5);
      this.tableLayoutPanel.Controls.Add((Control) this.edFileName, 0, 6);
      this.tableLayoutPanel.Controls.Add((Control) this.chkAppendTimestamp, 0, 7);
      this.tableLayoutPanel.Controls.Add((Control) this.tlpGroup, 0, 8);
      this.tableLayoutPanel.Dock = DockStyle.Fill;
      this.tableLayoutPanel.Location = new Point(0, 0);
      this.tableLayoutPanel.Margin = new Padding(0);
      this.tableLayoutPanel.Name = "tableLayoutPanel";
      this.tableLayoutPanel.RowCount = 9;
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle());
      this.tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
      this.tableLayoutPanel.Size = new Size(510, 475);
      this.tableLayoutPanel.TabIndex = 0;
      // 
      // tlpAutoDelete
      // 
      this.tlpGroup.SetColumnSpan(this.tlpAutoDelete, 2);
      this.tlpAutoDelete.AutoSize = true;
      this.tlpAutoDelete.ColumnCount = 3;
      this.tlpAutoDelete.ColumnStyles.Add(new ColumnStyle());
      this.tlpAutoDelete.ColumnStyles.Add(new ColumnStyle());
      this.tlpAutoDelete.ColumnStyles.Add(new ColumnStyle());
      this.tlpAutoDelete.Controls.Add((Control) this.lbFilesOlder, 0, 0);
      this.tlpAutoDelete.Controls.Add((Control) this.edOlderThan, 1, 0);
      this.tlpAutoDelete.Controls.Add((Control) this.lbDays, 2, 0);
      this.tlpAutoDelete.Controls.Add((Control) this.lbQuantityMore, 0, 1);
      this.tlpAutoDelete.Controls.Add((Control) this.edQuantityMore, 1, 1);
      this.tlpAutoDelete.Dock = DockStyle.Fill;
      this.tlpAutoDelete.Margin = new Padding(16, 8, 0, 8);
      this.tlpAutoDelete.Name = "tlpAutoDelete";
      this.tlpAutoDelete.RowCount = 2;
      this.tlpAutoDelete.RowStyles.Add(new RowStyle());
      this.tlpAutoDelete.RowStyles.Add(new RowStyle());
      this.tlpAutoDelete.Size = new Size(374, 52);
      this.tlpAutoDelete.TabIndex = 14;
      // 
      // SchemaExportConnectionPage
      // 
      this.AutoScaleDimensions = new SizeF(6f, 13f);
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add((Control) this.tableLayoutPanel);
      this.Name = "SchemaExportConnectionPage";
      this.Size = new Size(510, 475);
      ((System.ComponentModel.ISupportInitialize)(this.cbDatabase.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.cbConnection.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edFileName.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edOlderThan.Properties)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.edQuantityMore.Properties)).EndInit();
      this.tableLayoutPanel.ResumeLayout(false);
      this.tableLayoutPanel.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion

    /// <summary>
    /// Replaces the designer texts with localized resources, so it must run after
    /// InitializeComponent.
    /// </summary>
    private void InitializeLanguage()
    {
      this.lbDatabase.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbDatabase_Text;
      this.lbConnection.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbConnection_Text;
      this.lbFileName.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbFileName_Text;
      this.chkAppendTimestamp.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_chkAppendTimestamp_Text;
      this.lbPath.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbPath_Text;
      this.ckAutodelete.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_chkAutodelete_Text;
      this.lbDays.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbDays_Text;
      this.lbQuantityMore.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbQuantityMore_Text;
      this.lbFilesOlder.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbFilesOlder_Text;
      this.ckCompression.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_chkCompression_Text;
      this.lbCompressionLevel.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbCompressionLevel_Text;
      this.lbPassword.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbPassword_Text;
      this.lbCompressionComment.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbCompressionComment_Text;
      this.lbEncryptType.Text = Devart.SytaTor.SchemaToolsRes.SchemaExportConnectionPage_lbEncryptType_Text;
    }

    /// <summary>
    /// While the connection manager reports true, the wizard's connection tracking is suspended. On
    /// false, tracking resumes and the database combo is rebound to the wizard's current
    /// ConnectionSupport.
    /// </summary>
    private void cbConnection_ManagerShow(object sender, Devart.Shell.EventArgs<bool> e)
    {
      if (e.Value)
      {
        this.m_Wizard.SuppressConnectionTracking();
      }
      else
      {
        this.m_Wizard.ResumeConnectionTracking();
        this.cbDatabase.ConnectionSupport = this.m_Wizard.ConnectionSupport;
      }
    }

    /// <summary>
    /// Ignored while the page loads or while this handler is already running. Setting
    /// ConnectionName comes first because the next line reads the wizard's ConnectionSupport. The
    /// finally block resets the guard and refreshes the buttons even if the wizard throws.
    /// </summary>
    private void cbConnection_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.isConnectionLoading || this.IsLoading)
        return;
      this.isConnectionLoading = true;
      try
      {
        this.m_Wizard.ConnectionName = this.cbConnection.Text;
        this.cbDatabase.ConnectionSupport = this.m_Wizard.ConnectionSupport;
      }
      finally
      {
        this.isConnectionLoading = false;
        this.UpdateButtons();
      }
    }

    /// <summary>
    /// Each change calls ChangeSequence and updates the caption. The file name is regenerated from
    /// the lower-cased database name only while autoFileName is false. For example, selecting
    /// "Sales" sets edFileName to ValidateDocumentName("sales").
    /// </summary>
    private void cbDatabase_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (this.IsLoading)
        return;
      this.m_Wizard.ChangeSequence();
      this.UpdateButtons();
      if (this.cbDatabase.SelectedIndex == -1)
      {
        this.SetSchemeLabelText(string.Empty);
      }
      else
      {
        string text = this.cbDatabase.Text;
        this.SetSchemeLabelText(text);
        if (this.autoFileName)
          return;
        this.isAutoUrlChangeInProgress = true;
        try
        {
          this.edFileName.Text = this.GetFileName(this.dirPath, text.ToLower());
        }
        finally
        {
          this.isAutoUrlChangeInProgress = false;
        }
      }
    }

    private void edFileName_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      this.Browse();
      this.UpdateButtons();
    }

    /// <summary>
    /// Every text change, programmatic ones included, goes through AutoUrlSetCheck, which decides
    /// whether it counts as a user edit.
    /// </summary>
    private void edFileName_TextChanged(object sender, EventArgs e)
    {
      this.AutoUrlSetCheck();
    }

    /// <summary>
    /// Auto-delete is offered only together with the timestamp option. Unchecking the timestamp
    /// disables ckAutodelete but leaves its Checked value, and SaveState then stores zero limits.
    /// </summary>
    private void chkAppendTimestamp_CheckedChanged(object sender, EventArgs e)
    {
      this.ckAutodelete.Enabled = this.chkAppendTimestamp.Checked;
      this.SetExtension(false);
    }

    /// <summary>
    /// Passes true so that GenerateExtension knows the compression toggle caused the call.
    /// </summary>
    private void ckCompression_CheckedChanged(object sender, EventArgs e)
    {
      this.tlpZip.Enabled = this.ckCompression.Checked;
      this.SetExtension(true);
    }

    /// <summary>
    /// While loading, returns the wizard's stored FileName if it is not empty. Otherwise it
    /// refreshes the extension and returns the database name passed through ValidateDocumentName,
    /// or "database" when the name is null or empty.
    /// </summary>
    private string GetFileName(string dirPath, string databaseName)
    {
      if (this.IsLoading)
      {
        string fileName = this.m_Wizard.FileName;
        if (!string.IsNullOrEmpty(fileName))
          return fileName;
      }
      this.SetExtension(false);
      if (!string.IsNullOrEmpty(databaseName))
        return Devart.Shell.Common.Utils.FileUtils.ValidateDocumentName(databaseName);
      return "database";
    }

    /// <summary>
    /// Does nothing when the wizard steps include Connection or ConnectionFormValidation. Otherwise
    /// it reloads the template list and reselects with empty text, which reloads this page's state.
    /// </summary>
    private void TemplateSaved(object sender, EventArgs e)
    {
      Devart.Shell.UISequenceSteps steps = ((Wizard) this.m_Wizard).Steps;
      if ((steps & UISequenceSteps.Connection) == UISequenceSteps.Connection || (steps & UISequenceSteps.ConnectionFormValidation) == UISequenceSteps.ConnectionFormValidation)
        return;
      this.loadProjectControl.LoadTemplateList(this.m_Wizard.CustomTemplates.ItemList);
      this.SelectTemplate((object) null, string.Empty);
    }

    /// <summary>
    /// NextTimeReload is called before LoadState; LoadStateInternal does nothing unless reload is
    /// true.
    /// </summary>
    private void SelectTemplate(object sender, string text)
    {
      this.NextTimeReload();
      this.LoadState();
      this.loadProjectControl.TemplateText = text;
    }

    /// <summary>
    /// Each CheckFileName comparison reads the wizard's old value, so it must run before FileName
    /// or DestinationFolder is overwritten. AppendTimestamp is set before UpdateFileNameSettings
    /// runs.
    /// </summary>
    public override void SaveState()
    {
      if (this.autoFileName)
        this.m_Wizard.AutoName = false;
      if (!this.m_Wizard.CheckFileName && this.m_Wizard.FileName != this.edFileName.Text)
        this.m_Wizard.CheckFileName = true;
      this.m_Wizard.AppendTimestamp = this.chkAppendTimestamp.Checked;
      this.m_Wizard.UpdateFileNameSettings();
      base.SaveState();
      this.m_Wizard.ConnectionName = this.cbConnection.Text;
      this.m_Wizard.DatabaseName = this.cbDatabase.Text;
      this.m_Wizard.FileName = this.edFileName.Text;
      if (!this.m_Wizard.CheckFileName && this.m_Wizard.DestinationFolder != this.edPath.Text)
        this.m_Wizard.CheckFileName = true;
      this.m_Wizard.DestinationFolder = this.edPath.Text;
      this.m_Wizard.FileNameEnd = this.edFileName.Properties.Buttons[0].Caption;
      this.m_Wizard.Compression.Compress = this.ckCompression.Checked;
      this.m_Wizard.Compression.ArchiveComment = (string) this.edCompressionComment.EditValue;
      // Relies on a selected level. The constructor and LoadStateInternal always select an index
      // between 0 and 5.
      this.m_Wizard.Compression.CompressionLevel = this.CompLevels[this.cbCompressionLevel.SelectedIndex];
      // Relies on a selected item, which LoadStateInternal sets through GetEncryptionType.
      this.m_Wizard.Compression.Encryption = ((SchemaExportConnectionPage.EncryptionType) this.cbEncoding.SelectedItem).GetCode();
      // An empty editor stores a null password.
      this.m_Wizard.Compression.Password = this.edPassword.EditValue?.ToString();
      // Limits are stored only when the box is checked and both it and its panel are enabled. Zero
      // means no limit, which LoadStateInternal reads back as auto-delete being off.
      if (this.ckAutodelete.Checked && this.ckAutodelete.Enabled && this.tlpAutoDelete.Enabled)
      {
        this.m_Wizard.MaxDays = (int) this.edOlderThan.Value;
        this.m_Wizard.MaxCount = (int) this.edQuantityMore.Value;
      }
      else
      {
        this.m_Wizard.MaxDays = 0;
        this.m_Wizard.MaxCount = 0;
      }
    }

    /// <summary>
    /// Needs a non-empty file name and a connection index above 0. Index 0 does not count, just as
    /// LoadStateInternal takes Items[1] as the first connection to preselect.
    /// </summary>
    protected override bool CanContinue
    {
      get
      {
        return !string.IsNullOrEmpty(this.edFileName.Text) && this.cbConnection.SelectedIndex > 0;
      }
    }

    /// <summary>
    /// edPath changes only on OK; that fires edPath_TextChanged, which updates the wizard's
    /// DestinationFolder.
    /// </summary>
    private void ChangeDir(object sender, ButtonPressedEventArgs e)
    {
      Devart.Shell.Controls.FolderBrowserDialogExtended folderBrowserDialogExtended = new Devart.Shell.Controls.FolderBrowserDialogExtended();
      folderBrowserDialogExtended.DirectoryPath = this.edPath.Text;
      if (folderBrowserDialogExtended.ShowDialog((IWin32Window) this) != DialogResult.OK)
        return;
      this.edPath.Text = folderBrowserDialogExtended.DirectoryPath;
    }

    /// <summary>
    /// An edit made neither by code nor during loading marks the file name as manual and pushes it
    /// to the wizard. The buttons are refreshed in every case.
    /// </summary>
    private void AutoUrlSetCheck()
    {
      if (!this.isAutoUrlChangeInProgress && !this.IsLoading)
      {
        this.autoFileName = true;
        this.m_Wizard.FileName = this.edFileName.Text;
      }
      this.UpdateButtons();
    }

    /// <summary>
    /// If the chosen name ends with a space, 8 digits, a space, 4 digits and ".sql", the timestamp
    /// box is checked and those 14 characters are cut from the base name. For example, "name
    /// 12345678 1234" becomes "name". The path is updated only when the folder differs from the
    /// initial directory, ignoring case.
    /// </summary>
    private void Browse()
    {
      using (SaveFileDialog saveFileDialog = new SaveFileDialog())
      {
        saveFileDialog.InitialDirectory = Environment.ExpandEnvironmentVariables(this.edPath.Text);
        saveFileDialog.Filter = Devart.SytaTor.DbStringsRes.SqlFileFilter + "|" + Devart.Shell.GlossaryRes.AnyFileFilter;
        // The extension from the button caption is appended so the dialog proposes the full file
        // name.
        saveFileDialog.FileName = this.edFileName.Text + this.edFileName.Properties.Buttons[0].Caption;
        if (saveFileDialog.ShowDialog((IWin32Window) this) != DialogResult.OK)
          return;
        string baseName = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
        this.chkAppendTimestamp.Checked = Regex.IsMatch(saveFileDialog.FileName, "^.* \\d{8} \\d{4}.sql$");
        if (this.chkAppendTimestamp.Checked)
          baseName = baseName.Substring(0, baseName.Length - 14);
        this.edFileName.Text = baseName;
        string directoryName = Path.GetDirectoryName(saveFileDialog.FileName);
        if (!string.Equals(saveFileDialog.InitialDirectory, directoryName, StringComparison.InvariantCultureIgnoreCase))
          this.edPath.Text = directoryName;
        this.UpdateButtons();
      }
    }

    /// <summary>
    /// The spin editors' properties stay in initialization state for the whole of base.OnLoad and
    /// are released afterwards.
    /// </summary>
    protected override void OnLoad(System.EventArgs e)
    {
      ((ISupportInitialize) this.edQuantityMore.Properties).BeginInit();
      ((ISupportInitialize) this.edOlderThan.Properties).BeginInit();
      base.OnLoad(e);
      ((ISupportInitialize) this.edQuantityMore.Properties).EndInit();
      ((ISupportInitialize) this.edOlderThan.Properties).EndInit();
    }

    /// <summary>
    /// Runs only on reload. If the wizard has no connection, it takes the explorer's current
    /// connection when that name is in the combo. When no explorer service is registered, it takes
    /// the second combo item instead. With an explorer but no matching connection, nothing is
    /// preselected.
    /// </summary>
    protected override void LoadStateInternal(bool reload)
    {
      if (!reload)
        return;
      SchemaExportWizard wizard = (object) this.Wizard as SchemaExportWizard;
      if (wizard.ConnectionSupport == null)
      {
        if (ServiceManager.Container.IsRegistered<IExplorerService>())
        {
          IExplorerService instance = ServiceManager.Container.Resolve<IExplorerService>();
          if (instance.CurrentConnection != null && this.cbConnection.Properties.Items.Contains((object) instance.CurrentConnection.Name))
            wizard.ConnectionName = instance.CurrentConnection.Name;
        }
        else if (this.cbConnection.Properties.Items.Count > 1)
          wizard.ConnectionName = this.cbConnection.Properties.Items[1].ToString();
      }
      this.dirPath = wizard.GetDirFromRegistry();
      // An empty database name is filled from the connection's database, or stays empty when there
      // is no connection.
      if (wizard.DatabaseName == string.Empty)
        wizard.DatabaseName = wizard.ConnectionSupport?.Database ?? string.Empty;
      this.chkAppendTimestamp.Checked = wizard.AppendTimestamp;
      wizard.FileName = this.GetFileName(this.dirPath, wizard.DatabaseName);
      base.LoadStateInternal(reload);
      this.cbDatabase.Enabled = wizard.AllowDatabaseSelection;
      // CanContinue is set false while the connections are initialized and set true again
      // afterwards.
      this.CanContinue = false;
      string str = ((SchemaWizard) this.Wizard).FileName;
      this.dirPath = string.IsNullOrEmpty(str) ? Devart.Shell.Common.Utils.RegUtils.GetApplicationDocumentsDirectory(true) : str;
      this.edFileName.Text = str;
      this.cbConnection.InitializeConnections();
      this.UpdateConnection(wizard.ConnectionSupport);
      // Written again after UpdateConnection, so the final text is the wizard's FileName.
      this.edFileName.Text = wizard.FileName;
      this.CanContinue = true;
      this.edPath.Text = wizard.DestinationFolder;
      this.SetSchemeLabelText(wizard.DatabaseName);
      this.loadProjectControl.LoadTemplateList(wizard.CustomTemplates.ItemList);
      this.ckCompression.Checked = wizard.Compression.Compress;
      this.edCompressionComment.EditValue = (object) wizard.Compression.ArchiveComment;
      this.cbCompressionLevel.SelectedIndex = this.GetCompressionLevelIndex(wizard.Compression.CompressionLevel);
      this.cbEncoding.SelectedItem = (object) this.GetEncryptionType(wizard.Compression.Encryption);
      this.edPassword.EditValue = (object) (string.IsNullOrEmpty(wizard.Compression.Password) ? (string) null : wizard.Compression.Password);
      this.edOlderThan.Value = (Decimal) wizard.MaxDays;
      this.edQuantityMore.Value = (Decimal) wizard.MaxCount;
      // Checked when either limit is above zero. For example, MaxDays 30 and MaxCount 0 check it.
      this.ckAutodelete.Checked = this.edOlderThan.Value > Decimal.Zero || this.edQuantityMore.Value > Decimal.Zero;
    }

    /// <summary>
    /// When no connection is given, falls back to the provider's default connection. If one is
    /// found, the combo, the wizard and the database combo all get it. An empty wizard database
    /// name is taken from the connection's database through the combo; otherwise the stored name is
    /// selected. When no connection is found, only the buttons are refreshed.
    /// </summary>
    private void UpdateConnection(IDataConnectionSupport connection)
    {
      if (connection == null)
      {
        IDataConnection defaultConnection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(this.m_Wizard.Provider);
        if (defaultConnection != null)
          connection = defaultConnection.ConnectionSupport;
      }
      if (connection != null)
      {
        this.cbConnection.SetValue((object) connection);
        this.m_Wizard.ConnectionSupport = connection;
        this.cbDatabase.ConnectionSupport = connection;
      }
      if (connection != null)
      {
        if (string.IsNullOrEmpty(this.m_Wizard.DatabaseName))
        {
          this.cbDatabase.SetValue((object) (connection.Database ?? string.Empty));
          this.m_Wizard.DatabaseName = this.cbDatabase.Text;
        }
        else
          this.cbDatabase.SetValue((object) this.m_Wizard.DatabaseName);
      }
      this.UpdateButtons();
    }

    /// <summary>
    /// Returns the file name to automatic mode and regenerates it. The write happens under
    /// isAutoUrlChangeInProgress, so AutoUrlSetCheck does not count it as a manual edit.
    /// </summary>
    private void ResetFilenameToAuto()
    {
      this.autoFileName = false;
      string timestampedOrDefaultName = (string) null;
      this.isAutoUrlChangeInProgress = true;
      try
      {
        string str = this.edFileName.Text;
        if (this.chkAppendTimestamp.Checked && this.autoFileName)
          timestampedOrDefaultName = Devart.Shell.Common.Utils.FileUtils.AppendTimestamp(str, true, "yyyyMMddHHmm");
        else
          timestampedOrDefaultName = this.GetFileName(this.dirPath, this.cbDatabase.Text.ToLower());
        this.edFileName.Text = timestampedOrDefaultName;
      }
      finally
      {
        this.isAutoUrlChangeInProgress = false;
      }
    }

    /// <summary>
    /// Pushes the folder to the wizard at once. AutoUrlSetCheck then also marks the file name as
    /// manual.
    /// </summary>
    private void edPath_TextChanged(object sender, EventArgs e)
    {
      this.m_Wizard.DestinationFolder = this.edPath.Text;
      this.AutoUrlSetCheck();
    }

    private void ckAutodelete_CheckedChanged(object sender, EventArgs e)
    {
      this.tlpAutoDelete.Enabled = this.ckAutodelete.Checked;
    }

    /// <summary>
    /// GenerateExtension receives the current caption along with the flags. The result goes both to
    /// the caption and to the wizard's FileNameEnd.
    /// </summary>
    private void SetExtension(bool zipChecked)
    {
      this.edFileName.Properties.Buttons[0].Caption = SchemaExport.GenerateExtension(zipChecked, this.ckCompression.Checked, this.chkAppendTimestamp.Checked, this.edFileName.Properties.Buttons[0].Caption);
      this.m_Wizard.FileNameEnd = this.edFileName.Properties.Buttons[0].Caption;
    }

    /// <summary>
    /// Returns the position of the level in CompLevels, or 3 (Default) for a level that is not
    /// listed.
    /// </summary>
    private int GetCompressionLevelIndex(CompressionLevel compLevel)
    {
      for (int index = 0; index < this.CompLevels.Length; ++index)
      {
        if (this.CompLevels[index] == compLevel)
          return index;
      }
      return 3;
    }

    /// <summary>
    /// Returns the item whose code matches, or item 0 ("None") if none does.
    /// </summary>
    private SchemaExportConnectionPage.EncryptionType GetEncryptionType(EncryptionAlgorithm value)
    {
      for (int index = 0; index < this.cbEncoding.Properties.Items.Count; ++index)
      {
        SchemaExportConnectionPage.EncryptionType encryptionType = (SchemaExportConnectionPage.EncryptionType) this.cbEncoding.Properties.Items[index];
        if (encryptionType.GetCode() == value)
          return encryptionType;
      }
      return (SchemaExportConnectionPage.EncryptionType) this.cbEncoding.Properties.Items[0];
    }

    /// <summary>
    /// For example, caption "Export" with database "sales" gives "Export - sales"; an empty name
    /// restores "Export".
    /// </summary>
    private void SetSchemeLabelText(string databaseName)
    {
      if (string.IsNullOrEmpty(databaseName))
        this.m_Wizard.Caption = this.fileNameEnd;
      else
        this.m_Wizard.Caption = this.fileNameEnd + " - " + databaseName;
    }
  }
}
