namespace Devart.SytaTor.SqlServer
{
  partial class SqlChangePasswordForm
  {
    private System.ComponentModel.IContainer components = null;

    private System.Windows.Forms.TableLayoutPanel tlpMain;
    private DevExpress.XtraEditors.LabelControl lbServer;
    private DevExpress.XtraEditors.LabelControl lbLogin;
    private DevExpress.XtraEditors.LabelControl lbNewPassword;
    private DevExpress.XtraEditors.LabelControl lbConfirmPassword;
    private DevExpress.XtraEditors.TextEdit edConfirmPassword;
    private DevExpress.XtraEditors.SimpleButton btOk;
    private DevExpress.XtraEditors.TextEdit edNewPassword;
    private DevExpress.XtraEditors.TextEdit edLogin;
    private DevExpress.XtraEditors.LabelControl lbDescription;
    private DevExpress.XtraEditors.SimpleButton btCancel;
    private System.Windows.Forms.TableLayoutPanel tlpFooter;
    private System.Windows.Forms.PictureBox imgKey;
    private System.Windows.Forms.TableLayoutPanel tlpServerPicture;
    private DevExpress.XtraEditors.LabelControl lbServerName;
    private DevExpress.XtraEditors.PanelControl pnMain;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      if ( disposing && ( components != null ) )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
      this.tlpServerPicture = new System.Windows.Forms.TableLayoutPanel();
      this.imgKey = new System.Windows.Forms.PictureBox();
      this.lbServer = new DevExpress.XtraEditors.LabelControl();
      this.lbServerName = new DevExpress.XtraEditors.LabelControl();
      this.lbLogin = new DevExpress.XtraEditors.LabelControl();
      this.lbNewPassword = new DevExpress.XtraEditors.LabelControl();
      this.lbConfirmPassword = new DevExpress.XtraEditors.LabelControl();
      this.edConfirmPassword = new DevExpress.XtraEditors.TextEdit();
      this.edNewPassword = new DevExpress.XtraEditors.TextEdit();
      this.edLogin = new DevExpress.XtraEditors.TextEdit();
      this.lbDescription = new DevExpress.XtraEditors.LabelControl();
      this.tlpFooter = new System.Windows.Forms.TableLayoutPanel();
      this.btCancel = new DevExpress.XtraEditors.SimpleButton();
      this.btOk = new DevExpress.XtraEditors.SimpleButton();
      this.pnMain = new DevExpress.XtraEditors.PanelControl();
      this.tlpMain.SuspendLayout();
      this.tlpServerPicture.SuspendLayout();
      ( (System.ComponentModel.ISupportInitialize)( this.imgKey ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edConfirmPassword ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edConfirmPassword.Properties ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edNewPassword ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edNewPassword.Properties ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edLogin ) ).BeginInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edLogin.Properties ) ).BeginInit();
      this.tlpFooter.SuspendLayout();
      ( (System.ComponentModel.ISupportInitialize) ( this.pnMain ) ).BeginInit();
      this.pnMain.SuspendLayout();
      this.SuspendLayout();
      //
      // tlpMain
      //
      this.tlpMain.AutoSize = true;
      this.tlpMain.ColumnCount = 2;
      this.tlpMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpMain.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpMain.Controls.Add( this.tlpServerPicture, 0, 0 );
      this.tlpMain.Controls.Add( this.lbLogin, 0, 2 );
      this.tlpMain.Controls.Add( this.lbNewPassword, 0, 3 );
      this.tlpMain.Controls.Add( this.lbConfirmPassword, 0, 4 );
      this.tlpMain.Controls.Add( this.edConfirmPassword, 1, 4 );
      this.tlpMain.Controls.Add( this.edNewPassword, 1, 3 );
      this.tlpMain.Controls.Add( this.edLogin, 1, 2 );
      this.tlpMain.Controls.Add( this.lbDescription, 0, 1 );
      this.tlpMain.Controls.Add( this.tlpFooter, 0, 5 );
      this.tlpMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpMain.Location = new System.Drawing.Point( 2, 2 );
      this.tlpMain.Margin = new System.Windows.Forms.Padding( 0 );
      this.tlpMain.Name = "tlpMain";
      this.tlpMain.Padding = new System.Windows.Forms.Padding ( 8 );
      this.tlpMain.RowCount = 3;
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpMain.Size = new System.Drawing.Size( 366, 214 );
      this.tlpMain.TabIndex = 0;
      //
      // tlpServerPicture
      //
      this.tlpServerPicture.AutoSize = true;
      this.tlpServerPicture.ColumnCount = 4;
      this.tlpMain.SetColumnSpan( this.tlpServerPicture, 2 );
      this.tlpServerPicture.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpServerPicture.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpServerPicture.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
      this.tlpServerPicture.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpServerPicture.Controls.Add( this.imgKey, 3, 0 );
      this.tlpServerPicture.Controls.Add( this.lbServer, 0, 1 );
      this.tlpServerPicture.Controls.Add( this.lbServerName, 1, 1 );
      this.tlpServerPicture.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpServerPicture.Location = new System.Drawing.Point( 8, 8 );
      this.tlpServerPicture.Margin = new System.Windows.Forms.Padding( 0 );
      this.tlpServerPicture.Name = "tlpServerPicture";
      this.tlpServerPicture.RowCount = 3;
      this.tlpServerPicture.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 50F ) );
      this.tlpServerPicture.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpServerPicture.RowStyles.Add( new System.Windows.Forms.RowStyle( System.Windows.Forms.SizeType.Percent, 50F ) );
      this.tlpServerPicture.Size = new System.Drawing.Size( 350, 49 );
      this.tlpServerPicture.TabIndex = 1;
      //
      // imgKey
      //
      this.imgKey.Dock = System.Windows.Forms.DockStyle.Fill;
      this.imgKey.Location = new System.Drawing.Point( 302, 0 );
      this.imgKey.Margin = new System.Windows.Forms.Padding( 0 );
      this.imgKey.Name = "imgKey";
      this.tlpServerPicture.SetRowSpan( this.imgKey, 3 );
      this.imgKey.Size = new System.Drawing.Size( 48, 49 );
      this.imgKey.TabIndex = 11;
      this.imgKey.TabStop = false;
      //
      // lbServer
      //
      this.lbServer.Location = new System.Drawing.Point( 0, 18 );
      this.lbServer.Margin = new System.Windows.Forms.Padding( 0 );
      this.lbServer.Name = "lbServer";
      this.lbServer.Size = new System.Drawing.Size( 36, 13 );
      this.lbServer.TabIndex = 0;
      this.lbServer.Text = "Server:";
      //
      // lbServerName
      //
      this.lbServerName.Appearance.Font = new System.Drawing.Font( "Tahoma", 8.25F, System.Drawing.FontStyle.Bold );
      this.lbServerName.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbServerName.Location = new System.Drawing.Point( 40, 18 );
      this.lbServerName.Margin = new System.Windows.Forms.Padding( 4, 0, 0, 0 );
      this.lbServerName.Name = "lbServerName";
      this.lbServerName.Size = new System.Drawing.Size( 21, 13 );
      this.lbServerName.TabIndex = 1;
      this.lbServerName.Text = "{0}";
      //
      // lbLogin
      //
      this.lbLogin.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbLogin.Location = new System.Drawing.Point( 8, 102 );
      this.lbLogin.Margin = new System.Windows.Forms.Padding( 0, 11, 0, 0 );
      this.lbLogin.Name = "lbLogin";
      this.lbLogin.Size = new System.Drawing.Size( 29, 13 );
      this.lbLogin.TabIndex = 4;
      this.lbLogin.Text = "Login:";
      //
      // lbNewPassword
      //
      this.lbNewPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbNewPassword.Location = new System.Drawing.Point( 8, 131 );
      this.lbNewPassword.Margin = new System.Windows.Forms.Padding( 0, 11, 0, 0 );
      this.lbNewPassword.Name = "lbNewPassword";
      this.lbNewPassword.Size = new System.Drawing.Size( 74, 13 );
      this.lbNewPassword.TabIndex = 6;
      this.lbNewPassword.Text = "&New Password:";
      //
      // lbConfirmPassword
      //
      this.lbConfirmPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lbConfirmPassword.Location = new System.Drawing.Point( 8, 159 );
      this.lbConfirmPassword.Margin = new System.Windows.Forms.Padding( 0, 11, 0, 0 );
      this.lbConfirmPassword.Name = "lbConfirmPassword";
      this.lbConfirmPassword.Size = new System.Drawing.Size( 90, 13 );
      this.lbConfirmPassword.TabIndex = 8;
      this.lbConfirmPassword.Text = "Con&firm Password:";
      //
      // edConfirmPassword
      //
      this.edConfirmPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edConfirmPassword.Location = new System.Drawing.Point( 102, 156 );
      this.edConfirmPassword.Margin = new System.Windows.Forms.Padding( 4, 8, 0, 0 );
      this.edConfirmPassword.Name = "edConfirmPassword";
      this.edConfirmPassword.Properties.UseSystemPasswordChar = true;
      this.edConfirmPassword.Size = new System.Drawing.Size( 256, 20 );
      this.edConfirmPassword.TabIndex = 9;
      //
      // edNewPassword
      //
      this.edNewPassword.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edNewPassword.EditValue = "";
      this.edNewPassword.Location = new System.Drawing.Point( 102, 128 );
      this.edNewPassword.Margin = new System.Windows.Forms.Padding( 4, 8, 0, 0 );
      this.edNewPassword.Name = "edNewPassword";
      this.edNewPassword.Properties.UseSystemPasswordChar = true;
      this.edNewPassword.Size = new System.Drawing.Size( 256, 20 );
      this.edNewPassword.TabIndex = 7;
      //
      // edLogin
      //
      this.edLogin.Dock = System.Windows.Forms.DockStyle.Fill;
      this.edLogin.Enabled = false;
      this.edLogin.Location = new System.Drawing.Point( 102, 99 );
      this.edLogin.Margin = new System.Windows.Forms.Padding( 4, 8, 0, 0 );
      this.edLogin.Name = "edLogin";
      this.edLogin.Properties.AutoHeight = false;
      this.edLogin.Size = new System.Drawing.Size( 256, 21 );
      this.edLogin.TabIndex = 5;
      //
      // lbDescription
      //
      this.lbDescription.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
      this.tlpMain.SetColumnSpan( this.lbDescription, 2 );
      this.lbDescription.Location = new System.Drawing.Point( 8, 65 );
      this.lbDescription.Margin = new System.Windows.Forms.Padding( 0, 8, 0, 0 );
      this.lbDescription.Name = "lbDescription";
      this.lbDescription.Size = new System.Drawing.Size( 340, 26 );
      this.lbDescription.TabIndex = 3;
      this.lbDescription.Text = "Your password is expired. You must enter another password before you log on.";
      //
      // tlpFooter
      //
      this.tlpFooter.AutoSize = true;
      this.tlpFooter.ColumnCount = 3;
      this.tlpMain.SetColumnSpan( this.tlpFooter, 2 );
      this.tlpFooter.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Percent, 100F ) );
      this.tlpFooter.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpFooter.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle() );
      this.tlpFooter.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle( System.Windows.Forms.SizeType.Absolute, 20F ) );
      this.tlpFooter.Controls.Add( this.btCancel, 2, 0 );
      this.tlpFooter.Controls.Add( this.btOk, 1, 0 );
      this.tlpFooter.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tlpFooter.Location = new System.Drawing.Point( 8, 176 );
      this.tlpFooter.Margin = new System.Windows.Forms.Padding( 0 );
      this.tlpFooter.Name = "tlpFooter";
      this.tlpFooter.RowCount = 1;
      this.tlpFooter.RowStyles.Add( new System.Windows.Forms.RowStyle() );
      this.tlpFooter.Size = new System.Drawing.Size( 350, 31 );
      this.tlpFooter.TabIndex = 10;
      //
      // btCancel
      //
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Location = new System.Drawing.Point( 274, 8 );
      this.btCancel.Margin = new System.Windows.Forms.Padding( 4, 8, 0, 0 );
      this.btCancel.Name = "btCancel";
      this.btCancel.Size = new System.Drawing.Size( 76, 23 );
      this.btCancel.TabIndex = 11;
      this.btCancel.Text = "&Cancel";
      //
      // btOk
      //
      this.btOk.Location = new System.Drawing.Point( 192, 8 );
      this.btOk.Margin = new System.Windows.Forms.Padding( 4, 8, 0, 0 );
      this.btOk.Name = "btOk";
      this.btOk.Size = new System.Drawing.Size( 78, 23 );
      this.btOk.TabIndex = 10;
      this.btOk.Text = "&OK";
      this.btOk.Click += new System.EventHandler( this.OnBtOkClick );
      //
      // pnMain
      //
      this.pnMain.AutoSize = true;
      this.pnMain.Controls.Add( this.tlpMain );
      this.pnMain.Dock = System.Windows.Forms.DockStyle.Fill;
      this.pnMain.Location = new System.Drawing.Point( 0, 0 );
      this.pnMain.Name = "pnMain";
      this.pnMain.Size = new System.Drawing.Size( 370, 218 );
      this.pnMain.TabIndex = 1;
      //
      // SqlChangePasswordFrom
      //
      this.AcceptButton = this.btOk;
      this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.AutoSize = true;
      this.CancelButton = this.btCancel;
      this.ClientSize = new System.Drawing.Size( 370, 218 );
      this.Controls.Add( this.pnMain );
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.Name = "SqlChangePasswordFrom";
      this.Text = "Change Password";
      this.tlpMain.ResumeLayout( false );
      this.tlpMain.PerformLayout();
      this.tlpServerPicture.ResumeLayout( false );
      this.tlpServerPicture.PerformLayout();
      ( (System.ComponentModel.ISupportInitialize) ( this.imgKey ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edConfirmPassword.Properties ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edConfirmPassword ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edNewPassword.Properties ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edNewPassword ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edLogin.Properties ) ).EndInit();
      ( (System.ComponentModel.ISupportInitialize) ( this.edLogin ) ).EndInit();
      this.tlpFooter.ResumeLayout( false );
      ( (System.ComponentModel.ISupportInitialize) ( this.pnMain ) ).EndInit();
      this.pnMain.ResumeLayout( false );
      this.pnMain.PerformLayout();
      this.ResumeLayout( false );
      this.PerformLayout();
    }

    #endregion

    /// <summary>
    /// Localizing Controls
    /// </summary>
    private void InitializeLocalization()
    {
      this.lbServer.Text = MsSqlRes.SqlChangePasswordFrom_lbServer_Text;
      this.lbServerName.Text = MsSqlRes.SqlChangePasswordFrom_lbServerName_Text;
      this.lbLogin.Text = MsSqlRes.SqlChangePasswordFrom_lbLogin_Text;
      this.lbNewPassword.Text = MsSqlRes.SqlChangePasswordFrom_lbNewPassword_Text;
      this.lbConfirmPassword.Text = MsSqlRes.SqlChangePasswordFrom_lbConfirmPassword_Text;
      this.lbDescription.Text = MsSqlRes.SqlChangePasswordFrom_lbDescription_Text;
      this.btCancel.Text = MsSqlRes.SqlChangePasswordFrom_btCancel_Text;
      this.btOk.Text = MsSqlRes.SqlChangePasswordFrom_btOk_Text;
      this.Text = MsSqlRes.SqlChangePasswordFrom_this_Text;
    }
  }
}
