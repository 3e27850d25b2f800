namespace Devart.SytaTor.SqlServer
{
  using System;
  using System.Data.Common;
  using System.ComponentModel;
  using System.Drawing;
  using System.ComponentModel.Design;
  using System.Windows.Forms;

  using Devart.Data.SqlServer;
  using Devart.SytaTor;
  using Devart.Shell;
  using Devart.Shell.Controls;
  using Devart.Shell.UI;
  using Devart.SytaTor.Controls;

  internal partial class SqlChangePasswordForm : SizeableDialog
  {
    SqlChangePasswordLoginInfo loginInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:SqlChangePasswordForm"/> class.
    /// </summary>
    public SqlChangePasswordForm()
    {
      this.InitializeComponent();
      this.InitializeLocalization();

      // The key image is loaded only when the visual style service is registered; otherwise the
      // picture box stays empty.
      if ( ServiceManager.TryGetService<IVisualStyleService>() != null )
        this.imgKey.Image = ServiceManager.Images.GetImage( UI.Img.Key64x64, 48, 48 );
    }

    /// <summary>
    /// Requires loginInfo to be set first; binding to a null data source leaves the editors
    /// unbound.
    /// </summary>
    private void InitializeBindings()
    {
      this.edLogin.DataBindings.Add( "Text", this.loginInfo, "Login" );
      this.edNewPassword.DataBindings.Add( "Text", this.loginInfo, "NewPassword" );
      this.edConfirmPassword.DataBindings.Add( "Text", this.loginInfo, "ConfirmPassword" );
      this.lbServerName.DataBindings.Add( "Text", this.loginInfo, "Server" );
    }

    /// <summary>
    /// Sets the <see cref="IDataConnectionSupport"/> instance that represents sql conection info that should cnahged password.
    /// </summary>
    /// <param name="connectionSupport"><see cref="IDataConnectionSupport"/> instance that represents sql conection info that should cnahged password.</param>
    public void SetConnectionSupport( IDataConnectionSupport connectionSupport )
    {
      // Must run before the dialog is shown, since OK validates through loginInfo and would fail
      // on null.
      this.loginInfo = new SqlChangePasswordLoginInfo( connectionSupport );
      this.InitializeBindings();
    }

    private void OnBtOkClick( object sender, EventArgs e )
    {
      // The dialog stays open on a mismatch, a blank password or a server error, so the user can
      // correct the input.
      if ( this.loginInfo.Validate( this ) )
      {
        this.DialogResult = DialogResult.OK;
        this.Close();
      }
    }
  }

  internal class SqlChangePasswordLoginInfo
  {
    private string login;
    private string server;
    private string newPassword;
    private string confirmPassword;

    private SqlDataConnectionSupport dataConnectionSupport;


    /// <summary>
    /// Initializes a new instance of the <see cref="T:SqlChangePasswordLoginInfo"/> class.
    /// </summary>
    /// <param name="connectionSupport"><see cref="IDataConnectionSupport"/> instance that represents sql conection info that should cnahged password.</param>
    public SqlChangePasswordLoginInfo( IDataConnectionSupport connectionSupport )
    {
      // The cast throws InvalidCastException for any connection support that is not the SQL Server
      // one.
      this.dataConnectionSupport = (SqlDataConnectionSupport) connectionSupport;
      var builder = new SqlConnectionStringBuilder( connectionSupport.ConnectionString );
      this.Login = builder.UserID;
      this.Server = builder.DataSource;
    }

    /// <summary>
    /// Gets user name.
    /// </summary>
    [Bindable( true )]
    public string Login
    {
      get { return this.login; }
      private set { this.login = value; }
    }

    /// <summary>
    /// Gets sql server name. 
    /// </summary>
    [Bindable( true )]
    public string Server
    {
      get { return this.server; }
      private set { this.server = value; }
    }

    /// <summary>
    /// Gets or sets new password.
    /// </summary>
    [Bindable( true )]
    public string NewPassword
    {
      get { return this.newPassword; }
      set { this.newPassword = value; }
    }

    /// <summary>
    /// Gets or sets confirmation of new password.
    /// </summary>
    [Bindable( true )]
    public string ConfirmPassword
    {
      get { return this.confirmPassword; }
      set { this.confirmPassword = value; }
    }

    /// <summary>
    /// Returns true if all data is entered correctly; Otherwise returns false.
    /// </summary>
    /// <param name="owner">Parent form</param>
    public bool Validate( IWin32Window owner )
    {
      // Checked before the blank test, so two different entries report a mismatch even when one is
      // empty.
      if ( this.NewPassword != this.ConfirmPassword )
      {
        ServiceManager.Messages.ShowError( owner, MsSqlSR.SqlChangePasswordFrom_Warning_NotEqualPasswords );
        return false;
      }
      // Whitespace-only passwords such as "   " are rejected along with null and empty ones.
      if ( string.IsNullOrWhiteSpace( this.NewPassword ) )
      {
        ServiceManager.Messages.ShowError( owner, MsSqlSR.SqlChangePasswordFrom_Warning_EmptyPassword );
        return false;
      }
      try
      {
        // Uses the stored connection string, which still holds the expired password the server
        // expects.
        SqlConnection.ChangePassword( this.dataConnectionSupport.ConnectionString, this.NewPassword );
      }
      catch ( DbException ex )
      {
        ServiceManager.Messages.ShowError( owner, ex.Message );
        return false;
      }
      // Runs only after the server accepted the change; a failure leaves the stored connection
      // string untouched.
      var connectionString = new SqlConnectionStringBuilder( this.dataConnectionSupport.ConnectionString );
      connectionString.Password = this.NewPassword;
      this.dataConnectionSupport.ConnectionString = connectionString.ToString();
      return true;
    }
  }
}
