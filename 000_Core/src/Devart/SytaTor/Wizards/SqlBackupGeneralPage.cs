using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Devart.SqlBackupReader;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.SqlServer.Backup;
using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// The backup wizard's first page: the database (read from the server's sys.databases), the kind of backup
  /// (full, differential, transaction log), copy-only, and the files the backup is written to.
  /// </summary>
  public class SqlBackupGeneralPage : WizardPage
  {
    private const string DatabasesQuery = "SELECT name, state_desc, is_in_standby FROM sys.databases ORDER BY name";
    private readonly SqlBackupWizard owner;
    private readonly SqlBackupSettings settings;
    private readonly Dictionary<string, SqlDatabase> databases = new Dictionary<string, SqlDatabase>(StringComparer.OrdinalIgnoreCase);
    private readonly ComboBox cbDatabase = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
    private readonly ComboBox cbBackupType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
    private readonly CheckBox chkCopyOnly = new CheckBox { Text = "COPY_ONLY", Dock = DockStyle.Top };
    private readonly ListBox lbFiles = new ListBox { Dock = DockStyle.Fill };
    private readonly TextBox edFile = new TextBox { Dock = DockStyle.Top };
    private readonly Button btnAdd = new Button { Text = "+", Dock = DockStyle.Bottom };
    private readonly Button btnRemove = new Button { Text = "-", Dock = DockStyle.Bottom };

    public SqlBackupGeneralPage(IWizard wizard)
      : base(wizard)
    {
      owner = (SqlBackupWizard)wizard;
      settings = owner.BackupSettings;
      cbBackupType.Items.AddRange(new object[] { BackupType.Full, BackupType.Diff, BackupType.Log });
      Controls.AddRange(new Control[] { lbFiles, btnRemove, btnAdd, edFile, chkCopyOnly, cbBackupType, cbDatabase });
      btnAdd.Click += delegate
      {
        string file = edFile.Text.Trim();
        if (file.Length > 0 && !lbFiles.Items.Contains(file))
          lbFiles.Items.Add(file);
        edFile.Text = string.Empty;
      };
      btnRemove.Click += delegate
      {
        if (lbFiles.SelectedIndex >= 0)
          lbFiles.Items.RemoveAt(lbFiles.SelectedIndex);
      };
    }

    protected override void LoadStateInternal(bool reload)
    {
      if (reload)
      {
        databases.Clear();
        cbDatabase.Items.Clear();
        IDataConnectionSupport connectionSupport = owner.ConnectionSupport;
        if (connectionSupport != null && !connectionSupport.IsOpen)
          connectionSupport.Open(); // as the restore wizard's source page opens its connection before reading it
        if (connectionSupport != null)
          QueryHelper.ExecuteReader(connectionSupport, DatabasesQuery, reader =>
          {
            while (reader.Read())
            {
              var database = new SqlDatabase(owner.Container, reader.GetString(0), connectionSupport, connectionSupport.ServerInformation);
              database.InitializeFromReader(reader);
              databases[database.Name] = database;
              cbDatabase.Items.Add(database.Name);
            }
          });
        string current = owner.Database != null ? owner.Database.Name : settings.Database;
        if (current != null && cbDatabase.Items.Contains(current))
          cbDatabase.SelectedItem = current;
        cbBackupType.SelectedItem = settings.BackupType;
        chkCopyOnly.Checked = settings.CopyOnlyBackup;
        lbFiles.Items.Clear();
        foreach (string file in settings.FilesList)
          lbFiles.Items.Add(file);
      }
      base.LoadStateInternal(reload);
    }

    public override void SaveState()
    {
      SqlDatabase database;
      string name = cbDatabase.SelectedItem as string;
      owner.Database = name != null && databases.TryGetValue(name, out database) ? database : null;
      settings.Database = name;
      if (cbBackupType.SelectedItem != null)
        settings.BackupType = (BackupType)cbBackupType.SelectedItem;
      settings.CopyOnlyBackup = chkCopyOnly.Checked;
      settings.FilesList.Clear();
      foreach (string file in lbFiles.Items)
        settings.FilesList.Add(file);
      base.SaveState();
    }
  }
}
