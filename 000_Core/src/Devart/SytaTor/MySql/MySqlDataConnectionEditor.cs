using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.Data.MySql;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's connection editor (its factory's "DataConnectionEditor"), hosted by the connection
  /// editor form: host, port, user, password (kept or not) and database, as 095's connection string names them.
  /// </summary>
  internal class MySqlDataConnectionEditor : UserControl, IDataConnectionEditor
  {
    private readonly TextBox edHost = new TextBox { Name = "edHost" };
    private readonly TextBox edPort = new TextBox { Name = "edPort" };
    private readonly TextBox edUser = new TextBox { Name = "edUser" };
    private readonly TextBox edPassword = new TextBox { Name = "edPassword", UseSystemPasswordChar = true };
    private readonly TextBox edDatabase = new TextBox { Name = "edDatabase" };
    private readonly CheckBox chkSavePassword = new CheckBox { Name = "chkSavePassword", Text = "Save password", Checked = true };
    private bool updating;

    public MySqlDataConnectionEditor()
    {
      Name = "MySqlDataConnectionEditor";
      Size = new Size(300, 200);
      int top = 8;
      foreach (Control box in new Control[] { edHost, edPort, edUser, edPassword, edDatabase })
      {
        Controls.Add(new Label { Text = box.Name.Substring(2) + ":", Location = new Point(8, top + 3), Size = new Size(70, 20) });
        box.Location = new Point(90, top);
        box.Size = new Size(190, 20);
        box.TextChanged += (sender, e) => OnConnectionStringChanged();
        Controls.Add(box);
        top += 28;
      }
      chkSavePassword.Location = new Point(90, top);
      chkSavePassword.Size = new Size(190, 20);
      Controls.Add(chkSavePassword);
    }

    public event EventHandler Change;

    /// <summary>The connection string of the boxes: Host, Port, User Id, Password, Database.</summary>
    public object ConnectionString
    {
      get
      {
        var builder = new MySqlConnectionStringBuilder();
        builder.Host = edHost.Text;
        int port;
        if (int.TryParse(edPort.Text, out port))
          builder.Port = port;
        builder.UserId = edUser.Text;
        builder.Password = edPassword.Text;
        if (edDatabase.Text.Length > 0)
          builder.Database = edDatabase.Text;
        return builder.ConnectionString;
      }
    }

    public bool IsConnectionStringUsable
    {
      get { return edHost.Text.Length > 0; }
    }

    public string HelpKeyword
    {
      get { return "MySqlDataConnectionEditor"; }
    }

    public void LoadProperties(IDataConnection connection)
    {
      if (connection == null)
        throw new ArgumentNullException("connection");
      updating = true;
      var builder = new MySqlConnectionStringBuilder(connection.ConnectionSupport.ConnectionString ?? string.Empty);
      edHost.Text = builder.Host;
      edPort.Text = builder.Port.ToString();
      edUser.Text = builder.UserId;
      edDatabase.Text = builder.Database;
      string password;
      edPassword.Text = connection.SecurityInfo.TryGetValue("Password", out password) && password != null ? password : builder.Password;
      chkSavePassword.Checked = connection.SavePassword || string.IsNullOrEmpty(connection.ConnectionSupport.ConnectionString);
      updating = false;
    }

    /// <summary>The password is kept in the connection's security info only when Save password is checked.</summary>
    public void SaveProperties(IDataConnection connection)
    {
      connection.SecurityInfo.Clear();
      connection.SecurityInfo["Password"] = chkSavePassword.Checked ? edPassword.Text : null;
      connection.DisplayConnectionString = (string)ConnectionString;
    }

    public void OnConnectionStringChanged()
    {
      if (!updating && Change != null)
        Change(this, EventArgs.Empty);
    }
  }
}
