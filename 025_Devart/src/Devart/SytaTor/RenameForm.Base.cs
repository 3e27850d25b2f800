/*
 * A rename dialog that takes a new identifier and four option checkboxes, and saves those options
 * to the registry. The constructor gets a name converter from the container, creates a fresh
 * RenameOptions and copies the checkbox defaults into it. Loading from the registry later
 * overwrites the options and pushes them back into the checkboxes. Each text change passes the
 * typed name through the converter and enables OK only when the result is non-empty. Clicking OK
 * copies the checkbox states into the options before OnApply sets the dialog result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Resources;

namespace Devart.SytaTor {
  public abstract partial class RenameForm : SizeableDialog {
    protected ISchemaObjectNameConverter nameConverter;
    protected LabelControl lbNewName;
    protected TextEdit edRename;
    protected LabelControl lbLocation;
    protected TextEdit edLocation;
    protected CheckEdit chkPreview;
    protected CheckEdit chkStrings;
    protected CheckEdit chkComments;
    protected CheckEdit chkOverloads;
    protected SimpleButton btOk;
    protected SimpleButton btCancel;
    protected IIocContainer container;

    public RenameForm(IIocContainer container) {
      InitializeComponent();
      InitializeStrings();

      this.container = container;
      nameConverter = container.Resolve<ISchemaObjectNameConverter>();

      useRegistrySaving = true;
      // This limits the raw typed text to 128 characters unless a subclass overrides
      // MaxIdentifierLength.
      edRename.Properties.MaxLength = MaxIdentifierLength;
      Options = new RenameOptions();
      // Copies the designer defaults (preview, strings and comments checked, overloads unchecked)
      // into the new options, so they hold usable values even when nothing is loaded from the
      // registry.
      Sync(false);
      btOk.Text = GlossaryRes.OkButton;
      btCancel.Text = GlossaryRes.CancelButton;
    }

    public RenameOptions Options { get; private set; }
    protected virtual int MaxIdentifierLength {
      get { return 128; }
    }

    protected virtual string GetRenameText() {
      // The converted text, not the raw text, becomes NewName, and an empty result keeps OK
      // disabled.
      return nameConverter.Validate(edRename.Text, ValidateOptions.UnicodeCommon);
    }

    protected virtual void OnRenameTextChanged() {
      // Options is assigned only after InitializeComponent, so this guard skips any text change
      // that fires before the constructor reaches that point.
      if (Options != null) {
        Options.NewName = GetRenameText();
        btOk.Enabled = !string.IsNullOrEmpty(Options.NewName);
      }
    }

    protected virtual void OnApply() {
      DialogResult = DialogResult.OK;
    }

    protected override void SaveRegistryAdditionalInfo(RegistryKey key) {
      base.SaveRegistryAdditionalInfo(key);
      // Only an accepted dialog stores its options, so cancelling leaves the previously saved
      // choices in place.
      if (DialogResult == DialogResult.OK && Options != null) {
        Options.SaveToRegistry(key);
      }
    }

    protected override void LoadRegistryAdditionalInfo(RegistryKey key) {
      base.LoadRegistryAdditionalInfo(key);
      Options.LoadFromRegistry(key);
      // Refreshes the checkboxes from the values just loaded.
      Sync(true);
    }
  }

  partial class RenameForm {
    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.lbNewName = new DevExpress.XtraEditors.LabelControl();
      this.edRename = new DevExpress.XtraEditors.TextEdit();
      this.lbLocation = new DevExpress.XtraEditors.LabelControl();
      this.edLocation = new DevExpress.XtraEditors.TextEdit();
      this.chkPreview = new DevExpress.XtraEditors.CheckEdit();
      this.chkStrings = new DevExpress.XtraEditors.CheckEdit();
      this.chkComments = new DevExpress.XtraEditors.CheckEdit();
      this.chkOverloads = new DevExpress.XtraEditors.CheckEdit();
      this.btOk = new DevExpress.XtraEditors.SimpleButton();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.SuspendLayout();
      // 
      // lbNewName
      // 
      this.lbNewName.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbNewName.Location = new System.Drawing.Point(9, 6);
      this.lbNewName.Name = "lbNewName";
      this.lbNewName.Size = new System.Drawing.Size(50, 13);
      this.lbNewName.TabIndex = 0;
      this.lbNewName.Text = "&New name:";
      // 
      // tbRename
      // 
      this.edRename.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edRename.Location = new System.Drawing.Point(12, 22);
      this.edRename.Name = "tbRename";
      this.edRename.Size = new System.Drawing.Size(376, 20);
      this.edRename.TabIndex = 1;
      this.edRename.TextChanged += new System.EventHandler(this.edRename_TextChanged);
      // 
      // lbLocation
      // 
      this.lbLocation.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.lbLocation.Location = new System.Drawing.Point(9, 45);
      this.lbLocation.Name = "lbLocation";
      this.lbLocation.Size = new System.Drawing.Size(51, 13);
      this.lbLocation.TabIndex = 2;
      this.lbLocation.Text = "Location:";
      // 
      // tbLocation
      // 
      this.edLocation.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edLocation.Location = new System.Drawing.Point(12, 61);
      this.edLocation.Name = "tbLocation";
      this.edLocation.Properties.ReadOnly = true;
      this.edLocation.Size = new System.Drawing.Size(376, 20);
      this.edLocation.TabIndex = 3;
      // 
      // chkPreview
      // 
      this.chkPreview.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      this.chkPreview.Properties.AutoWidth = true;
      this.chkPreview.Checked = true;
      this.chkPreview.CheckState = CheckState.Checked;
      this.chkPreview.Location = new System.Drawing.Point(12, 92);
      this.chkPreview.Name = "chkPreview";
      this.chkPreview.TabIndex = 4;
      this.chkPreview.Text = "Pre&view reference changes";
      // 
      // chkStrings
      // 
      this.chkStrings.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      this.chkStrings.Properties.AutoWidth = true;
      this.chkStrings.Checked = true;
      this.chkStrings.CheckState = CheckState.Checked;
      this.chkStrings.Location = new System.Drawing.Point(12, 136);
      this.chkStrings.Name = "chkStrings";
      this.chkStrings.TabIndex = 5;
      this.chkStrings.Text = "Search in &strings";
      // 
      // chkComments
      // 
      this.chkComments.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      this.chkComments.Properties.AutoWidth = true;
      this.chkComments.Checked = true;
      this.chkComments.CheckState = CheckState.Checked;
      this.chkComments.Location = new System.Drawing.Point(12, 114);
      this.chkComments.Name = "chkComments";
      this.chkComments.TabIndex = 6;
      this.chkComments.Text = "Search in &comments";
      // 
      // chkOverloads
      // 
      this.chkOverloads.Anchor = AnchorStyles.Top | AnchorStyles.Left;
      this.chkOverloads.Properties.AutoWidth = true;
      this.chkOverloads.Location = new System.Drawing.Point(12, 158);
      this.chkOverloads.Name = "chkOverloads";
      this.chkOverloads.TabIndex = 7;
      this.chkOverloads.Text = "Rename overloads";
      this.chkOverloads.Visible = false;
      // 
      // btOk
      // 
      this.btOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btOk.Enabled = false;
      this.btOk.Location = new System.Drawing.Point(232, 180);
      this.btOk.Name = "btOk";
      this.btOk.Size = new System.Drawing.Size(75, 23);
      this.btOk.TabIndex = 8;
      this.btOk.Click += new System.EventHandler(this.btOk_Click);
      // 
      // btCancel
      // 
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
      this.btCancel.DialogResult = DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point(313, 180);
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size(75, 23);
      this.btCancel.TabIndex = 9;
      // 
      // RefactorRenameForm
      // 
      this.AcceptButton = this.btOk;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size(395, 215);
      this.Controls.Add(this.edLocation);
      this.Controls.Add(this.edRename);
      this.Controls.Add(this.btOk);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.chkOverloads);
      this.Controls.Add(this.chkComments);
      this.Controls.Add(this.chkStrings);
      this.Controls.Add(this.chkPreview);
      this.Controls.Add(this.lbLocation);
      this.Controls.Add(this.lbNewName);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(403, 249);
      this.Name = "RefactorRenameForm";
      this.Text = "Rename";
      this.Shown += new System.EventHandler(this.RefactorRenameForm_Shown);
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    private void InitializeStrings() {
      this.lbNewName.Text = ZalbeLiaRes.RenameForm_lbNewName_Text;
      this.lbLocation.Text = ZalbeLiaRes.RenameForm_lbLocation_Text;
      this.chkPreview.Text = ZalbeLiaRes.RenameForm_chkPreview_Text;
      this.chkStrings.Text = ZalbeLiaRes.RenameForm_chkStrings_Text;
      this.chkComments.Text = ZalbeLiaRes.RenameForm_chkComments_Text;
      this.chkOverloads.Text = ZalbeLiaRes.RenameForm_chkOverloads_Text;
      this.Text = ZalbeLiaRes.RenameForm_this_Text;
    }

    /// <summary>
    /// Sets the direction of the copy: true writes the options into the checkboxes, and false reads
    /// the checkboxes into the options.
    /// </summary>
    protected virtual void Sync(bool updateControls) {
      if (Options == null) {
        return;
      }

      if (updateControls) {
        chkPreview.Checked = Options.ShowPreview;
        chkStrings.Checked = Options.LookInStrings;
        chkComments.Checked = Options.LookInComments;
        chkOverloads.Checked = Options.RenameOverloads;
      }
      else {
        Options.ShowPreview = chkPreview.Checked;
        Options.LookInStrings = chkStrings.Checked;
        Options.LookInComments = chkComments.Checked;
        Options.RenameOverloads = chkOverloads.Checked;
      }
    }

    private void edRename_TextChanged(object sender, EventArgs e) {
      OnRenameTextChanged();
    }

    private void RefactorRenameForm_Shown(object sender, EventArgs e) {
      // Moves focus from the form itself to the name editor.
      if (Focused) {
        edRename.Select();
      }
    }

    private void btOk_Click(object sender, EventArgs e) {
      // The checkbox states must reach Options before OnApply, so that overrides of OnApply see
      // the current choices.
      Sync(false);
      OnApply();
    }
  }

  public class RenameOptions {
    const string KeyName = "Options";

    public string OldName;
    public string NewName;
    public bool ShowPreview;
    public bool LookInStrings;
    public bool LookInComments;
    public bool RenameOverloads;

    public void SaveToRegistry(RegistryKey key) {
      // Each bit marks a disabled option, so 0 means every option is on. For example, with only
      // ShowPreview false, f ends up as just NotShowPreview.
      uint f = 0;
      if (!ShowPreview) f = f | (uint)SqlRenameOptions.NotShowPreview;
      if (!LookInStrings) f = f | (uint)SqlRenameOptions.NotSearchInStrings;
      if (!LookInComments) f = f | (uint)SqlRenameOptions.NotSearchInComments;
      if (!RenameOverloads) f = f | (uint)SqlRenameOptions.NotRenameOverloads;
      key.SetValue(KeyName, f, RegistryValueKind.DWord);
    }

    public void LoadFromRegistry(RegistryKey key) {
      // A missing value defaults to 0 and turns every option on. A registry DWORD comes back as an
      // int, and the cast through int keeps its bits. Any non-int value leaves the fields
      // unchanged.
      object value = key.GetValue(KeyName, 0);
      if (value is int) {
        uint f = (uint)(int)value;
        ShowPreview = (f & (uint)SqlRenameOptions.NotShowPreview) == 0;
        LookInStrings = (f & (uint)SqlRenameOptions.NotSearchInStrings) == 0;
        LookInComments = (f & (uint)SqlRenameOptions.NotSearchInComments) == 0;
        RenameOverloads = (f & (uint)SqlRenameOptions.NotRenameOverloads) == 0;
      }
    }
  }
}
