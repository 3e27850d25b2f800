/*
 * Builds the SQL Server authentication panel by replacing the base layout with four rows: mode,
 * user, password and database. Switching the mode toggles the user and password fields. It also
 * swaps the user text between the logged-in Windows name and the last typed SQL login, which is
 * held in prevUser. Recent SQL logins live in an MruList stored under the shell's current-user
 * registry root. Database edits are re-raised as DatabaseChanged.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Devart.SytaTor.SqlServer;
using Devart.SytaTor.Utils;
using Devart.Shell.Utils;
using Devart.Shell.Common;
using DevExpress.XtraEditors;
using Microsoft.Win32;

namespace SqlAuthenticationUI
{
  internal class SqlAuthenticationControl: Devart.SytaTor.AuthenticationControl
  {
    #region Variables

    private LabelControl lbAuthentication;
    private ComboBoxEdit cbAuthentication;
    private TextEdit edDatabase;
    private LabelControl lbDatabase;
    private ComboBoxEdit cbUser;

    /// <summary>
    /// Holds the SQL login to restore when leaving Windows mode; the User setter keeps it in step
    /// with explicit assignments.
    /// </summary>
    string prevUser = string.Empty;
    string loggedUserName;
    private MruList mruUsers = new MruList();

    public event EventHandler DatabaseChanged;


    #endregion

    #region Constructor
    public SqlAuthenticationControl()
    {
      // The base layout is cleared so that InitializeComponent can re-add the shared and new
      // controls in its own row order.
      tlpLayout.Controls.Clear();
      InitializeComponent();
      InitializeText();

      cbAuthentication.Properties.Items.AddRange(new string[] { MsSqlSR.AuthenticationWindows, MsSqlSR.AuthenticationSqlServer });
      // Index 0 is Windows and index 1 is SQL Server. Selecting 1 fires SelectedIndexChanged,
      // which enables the user fields.
      cbAuthentication.SelectedIndex = 1;
    }
    #endregion

    #region Properties

    public override string User
    {
      get { return cbUser.Text; }
      set { cbUser.Text = prevUser = value; }
    }

    public string Database
    {
      get { return edDatabase.Text; }
      set { edDatabase.Text = value; }
    }

    public string GetAuthenticationMode()
    {
      return cbAuthentication.SelectedItem.ToString();
    }

    public void SetAuthenticationMode(string value)
    {
      // Selection is by display string, so the value must equal one of the two resource strings
      // added in the constructor.
      this.cbAuthentication.SelectedItem = value;
    }

    private string LoggedUserName
    {
      get
      {
        // The name is fetched lazily and cached; an empty result is fetched again on the next
        // read.
        if (string.IsNullOrEmpty(loggedUserName))
          loggedUserName = WinUtils.GetLoggedUserName();
        return loggedUserName;
      }
    }
    #endregion

    #region Public methods

    public bool ShouldEnableControl(Control child)
    {
      // In SQL Server mode every child may be enabled. In Windows mode the user and password
      // labels and editors may not.
      return cbAuthentication.SelectedIndex == 1 || child != lbUser && child != lbPassword && child != cbUser && child != edPassword;
    }

    public void LoadRecentUsers()
    {
      List<string> items = new List<string>();
      // The current user comes first, then MRU entries not already present. For example, user "sa"
      // with MRU ["dev","sa"] yields ["sa","dev"].
      items.Add(User);
      var mruRoot = Registry.CurrentUser.OpenSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\");
      mruUsers.MaxCount = 10;
      mruUsers.ItemName = "User";
      if (mruRoot != null)
      {
        mruUsers.LoadFromRegistry(mruRoot, "Recent Users (SQL Server)");
        mruRoot.Close();

        if (mruUsers.ItemList.Count > 0)
        {
          foreach (string item in mruUsers.ItemList)
          {
            if (!items.Contains(item))
              items.Add(item);
          }
        }
      }
      cbUser.Properties.Items.AddRange(items);
    }

    public void SaveRecentUser()
    {
      // The box is disabled in Windows mode, so the logged-in Windows name is never stored as a
      // recent user.
      if (cbUser.Enabled && !string.IsNullOrEmpty(cbUser.Text))
      {
        mruUsers.AddItem(cbUser.Text);
        // CreateSubKey creates the key when missing, whereas LoadRecentUsers only opens it and
        // skips loading if it is absent.
        var mruRoot = Registry.CurrentUser.CreateSubKey(Devart.Shell.ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "MRU Lists\\");
        if (mruRoot != null)
        {
          mruUsers.SaveToRegistry(mruRoot, "Recent Users (SQL Server)");
          mruRoot.Close();
        }
      }
    }

    public void AdjustPasswordMargin()
    {
      lbPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
    }

    private void InitializeText()
    {
      lbAuthentication.Text = MsSqlRes.SqlServerAuthenticationControl_lbAuthentication_Text;
      lbDatabase.Text = MsSqlRes.SqlServerAuthenticationControl_lbDatabase_Text;
    }
    #endregion

    #region Designer generated code
    private void InitializeComponent()
    {
      this.lbAuthentication = new LabelControl();
      this.cbAuthentication = new ComboBoxEdit();
      this.edDatabase = new TextEdit();
      this.lbDatabase = new LabelControl();
      this.cbUser = new ComboBoxEdit();
      this.SuspendLayout();
      this.tlpLayout.SuspendLayout();
      //
      // tlpLayout
      //
      this.tlpLayout.Controls.Add(this.lbAuthentication, 0, 0);
      this.tlpLayout.Controls.Add(this.cbAuthentication, 1, 0);
      this.tlpLayout.Controls.Add(this.lbUser, 0, 1);
      this.tlpLayout.Controls.Add(this.cbUser, 1, 1);
      this.tlpLayout.Controls.Add(this.lbPassword, 0, 2);
      this.tlpLayout.Controls.Add(this.edPassword, 1, 2);
      this.tlpLayout.Controls.Add(this.lbDatabase, 0, 3);
      this.tlpLayout.Controls.Add(this.edDatabase, 1, 3);
      this.tlpLayout.ColumnCount = 2;
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
      this.tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
      this.tlpLayout.RowCount = 4;
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle());
      this.tlpLayout.RowStyles.Add(new RowStyle());
      //
      // lbAuthentication
      //
      this.lbAuthentication.AutoSize = true;
      this.lbAuthentication.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbAuthentication.Anchor = AnchorStyles.Left;
      this.lbAuthentication.Margin = new System.Windows.Forms.Padding(0, 0, 4, 8);
      this.lbAuthentication.Name = "lbAuthentication";
      this.lbAuthentication.Size = new System.Drawing.Size(27, 14);
      this.lbAuthentication.TabIndex = 1;
      this.lbAuthentication.Text = "&Authentication:";
      //
      // cbAuthentication
      //
      this.cbAuthentication.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbAuthentication.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.cbAuthentication.Name = "cbAuthentication";
      this.cbAuthentication.TabIndex = 2;
      this.cbAuthentication.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
      this.cbAuthentication.SelectedIndexChanged += new EventHandler(this.cbAuthentication_SelectedIndexChanged);
      //
      // lbDatabase
      //
      this.lbDatabase.Anchor = AnchorStyles.Left;
      this.lbDatabase.Margin = new System.Windows.Forms.Padding(0, 0, 4, 0);
      this.lbDatabase.AutoSize = true;
      this.lbDatabase.AutoSizeMode = LabelAutoSizeMode.Horizontal;
      this.lbDatabase.Name = "lbDatabase";
      this.lbDatabase.Size = new System.Drawing.Size(51, 14);
      this.lbDatabase.TabIndex = 9;
      this.lbDatabase.Text = "&Database:";
      //
      // edDatabase
      //
      this.edDatabase.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.edDatabase.Margin = new System.Windows.Forms.Padding(0);
      this.edDatabase.Name = "edDatabase";
      this.edDatabase.Size = new System.Drawing.Size(155, 21);
      this.edDatabase.TabIndex = 10;
      this.edDatabase.Text = "";
      this.edDatabase.EditValueChanged += new EventHandler(this.edDatabase_EditValueChanged);
      //
      // cbUser
      //
      this.cbUser.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
      this.cbUser.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.cbUser.Name = "cbUser";
      this.cbUser.Properties.AutoComplete = false;
      this.cbUser.Size = new System.Drawing.Size(140, 20);
      this.cbUser.TabIndex = 3;
      //
      // lbPassword, edPassword
      //
      this.lbPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.edPassword.Margin = new System.Windows.Forms.Padding(0, 0, 0, 8);
      this.tlpLayout.ResumeLayout(false);
      this.tlpLayout.PerformLayout();
      this.ResumeLayout(false);
      this.PerformLayout();
    }
    #endregion

    #region Private methods
    private void cbAuthentication_SelectedIndexChanged(object sender, EventArgs e)
    {
      lbUser.Enabled = lbPassword.Enabled = cbUser.Enabled = edPassword.Enabled = cbAuthentication.SelectedIndex == 1;
      if (cbAuthentication.SelectedIndex == 0)
      {
        UserCaption = MsSqlSR.SqlDataConnectionEditor_lbUser_WinAuthText;
        // The typed login is saved before being replaced by the Windows name, so switching back
        // restores it. The password is also cleared.
        prevUser = cbUser.Text;
        cbUser.Text = LoggedUserName;
        Password = string.Empty;
      }
      else
      {
        UserCaption = MsSqlRes.SqlDataConnectionEditor_lbUser_Text;
        cbUser.Text = prevUser;
      }
    }

    private void edDatabase_EditValueChanged(object sender, EventArgs e)
    {
      // Passes the TextEdit on as sender, which SqlConnectForm casts to read the text.
      if (DatabaseChanged != null)
        DatabaseChanged(sender, e);
    }
    #endregion
  }
}
