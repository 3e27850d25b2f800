using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Calendar;
using Devart.Shell.Controls;
using Devart.SytaTor.SqlServer;

namespace Devart.SytaTor.Wizards
{
	partial class SqlBackupOptionsPage
	{
		private LabelControl lbName;
		private TextEdit tbName;
		private LabelControl lbDescription;
		private MemoPopupEdit tbDescription;
		private LabelControl lbBackupSetWillExpire;
		private CheckEdit rbAfter;
		private CheckEdit rbOn;
		private SpinEdit tbAfter;
		private LabelControl lbAfterDays;
		private DateEdit dtEdit;
		private CheckEdit chkCompressBackup;
		private GroupControl gbBackupSet;
		private LabelControl lbAlgorithm;
		private ComboBoxEdit cbAlgorithm;
		private LabelControl lbCertificate;
		private ImageComboBoxEdit cbCertificate;
		private CheckGroupControl gbEncryptBackup;

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbName = new DevExpress.XtraEditors.LabelControl();
			this.tbName = new DevExpress.XtraEditors.TextEdit();
			this.lbDescription = new DevExpress.XtraEditors.LabelControl();
			this.tbDescription = new Devart.Shell.Controls.MemoPopupEdit();
			this.lbBackupSetWillExpire = new DevExpress.XtraEditors.LabelControl();
			this.rbAfter = new DevExpress.XtraEditors.CheckEdit();
			this.rbOn = new DevExpress.XtraEditors.CheckEdit();
			this.tbAfter = new DevExpress.XtraEditors.SpinEdit();
			this.lbAfterDays = new DevExpress.XtraEditors.LabelControl();
			this.dtEdit = new DevExpress.XtraEditors.DateEdit();
			this.chkCompressBackup = new DevExpress.XtraEditors.CheckEdit();
			this.gbBackupSet = new DevExpress.XtraEditors.GroupControl();
			this.lbAlgorithm = new DevExpress.XtraEditors.LabelControl();
			this.cbAlgorithm = new DevExpress.XtraEditors.ComboBoxEdit();
			this.lbCertificate = new DevExpress.XtraEditors.LabelControl();
			this.cbCertificate = new DevExpress.XtraEditors.ImageComboBoxEdit();
			this.gbEncryptBackup = new Devart.Shell.Controls.CheckGroupControl();
			this.SuspendLayout();
			this.cbCertificate.BeginInit();
			this.cbAlgorithm.BeginInit();
			//
			// lbName
			//
			this.lbName.Name = "lbName";
			this.lbName.Text = "N&ame:";
			this.lbName.Location = new System.Drawing.Point(10, 26);
			//
			// tbName
			//
			this.tbName.Name = "tbName";
			this.tbName.Location = new System.Drawing.Point(10, 43);
			this.tbName.Size = new System.Drawing.Size(221, 21);
			this.tbName.TabIndex = 0;
			this.tbName.TextChanged += updateButtons;

			//
			// lbDescription
			//
			this.lbDescription.Name = "lbDescription";
			this.lbDescription.Location = new System.Drawing.Point(241, 26);
			this.lbDescription.Text = "&Description:";
			//
			// tbDescription
			//
			this.tbDescription.Name = "tbDescription";
			this.tbDescription.Location = new System.Drawing.Point(241, 43);
			this.tbDescription.Size = new System.Drawing.Size(222, 21);
			this.tbDescription.TabIndex = 1;
			//
			// lbBackupSetWillExpire
			//
			this.lbBackupSetWillExpire.Name = "lbBackupSetWillExpire";
			this.lbBackupSetWillExpire.Location = new System.Drawing.Point(10, 73);
			this.lbBackupSetWillExpire.Text = "Backup set will expire:";
			//
			// rbAfter
			//
			this.rbAfter.Name = "rbAfter";
			this.rbAfter.Location = new System.Drawing.Point(16, 91);
			this.rbAfter.Text = "A&fter:";
			this.rbAfter.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbAfter.Properties.RadioGroupIndex = 0;
			this.rbAfter.Properties.AutoWidth = true;
			this.rbAfter.Checked = true;
			this.rbAfter.TabIndex = 2;
			this.rbAfter.CheckedChanged += rbAfter_CheckedChanged;
			//
			// rbOn
			//
			this.rbOn.Name = "rbOn";
			this.rbOn.Location = new System.Drawing.Point(16, 117);
			this.rbOn.Text = "&On:";
			this.rbOn.Properties.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.Radio;
			this.rbOn.Properties.RadioGroupIndex = 0;
			this.rbOn.Properties.AutoWidth = true;
			this.rbOn.TabIndex = 3;
			//
			// tbAfter
			//
			this.tbAfter.Name = "tbAfter";
			this.tbAfter.Location = new System.Drawing.Point(90, 91);
			this.tbAfter.Size = new System.Drawing.Size(100, 21);
			this.tbAfter.Properties.MinValue = 0;
			this.tbAfter.Properties.MaxValue = 9999;
			this.tbAfter.Properties.IsFloatValue = false;
			this.tbAfter.TabIndex = 4;
			//
			// lbAfterDays
			//
			this.lbAfterDays.Name = "lbAfterDays";
			this.lbAfterDays.Location = new System.Drawing.Point(195, 93);
			this.lbAfterDays.Text = "days";
			//
			// dtEdit
			//
			this.dtEdit.Name = "dtEdit";
			this.dtEdit.Location = new System.Drawing.Point(90, 117);
			this.dtEdit.Size = new System.Drawing.Size(100, 21);
			this.dtEdit.TabIndex = 5;
			this.dtEdit.Enabled = false;
			this.dtEdit.Properties.ShowClear = false;
			this.dtEdit.Properties.VistaDisplayMode = DevExpress.Utils.DefaultBoolean.False;
			this.dtEdit.DrawItem += dtEdit_DrawItem;
			this.dtEdit.EditValueChanging += dtEdit_EditValueChanging;
			//
			// chkCompressBackup
			//
			this.chkCompressBackup.Name = "chkCompressBackup";
			this.chkCompressBackup.Location = new System.Drawing.Point(10, 149);
			this.chkCompressBackup.Text = "Co&mpress backup";
			this.chkCompressBackup.Properties.AutoWidth = true;
			this.chkCompressBackup.TabIndex = 6;
			//
			// gbBackupSet
			//
			this.gbBackupSet.Name = "gbBackupSet";
			this.gbBackupSet.Size = new System.Drawing.Size(464, 175);
			this.gbBackupSet.Location = new System.Drawing.Point(12, 12);
			this.gbBackupSet.Text = "Backup set";
			this.gbBackupSet.Anchor |= AnchorStyles.Right;
			this.gbBackupSet.Controls.AddRange(new Control[] { 
			this.lbName, this.tbName, this.lbDescription, 
			this.tbDescription, this.lbBackupSetWillExpire, this.rbAfter, 
			this.rbOn, this.tbAfter, this.lbAfterDays, this.dtEdit,
			this.chkCompressBackup});
			//
			// lbAlgorithm
			//
			this.lbAlgorithm.Name = "lbAlgorithm";
			this.lbAlgorithm.Text = "A&lgorithm:";
			this.lbAlgorithm.Location = new System.Drawing.Point(10, 26);
			//
			// cbAlgorithm
			//
			this.cbAlgorithm.Name = "cbAlgorithm";
			this.cbAlgorithm.Location = new System.Drawing.Point(10, 43);
			this.cbAlgorithm.Size = new System.Drawing.Size(221, 21);
			this.cbAlgorithm.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.cbAlgorithm.Properties.HighlightedItemStyle = HighlightStyle.Skinned;
			this.cbAlgorithm.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo));
			this.cbAlgorithm.TabIndex = 8;
			this.cbAlgorithm.Enabled = false;
			this.cbAlgorithm.Properties.Items.AddRange(new object[] {
					"AES 128",
					"AES 192",
					"AES 256",
					"Triple DES"});
			this.cbAlgorithm.SelectedIndex = 0;
			//
			// lbCertificate
			//
			this.lbCertificate.Name = "lbCertificate";
			this.lbCertificate.Location = new System.Drawing.Point(241, 26);
			this.lbCertificate.Text = "Ce&rtificate or Asymmetric key:";
			//
			// cbCertificate
			//
			this.cbCertificate.Name = "cbCertificate";
			this.cbCertificate.Location = new System.Drawing.Point(241, 43);
			this.cbCertificate.Size = new System.Drawing.Size(222, 21);
			this.cbCertificate.Properties.HighlightedItemStyle = HighlightStyle.Skinned;
			this.cbCertificate.Properties.Buttons.Add(new EditorButton(ButtonPredefines.Combo));
			this.cbCertificate.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
			this.cbCertificate.Enabled = false;
			this.cbCertificate.SelectedValueChanged += updateButtons;
			this.cbCertificate.TabIndex = 9;
			//
			// gbEncryptBackup
			//
			this.gbEncryptBackup.Name = "gbEncryptBackup";
			this.gbEncryptBackup.Location = new System.Drawing.Point(12, 199);
			this.gbEncryptBackup.Text = "&Encrypt backup";
			this.gbEncryptBackup.Size = new System.Drawing.Size(464, 73);
			this.gbEncryptBackup.Anchor |= AnchorStyles.Right;
			this.gbEncryptBackup.TabIndex = 7;
			this.gbEncryptBackup.CheckedChanged += updateButtons;
			this.gbEncryptBackup.Controls.AddRange(new Control[]
			{
				this.lbAlgorithm, this.cbAlgorithm, this.lbCertificate, this.cbCertificate
			});
			//
			// SqlBackupOptionsPage
			//
			this.Controls.AddRange(new Control[] { 
			 	this.gbBackupSet, this.gbEncryptBackup
			});
			this.Resize += SqlBackupPage_Resize;
			this.SizeChanged += SqlBackupPage_Resize;
			this.cbCertificate.EndInit();
			this.cbAlgorithm.EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion

		private void InitializeStrings()
		{
			this.lbName.Text = MsSqlRes.SqlBackupOptionsPage_lbName_Text;
			this.lbDescription.Text = MsSqlRes.SqlBackupOptionsPage_lbDescription_Text;
			this.lbBackupSetWillExpire.Text = MsSqlRes.SqlBackupOptionsPage_lbBackupSetWillExpire_Text;
			this.rbAfter.Text = MsSqlRes.SqlBackupOptionsPage_rbAfter_Text;
			this.rbOn.Text = MsSqlRes.SqlBackupOptionsPage_rbOn_Text;
			this.lbAfterDays.Text = MsSqlRes.SqlBackupOptionsPage_lbAfterDays_Text;
			this.chkCompressBackup.Text = MsSqlRes.SqlBackupOptionsPage_chkCompressBackup_Text;
			this.gbBackupSet.Text = MsSqlRes.SqlBackupOptionsPage_gbBackupSet_Text;
			this.gbEncryptBackup.Text = MsSqlRes.SqlBackupOptionsPage_gbEncryptBackup_Text;
			this.lbAlgorithm.Text = MsSqlRes.SqlBackupOptionsPage_lbAlgorithm_Text;
			this.lbCertificate.Text = MsSqlRes.SqlBackupOptionsPage_lbCertificate_Text;
		}
	}
}
