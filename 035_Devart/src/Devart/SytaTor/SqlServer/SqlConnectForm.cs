/*
 * Shows the SQL Server connection dialog on top of ConnectFormBase. FillControls registers a
 * "General" authentication group, which holds the SqlAuthenticationControl that
 * CreateAuthenticationControl returns, and loads it from the connection string builder.
 * BuildConnectionString later copies the edited values back into a builder. While the dialog is
 * open, edits to the database box refresh the second info line, and a Connect click stores the
 * typed login in the recent-users list.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Interfaces.Compare;
using Devart.SytaTor.Interfaces.DbObjects;
using Devart.SytaTor.Interfaces.Scripting;
using Devart.SytaTor.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Interfaces;
using Devart.Shell.Interfaces.Backup;
using Devart.Shell.Utils;
using DevExpress.Data.Filtering;
using DevExpress.Utils;
using DevExpress.Utils.Design;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Drawing.Animation;
using DevExpress.Utils.Drawing.Helpers;
using DevExpress.Utils.Editors;
using DevExpress.Utils.Gesture;
using DevExpress.Utils.Menu;
using DevExpress.Utils.Paint;
using DevExpress.Utils.Serializing;
using DevExpress.Utils.Text;
using DevExpress.Utils.Text.Internal;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.Gallery;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Design;
using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Filtering;
using DevExpress.XtraEditors.Filtering.Templates;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraVerticalGrid.Rows;

using SqlAuthenticationUI;

namespace Devart.SytaTor.SqlServer
{
  public class SqlConnectForm : ConnectFormBase
  {
    #region Designer generated code

    private IContainer components = null; //Required by the designer

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.panelSize.Width = 280;
      this.btConnect.Text = "&Connect";
      this.btConnect.Click += new EventHandler(this.btConnect_Click);
      this.btCancel.Text = "Cancel";
      this.Name = "SqlConnectForm";
      this.Text = "Connect to SQL Database";
    }

    #endregion

    public SqlConnectForm()
    {
      InitializeComponent();

      // These resource strings overwrite the literal captions set in InitializeComponent, so they
      // must be assigned after that call or the literals would win.
      Text = MsSqlRes.SqlConnectForm_this_Text;
      this.btConnect.Text = MsSqlRes.SqlConnectForm_btConnect_Text;
      this.btCancel.Text = MsSqlRes.SqlConnectForm_btCancel_Text;
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose( bool disposing )
    {
      // Owned components are released only on an explicit dispose; the base class is called in
      // both cases.
      if ( disposing )
      {
        if(components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private SqlAuthenticationControl AuthenticationControl
    {
      get
      {
        // Until FillControls has added the "General" group this returns null. The cast relies on
        // the group holding the control built by CreateAuthenticationControl.
        if (AuthenticationGroups.ContainsKey("General"))
          return (SqlAuthenticationControl)AuthenticationGroups["General"];
        return null;
      }
    }

    protected override bool CanChangeEnabled(Control child)
    {
      // A child is enabled only when both the base rule and the authentication control allow it.
      // With no group yet the result is false.
      if (!base.CanChangeEnabled(child))
        return false;
      SqlAuthenticationControl authentication = AuthenticationControl;
      return authentication != null && authentication.ShouldEnableControl(child);
    }

    /// <summary>
    /// Left empty, so focus stays where it is after a failed connection attempt.
    /// </summary>
    protected override void AdjustFocusAfterError(Exception exception)
    {
    }

    protected override void FillControls(IDataConnectionSupport connectionSupport, System.Data.Common.DbConnectionStringBuilder connectionStringBuilder)
    {
      SqlConnectionStringBuilder stringBuilder = (SqlConnectionStringBuilder)connectionStringBuilder;

      // The user ID from the connection string seeds the user field; the database and mode are set
      // on the control just below.
      AddAuthenticationGroup("General", string.Empty, MsSqlRes.SqlDataConnectionEditor_lbUser_Text, MsSqlSR.ConnectForm_GeneralPassword,
        stringBuilder.UserID);
      SqlAuthenticationControl authenticationControl = AuthenticationControl;
      if (authenticationControl != null)
      {
        authenticationControl.Database = stringBuilder.InitialCatalog;
        // IntegratedSecurity true selects Windows mode and false selects SQL Server mode. Changing
        // the selection runs the control's handler, which enables or disables the user and
        // password fields.
        authenticationControl.SetAuthenticationMode(stringBuilder.IntegratedSecurity ? MsSqlSR.AuthenticationWindows : MsSqlSR.AuthenticationSqlServer);
        // The handler is subscribed after Database was assigned, so the initial assignment does
        // not rewrite the info line; GetInfoLines supplies that text.
        authenticationControl.DatabaseChanged += new EventHandler(OnDatabaseTextChanged);

        // Recent users load after User is set, so the current login heads the drop-down list.
        authenticationControl.LoadRecentUsers();
        authenticationControl.AdjustPasswordMargin();
      }
    }

    protected override AuthenticationControl CreateAuthenticationControl()
    {
      return new SqlAuthenticationControl();
    }

    void OnDatabaseTextChanged(object sender, System.EventArgs e)
    {
      // The sender is the database TextEdit that the control forwards from its EditValueChanged
      // event. Empty text shows the default-database caption instead.
      TextEdit textEdit = (TextEdit)sender;
      SetInfoLine2(string.Format(CultureInfo.CurrentCulture, MsSqlSR.ConnectForm_InfoLine2, new object[] { (string.IsNullOrEmpty(textEdit.Text) ? MsSqlSR.DatabaseMainPageDefault : textEdit.Text) }));
    }

    protected override string[] GetInfoLines(IDataConnectionSupport connectionSupport)
    {
      // The stored connection string is parsed anew. For example, DataSource "srv1" with an empty
      // InitialCatalog gives a first line naming srv1 and a second line with the default-database
      // caption.
      var stringBuilder = new SqlConnectionStringBuilder(connectionSupport.ConnectionString);
      return new string[]
               {
                 string.Format(CultureInfo.CurrentCulture, MsSqlSR.ConnectForm_InfoLine1, new object[] { stringBuilder.DataSource }),
                 string.Format(CultureInfo.CurrentCulture, MsSqlSR.ConnectForm_InfoLine2, new object[] { (string.IsNullOrEmpty(stringBuilder.InitialCatalog) ? MsSqlSR.DatabaseMainPageDefault : stringBuilder.InitialCatalog) })
               };
    }

    protected override void BuildConnectionString(System.Data.Common.DbConnectionStringBuilder connectionStringBuilder)
    {
      SqlConnectionStringBuilder stringBuilder = (SqlConnectionStringBuilder)connectionStringBuilder;
      SqlAuthenticationControl authenticationControl = AuthenticationControl;
      // Without a group the builder is left exactly as passed in.
      if (authenticationControl == null)
        return;
      // Empty fields keep whatever the builder already holds rather than clearing it; for example,
      // a blank database box keeps the previous InitialCatalog.
      if (!string.IsNullOrEmpty(authenticationControl.User))
        stringBuilder.UserID = authenticationControl.User;
      if (!string.IsNullOrEmpty(authenticationControl.Password))
        stringBuilder.Password = authenticationControl.Password;
      if (!string.IsNullOrEmpty(authenticationControl.Database))
        stringBuilder.InitialCatalog = authenticationControl.Database;
      // The mode is always written, by comparing the selected display string with the Windows
      // resource string.
      stringBuilder.IntegratedSecurity = (authenticationControl.GetAuthenticationMode() == MsSqlSR.AuthenticationWindows);
    }

    protected override void OnHelpRequested(HelpEventArgs e)
    {
      // Handled records whether F1 help was actually shown; the base handler still runs
      // afterwards.
      e.Handled = MiscUtils.ShowHelpFromF1Keyword(HelpKeywords.HelpKeywordTable.ConnectionPrompt);
      base.OnHelpRequested(e);
    }

    private void btConnect_Click(object sender, EventArgs e)
    {
      // This assumes the "General" group exists. SaveRecentUser itself skips a disabled (Windows
      // mode) or empty user box.
      AuthenticationControl.SaveRecentUser();
    }
  }
}
