namespace Devart.SytaTor.VersionControl.UI
{
        partial class SshOptionsEditor
        {
            private System.ComponentModel.IContainer components;

            private global::System.Windows.Forms.TableLayoutPanel tlpMain;
            private global::Devart.Shell.Controls.CheckGroupControl chgbPassword;
            private global::System.Windows.Forms.TableLayoutPanel tlpPassword;
            private global::Devart.Windows.Forms.XtraEditors.DPasswordEdit edPassword;
            private global::DevExpress.XtraEditors.LabelControl lbPassword;
            private global::Devart.Shell.Controls.CheckGroupControl chgbKey;
            private global::System.Windows.Forms.TableLayoutPanel tlpKey;
            private global::Devart.Windows.Forms.XtraEditors.DPasswordEdit edPassphrase;
            private global::DevExpress.XtraEditors.LabelControl lbKey;
            private global::DevExpress.XtraEditors.LabelControl lbPassphrase;
            private global::DevExpress.XtraEditors.ButtonEdit edKeyFile;
            private global::DevExpress.XtraEditors.CheckEdit chkSavePassword;
            private global::DevExpress.XtraEditors.CheckEdit chkSavePassphrase;
        }
}
