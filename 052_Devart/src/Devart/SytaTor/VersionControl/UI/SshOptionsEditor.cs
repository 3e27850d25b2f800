/*
 * Lets the user edit SSH credentials in two checkable groups: a password, and a key file with its
 * passphrase. The constructor builds the controls first and then overwrites their captions with
 * localized resource text. BindOptions ties each control two-way to a V2YO property, so edits
 * reach the object as soon as a value changes. Call it once per editor, because WinForms rejects a
 * second binding to the same control property.
 */
using System.Windows.Forms;
using R2m5;

namespace Devart.SytaTor.VersionControl.UI
{
    internal partial class SshOptionsEditor : UserControl
    {
        public SshOptionsEditor() {
            InitializeComponent();
            LocalizeComponent();
        }

        #region Methods

        public void BindOptions(V2YO options)
        {
            this.edPassword.DataBindings.Add("EditValue", options, "Password", false, DataSourceUpdateMode.OnPropertyChanged);
            this.chkSavePassword.DataBindings.Add("Checked", options, "SavePassword", false, DataSourceUpdateMode.OnPropertyChanged);
            this.edKeyFile.DataBindings.Add("Text", options, "KeyFile", false, DataSourceUpdateMode.OnPropertyChanged);
            this.edPassphrase.DataBindings.Add("EditValue", options, "Passphrase", false, DataSourceUpdateMode.OnPropertyChanged);
            this.chkSavePassphrase.DataBindings.Add("Checked", options, "SavePassphrase", false, DataSourceUpdateMode.OnPropertyChanged);
            // The groups' own check boxes are bound as well, so PasswordChecked and KeyChecked
            // follow which group is ticked.
            this.chgbPassword.CheckEdit.DataBindings.Add("Checked", options, "PasswordChecked", false, DataSourceUpdateMode.OnPropertyChanged);
            this.chgbKey.CheckEdit.DataBindings.Add("Checked", options, "KeyChecked", false, DataSourceUpdateMode.OnPropertyChanged);
        }
        #endregion

        #region Event handling

        private void edKeyFile_ButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e) {
            using (OpenFileDialog openFileDialog = new OpenFileDialog()) {
                openFileDialog.CheckFileExists = true;
                openFileDialog.Title = "Select private key file";
                openFileDialog.Filter = Devart.Shell.GlossaryRes.AnyFileFilter;
                // On cancel the key file text stays as it was. Setting Text updates KeyFile
                // through the binding.
                if (openFileDialog.ShowDialog() == DialogResult.OK) {
                    this.edKeyFile.Text = openFileDialog.FileName;
                }
            }
        }
        #endregion
    }
}
