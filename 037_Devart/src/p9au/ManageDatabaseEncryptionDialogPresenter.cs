/*
 * Backs the database-encryption dialog. View lazily creates the control and its
 * DatabaseEncryptionModel. LoadEncryptionInfo adds the algorithms, then reads certificates,
 * asymmetric keys and the current encryption key on a background worker, and the completed handler
 * picks defaults. Every model property change raises CanExecute, and CanExecute decides from the
 * model which operation is allowed. Both execution and script preview build a
 * DatabaseEncryptionScriptGenerator from the model. Execution runs through a MultiActionExecutor
 * whose events toggle waiting, refresh the tree node, and close the dialog on success. View must
 * be read before LoadEncryptionInfo.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.Controls;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.SqlServer;
using Devart.Shell;
using Devart.Shell.Controls;

namespace p9au {
  internal class ManageDatabaseEncryptionDialogPresenter : DatabaseActionPresenter {
    private SqlDatabase database;

    private INode node;

    private ManageDatabaseEncryptionControl view;

    private BackgroundWorker loadWorker;

    private MultiActionExecutor executor;

    /// <summary>
    /// Set by ExecutorExecuted and read by ExecutorDone to choose between closing and staying open.
    /// </summary>
    private bool executionSucceeded;

    public ManageDatabaseEncryptionDialogPresenter(SqlDatabase database, INode node) {
      Guard.ArgumentNotNull(database, "database");
      Guard.ArgumentNotNull(node, "node");

      this.database = database;
      this.node = node;
      ConnectionSupport = this.database.ConnectionSupport;

      loadWorker = new BackgroundWorker();
      loadWorker.WorkerSupportsCancellation = true;
      loadWorker.DoWork += LoadEncryptionInfoDoWork;
      loadWorker.RunWorkerCompleted += LoadEncryptionInfoCompleted;

      executor = new MultiActionExecutor(ServiceManager.Container[Constants.SqlProviderId]);
      executor.Started += ExecutorStarted;
      executor.Executed += ExecutorExecuted;
      executor.Done += ExecutorDone;
    }

    /// <summary>
    /// Adds the four algorithms in a fixed order, so the first one, AES 128, is the default picked
    /// later. The query results are then written straight into this same model from the worker
    /// thread.
    /// </summary>
    public void LoadEncryptionInfo() {
      DatabaseEncryptionModel info = view.Model;

      info.EncryptionAlgorithms.Add(new EncryptionAlgorithm("AES_128"));
      info.EncryptionAlgorithms.Add(new EncryptionAlgorithm("AES_192"));
      info.EncryptionAlgorithms.Add(new EncryptionAlgorithm("AES_256"));
      info.EncryptionAlgorithms.Add(new EncryptionAlgorithm("TRIPLE_DES_3KEY"));

      view.BeginWaiting();
      loadWorker.RunWorkerAsync();
    }

    public override Control View {
      get {
        if (view == null) {
          view = new ManageDatabaseEncryptionControl();
          view.Model = new DatabaseEncryptionModel();
          view.Model.PropertyChanged += ModelPropertyChanged;
        }
        return view;
      }
    }

    /// <summary>
    /// Does nothing unless CanExecute allows it. A single generator built from the current model is
    /// executed on the database's connection.
    /// </summary>
    public override void ExecuteActions() {
      if (CanExecute()) {
        base.ExecuteActions();
        var scriptGenerators = new System.Collections.Generic.List<IScriptGenerator>();
        scriptGenerators.Add(new DatabaseEncryptionScriptGenerator(database, view.Model));
        executor.Execute(scriptGenerators, ConnectionSupport);
      }
    }

    public override void CancelAction() {
      if (executor.IsRunning) {
        executor.Cancel();
      }

      if (loadWorker.IsBusy) {
        loadWorker.CancelAsync();
      }
    }

    /// <summary>
    /// Returns null instead of a script whenever execution is not allowed, so preview and execution
    /// accept the same model states.
    /// </summary>
    public override string GetScript() {
      if (CanExecute()) {
        DatabaseEncryptionScriptGenerator generator = new DatabaseEncryptionScriptGenerator(database, view.Model);
        return generator.Generate(((DbObject) database).ServerInformation);
      }
      return null;
    }

    protected override bool CanExecuteAction() {
      return CanExecute();
    }

    private void ExecutorStarted(object sender, EventArgs<MultiActionResult> e) {
      view.BeginWaiting();
    }

    /// <summary>
    /// On success, refreshes the node's hierarchy when a data connection exists and records
    /// success. On failure, shows the exception and records failure. ExecutorDone reads the
    /// recorded result.
    /// </summary>
    private void ExecutorExecuted(object sender, EventArgs<MultiActionResult> e) {
      view.EndWaiting();

      if (e.Value.Exception == null) {
        if (ConnectionSupport.DataConnection != null) {
          ((INode) ConnectionSupport.DataConnection).NestedHierarchy.StartRefresh(node);
        }

        executionSucceeded = true;
      } else {
        executionSucceeded = false;
        ServiceManager.Messages.ShowError(view.ParentForm, e.Value.Exception);
      }
    }

    /// <summary>
    /// Success closes the dialog. Failure leaves it open and passes true instead of false to
    /// OnExecutionDone.
    /// </summary>
    private void ExecutorDone(object sender, EventArgs e) {
      if (executionSucceeded) {
        OnExecutionDone(false);
        Close();
      } else {
        OnExecutionDone(true);
      }
    }

    /// <summary>
    /// Blocked while either background job runs. For an unencrypted database, a new key needs an
    /// algorithm plus a certificate or an asymmetric key, chosen by UseCertificate. Otherwise,
    /// re-encrypting needs the same choices, and regenerating alone needs nothing more. Failing
    /// both, execution is allowed only when EnableEncryption differs from the database's
    /// IsEncrypted, for example when it is unchecked on an encrypted database.
    /// </summary>
    private bool CanExecute() {
      if (executor.IsRunning || loadWorker.IsBusy) {
        return false;
      }

      DatabaseEncryptionModel m = view.Model;

      if (m.EncryptionState == DatabaseEncryptionState.NotEncrypt) {
        if (m.SelectedEncryptionAlgorithm == null) {
          return false;
        }

        if (m.UseCertificate) {
          return m.SelectedCertificate != null;
        }
        return m.SelectedAsymmetricKey != null;
      }

      if (m.ReencryptEncryptionKey || m.RegenerateEncryptionKey) {
        if (m.ReencryptEncryptionKey && m.SelectedEncryptionAlgorithm == null) {
          return false;
        }

        if (m.ReencryptEncryptionKey) {
          if (m.UseCertificate) {
            return m.SelectedCertificate != null;
          }
          return m.SelectedAsymmetricKey != null;
        }

        return true;
      }

      return m.EnableEncryption != database.IsEncrypted;
    }

    /// <summary>
    /// Runs on the worker thread using one locked connection and one command. It switches to master
    /// to list the filtered certificates and all asymmetric keys. It then switches to the target
    /// database and reads its encryption key row, joined by thumbprint to the master certificate or
    /// key that protects it.
    /// </summary>
    private void LoadEncryptionInfoDoWork(object sender, DoWorkEventArgs e) {
      DatabaseEncryptionModel model = view.Model;
      IDbConnection dbConnection = null;
      try {
        dbConnection = ConnectionSupport.LockIDbConnection(null);
        IDbCommand command = ConnectionSupport.CreateCommand(string.Empty);
        command.Connection = dbConnection;

        IDataReader dataReader = null;
        try {
          command.CommandText = "USE [master]";
          command.ExecuteNonQuery();
          command.CommandText =
            "SELECT name FROM sys.certificates WITH (NOLOCK) WHERE certificate_id > 256 AND pvt_key_encryption_type <> 'NA'";
          dataReader = command.ExecuteReader();
          if (dataReader.IsClosed) {
            throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);
          }
          while (dataReader.Read()) {
            model.Certificates.Add(dataReader.GetString(0));
          }

          dataReader.Close();
          command.CommandText = "SELECT name FROM sys.asymmetric_keys WITH (NOLOCK)";
          dataReader = command.ExecuteReader();
          if (dataReader.IsClosed) {
            throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);
          }
          while (dataReader.Read()) {
            model.AsymmetricKeys.Add(dataReader.GetString(0));
          }

          dataReader.Close();
          command.CommandText = string.Format("USE {0}", ((DbObject) database).FullName);
          command.ExecuteNonQuery();
          command.CommandText =
            "SELECT\r\n  dek.encryption_state AS [State],\r\n  dek.key_algorithm AS [Algorithm],\r\n  dek.key_length AS [Length],\r\n  ISNULL(cer.Name, asymkey.Name) AS [Name],\r\n  (CASE\r\n    WHEN cer.Name IS NULL THEN 1\r\n    ELSE 0\r\n  END) AS [Type]\r\nFROM sys.dm_database_encryption_keys AS dek WITH (NOLOCK)\r\nLEFT OUTER JOIN master.sys.certificates AS cer WITH (NOLOCK)\r\n  ON dek.encryptor_thumbprint = cer.thumbprint\r\nLEFT OUTER JOIN master.sys.asymmetric_keys AS asymkey WITH (NOLOCK)\r\n  ON dek.encryptor_thumbprint = asymkey.thumbprint\r\nWHERE (DB_ID() = dek.database_id)";
          dataReader = command.ExecuteReader();
          if (dataReader.IsClosed) {
            throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);
          }
          // When there is no row, the database has no encryption key and the model's state and
          // selections are left unchanged.
          if (dataReader.Read()) {
            model.EncryptionState = (DatabaseEncryptionState) dataReader.GetInt32(0);
            model.EnableEncryption = model.EncryptionState == DatabaseEncryptionState.Encrypted;
            string algorithm = dataReader.GetString(1);
            // AES rows are named from the algorithm and the key length, so AES with length 256
            // gives AES_256, which matches an EncryptionAlgorithm name. Other algorithms are
            // passed as read, and an unlisted name throws in the constructor.
            if (string.Equals(algorithm, "AES", StringComparison.Ordinal)) {
              model.SelectedEncryptionAlgorithm = new EncryptionAlgorithm(string.Format("{0}_{1}", algorithm,
                dataReader.GetValue(2)));
            } else {
              model.SelectedEncryptionAlgorithm = new EncryptionAlgorithm(algorithm);
            }

            string keyName = dataReader.IsDBNull(3) ? null : dataReader.GetString(3);
            // The Type column is 0 when a certificate matched the thumbprint, so the name goes to
            // the certificate or the asymmetric-key selection accordingly.
            model.UseCertificate = dataReader.GetInt32(4) == 0;
            if (model.UseCertificate) {
              model.SelectedCertificate = keyName;
            } else {
              model.SelectedAsymmetricKey = keyName;
            }
          }
        } finally {
          // Together with the outer finally, this closes any open reader, disposes the command and
          // unlocks the connection, whether or not a query failed.
          if (dataReader != null && !dataReader.IsClosed) {
            dataReader.Close();
          }
          command.Dispose();
        }
      } finally {
        if (dbConnection != null) {
          ConnectionSupport.UnlockIDbConnection(dbConnection, true, false);
        }
      }
    }

    /// <summary>
    /// A cancelled load returns before EndWaiting. When no key exists, missing selections default
    /// to the first algorithm, certificate and asymmetric key, and a missing certificate also
    /// switches UseCertificate on. For an encrypted database only the key selections are defaulted,
    /// and the algorithm read from the server is kept. CanExecute is raised again afterwards.
    /// </summary>
    private void LoadEncryptionInfoCompleted(object sender, RunWorkerCompletedEventArgs e) {
      if (e.Cancelled) {
        return;
      }

      view.EndWaiting();
      if (e.Error == null) {
        DatabaseEncryptionModel info = view.Model;

        if (info.EncryptionState == DatabaseEncryptionState.NotEncrypt) {
          if (info.SelectedEncryptionAlgorithm == null) {
            info.SelectedEncryptionAlgorithm = info.EncryptionAlgorithms.FirstOrDefault();
          }
          if (info.SelectedCertificate == null) {
            info.UseCertificate = true;
            info.SelectedCertificate = info.Certificates.FirstOrDefault();
          }
          if (info.SelectedAsymmetricKey == null) {
            info.SelectedAsymmetricKey = info.AsymmetricKeys.FirstOrDefault();
          }
        } else {
          if (info.SelectedCertificate == null) {
            info.SelectedCertificate = info.Certificates.FirstOrDefault();
          }
          if (info.SelectedAsymmetricKey == null) {
            info.SelectedAsymmetricKey = info.AsymmetricKeys.FirstOrDefault();
          }
        }

        view.UpdateView();
        OnPropertyChanged("CanExecute");
      } else {
        ServiceManager.Messages.ShowError(view.ParentForm, e.Error);
      }
    }

    private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
      OnPropertyChanged("CanExecute");
    }
  }
}
