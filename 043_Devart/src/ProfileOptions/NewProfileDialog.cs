/*
 * Shows a modal dialog for creating a new option profile, keeping all of its state in a
 * NewProfileModel. The profile name, destination folder and "activate" check box are bound both
 * ways to model properties, and the OK button's Enabled state follows the model's IsProfileValid.
 * The base-profile combo box is synchronised by hand through an event handler. The caller reads
 * the outcome through GetProfile and ShouldActivate, and OK only closes the dialog once any prompt
 * about overwriting an existing file has been accepted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.Controls;

using Devart.Shell;
using Devart.Shell.Controls;

namespace ProfileOptions
{
    internal class NewProfileDialog : SizeableDialog
    {
        /// <summary>
        /// Single source of truth for every field on the form; bindings, the error provider and the
        /// public getters all read it.
        /// </summary>
        private readonly NewProfileModel model;
        /// <summary>
        /// Folder used to seed the browse dialog when the model's destination is empty or no longer
        /// exists.
        /// </summary>
        private readonly string defaultFolder;

        public NewProfileDialog(IEnumerable<ProfileItem> profileItems, IOptionProfile optionProfile, string profileName, string profilesFolder, string helpKeyword = null)
        {
            InitializeComponent();
            // Must run after InitializeComponent so the resource strings replace the literal texts
            // the designer code assigns.
            LocalizeComponent();
            defaultFolder = profilesFolder;

            model = new NewProfileModel(profileItems, optionProfile, profileName, profilesFolder);
            if (helpKeyword != null)
            {
                HelpKeyword = helpKeyword;
            }

            // OnPropertyChanged pushes each edit into the model immediately, so IsProfileValid and
            // the OK button update while the user types rather than on focus loss.
            chbActivate.DataBindings.Add("EditValue", model, "Activate", false, DataSourceUpdateMode.OnPropertyChanged);

            cbBaseProfile.Properties.Items.AddRange(model.GetBaseProfileItems());
            cbBaseProfile.SelectedItem = model.BaseProfileItems;
            // The handler is attached only after the initial selection is set, so that assignment
            // does not write back into the model.
            cbBaseProfile.SelectedValueChanged += cbBaseProfile_SelectedValueChanged;

            edFilePath.DataBindings.Add("EditValue", model, "DestinationFolder", false, DataSourceUpdateMode.OnPropertyChanged);
            edProfileName.DataBindings.Add("EditValue", model, "NewProfileName", false, DataSourceUpdateMode.OnPropertyChanged);
            btOk.DataBindings.Add("Enabled", model, "IsProfileValid", false, DataSourceUpdateMode.OnPropertyChanged);

            // Lets the error provider show validation messages exposed by the model next to the
            // bound editors.
            errMessageProvider.DataSource = model;
        }

        public ProfileItem GetProfile()
        {
            // Builds the profile from whatever the model currently holds; nothing here checks that
            // the dialog was confirmed.
            return model.CreateProfile();
        }

        [SpecialName]
        public bool ShouldActivate()
        {
            return model.Activate;
        }

        private void btOk_Click(object sender, EventArgs e)
        {
            // If the target file exists and the user declines to overwrite it, the method returns
            // without setting DialogResult, so the dialog stays open for another name or folder.
            if (File.Exists(model.GetProfileFilePath()) && !ServiceManager.Messages.AskQuestion(this, string.Format(UISR.OptionsProfileNewDialog_ErrorMsg_FileExists, model.GetProfileFilePath())))
            {
                return;
            }

            // Setting DialogResult on a modal form closes it.
            DialogResult = DialogResult.OK;
        }

        private void edFilePath_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
        {
            string text = model.DestinationFolder;

            // Example: a folder typed by hand that was since deleted fails Directory.Exists, so
            // browsing starts at defaultFolder instead.
            if (string.IsNullOrEmpty(text) || !Directory.Exists(text))
            {
                text = defaultFolder;
            }

            FolderBrowserDialogExtended folderBrowserDialogExtended = new FolderBrowserDialogExtended();
            folderBrowserDialogExtended.DirectoryPath = text;

            if (folderBrowserDialogExtended.ShowDialog() == DialogResult.OK)
            {
                // Assigning through the model, not the editor, lets the binding refresh edFilePath
                // and revalidate.
                model.DestinationFolder = folderBrowserDialogExtended.DirectoryPath;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl lbProfileName;
        private DevExpress.XtraEditors.LabelControl lbCopySettings;
        private DevExpress.XtraEditors.LabelControl lbPath;
        private DevExpress.XtraEditors.SimpleButton btOk;
        private DevExpress.XtraEditors.SimpleButton btCancel;
        private DevExpress.XtraEditors.ComboBoxEdit cbBaseProfile;
        private DevExpress.XtraEditors.TextEdit edProfileName;
        private DevExpress.XtraEditors.ButtonEdit edFilePath;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider errMessageProvider;
        private System.Windows.Forms.TableLayoutPanel tlpButtons;
        private BorderControl borderControl;
        private DevExpress.XtraEditors.CheckEdit chbActivate;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.lbProfileName = new DevExpress.XtraEditors.LabelControl();
            this.lbCopySettings = new DevExpress.XtraEditors.LabelControl();
            this.lbPath = new DevExpress.XtraEditors.LabelControl();
            this.edProfileName = new DevExpress.XtraEditors.TextEdit();
            this.cbBaseProfile = new DevExpress.XtraEditors.ComboBoxEdit();
            this.edFilePath = new DevExpress.XtraEditors.ButtonEdit();
            this.chbActivate = new DevExpress.XtraEditors.CheckEdit();
            this.tlpButtons = new System.Windows.Forms.TableLayoutPanel();
            this.btCancel = new DevExpress.XtraEditors.SimpleButton();
            this.btOk = new DevExpress.XtraEditors.SimpleButton();
            this.borderControl = new Devart.Shell.Controls.BorderControl();
            this.errMessageProvider = new DevExpress.XtraEditors.DXErrorProvider.DXErrorProvider();
            this.tlpMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edProfileName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edProfileName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFilePath)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFilePath.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbActivate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbActivate.Properties)).BeginInit();
            this.tlpButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errMessageProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.AutoSize = true;
            this.tlpMain.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tlpMain.ColumnCount = 2;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Controls.Add(this.lbProfileName, 0, 0);
            this.tlpMain.Controls.Add(this.lbCopySettings, 0, 1);
            this.tlpMain.Controls.Add(this.lbPath, 0, 2);
            this.tlpMain.Controls.Add(this.edProfileName, 1, 0);
            this.tlpMain.Controls.Add(this.cbBaseProfile, 1, 1);
            this.tlpMain.Controls.Add(this.edFilePath, 1, 2);
            this.tlpMain.Controls.Add(this.chbActivate, 1, 3);
            this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpMain.Location = new System.Drawing.Point(0, 0);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(0);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.Padding = new System.Windows.Forms.Padding(12);
            this.tlpMain.RowCount = 4;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Size = new System.Drawing.Size(354, 122);
            this.tlpMain.TabIndex = 0;
            // 
            // lbProfileName
            // 
            this.lbProfileName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbProfileName.Location = new System.Drawing.Point(12, 15);
            this.lbProfileName.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
            this.lbProfileName.Name = "lbProfileName";
            this.lbProfileName.Size = new System.Drawing.Size(31, 13);
            this.lbProfileName.TabIndex = 0;
            this.lbProfileName.Text = "&Name:";
            // 
            // lbCopySettings
            // 
            this.lbCopySettings.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbCopySettings.Location = new System.Drawing.Point(12, 43);
            this.lbCopySettings.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
            this.lbCopySettings.Name = "lbCopySettings";
            this.lbCopySettings.Size = new System.Drawing.Size(95, 13);
            this.lbCopySettings.TabIndex = 2;
            this.lbCopySettings.Text = "Cop&y settings from:";
            // 
            // lbPath
            // 
            this.lbPath.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbPath.Location = new System.Drawing.Point(12, 71);
            this.lbPath.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
            this.lbPath.Name = "lbPath";
            this.lbPath.Size = new System.Drawing.Size(59, 13);
            this.lbPath.TabIndex = 4;
            this.lbPath.Text = "Profile &folder:";
            // 
            // edProfileName
            // 
            this.edProfileName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.edProfileName.Location = new System.Drawing.Point(111, 12);
            this.edProfileName.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.edProfileName.Name = "edProfileName";
            this.edProfileName.Size = new System.Drawing.Size(231, 20);
            this.edProfileName.TabIndex = 1;
            // 
            // cbBaseProfile
            // 
            this.cbBaseProfile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.cbBaseProfile.Location = new System.Drawing.Point(111, 40);
            this.cbBaseProfile.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.cbBaseProfile.Name = "cbBaseProfile";
            this.cbBaseProfile.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo));
            this.cbBaseProfile.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbBaseProfile.Size = new System.Drawing.Size(231, 20);
            this.cbBaseProfile.TabIndex = 3;
            // 
            // edFilePath
            // 
            this.edFilePath.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.edFilePath.Location = new System.Drawing.Point(111, 68);
            this.edFilePath.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
            this.edFilePath.Name = "edFilePath";
            this.edFilePath.Properties.Buttons.Add(new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Ellipsis));
            this.edFilePath.Size = new System.Drawing.Size(231, 20);
            this.edFilePath.TabIndex = 5;
            this.edFilePath.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edFilePath_ButtonClick);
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
            this.btCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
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
            this.btOk.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.btOk.Location = new System.Drawing.Point(188, 9);
            this.btOk.Margin = new System.Windows.Forms.Padding(0, 8, 8, 8);
            this.btOk.Name = "btOk";
            this.btOk.TabIndex = 7;
            this.btOk.Size = new System.Drawing.Size(75, 23);
            this.btOk.Text = "&OK";
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // borderControl
            // 
            this.borderControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tlpButtons.SetColumnSpan(this.borderControl, 3);
            this.borderControl.Location = new System.Drawing.Point(0, 0);
            this.borderControl.Margin = new System.Windows.Forms.Padding(0);
            this.borderControl.Name = "borderControl";
            this.borderControl.Size = new System.Drawing.Size(354, 1);
            this.borderControl.TabIndex = 9;
            // 
            // errMessageProvider
            // 
            this.errMessageProvider.ContainerControl = this;
            // 
            // OptionsProfileNewDialog
            // 
            this.AcceptButton = this.btOk;
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.CancelButton = this.btCancel;
            this.ClientSize = new System.Drawing.Size(354, 162);
            this.Controls.Add(this.tlpMain);
            this.Controls.Add(this.tlpButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "OptionsProfileNewDialog";
            this.Text = "New Profile";
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edProfileName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edProfileName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbBaseProfile)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFilePath.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edFilePath)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbActivate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chbActivate)).EndInit();
            this.tlpButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.errMessageProvider)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void LocalizeComponent()
        {
            this.lbProfileName.Text = Devart.SytaTor.UIRes.NewProfileDialog_lbProfileName_Text;
            this.lbCopySettings.Text = Devart.SytaTor.UIRes.NewProfileDialog_lbCopySettings_Text;
            this.lbPath.Text = Devart.SytaTor.UIRes.NewProfileDialog_lbPath_Text;
            this.btOk.Text = Devart.SytaTor.UIRes.NewProfileDialog_btOk_Text;
            this.btCancel.Text = Devart.SytaTor.UIRes.NewProfileDialog_btCancel_Text;
            this.Text = Devart.SytaTor.UIRes.NewProfileDialog_this_Text;
            this.chbActivate.Properties.Caption = Devart.SytaTor.UIRes.NewProfileDialog_chbActivate_Properties_Caption;
        }

        private void cbBaseProfile_SelectedValueChanged(object sender, EventArgs e)
        {
            // Copies the selection into the model manually because the combo box has no data
            // binding.
            model.BaseProfileItems = (BaseProfileItem)cbBaseProfile.SelectedItem;
        }
    }
}
