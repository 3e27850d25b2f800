/*
 * Drives a dialog that sets up or changes transparent data encryption for one SQL Server database.
 * The View getter must run before OnViewReady, because it creates the view and view model that
 * every other member reads. OnViewReady fills the algorithm list and starts a background load of
 * server certificates, asymmetric keys and the database's current encryption key. When the load
 * completes, defaults are filled in. Any later view-model change re-raises "CanExecute", which
 * CanExecute gates. Executing hands an EncryptionScriptGenerator over the same view model to a
 * MultiActionExecutor, and its Started, Executed and Done events drive waiting, the tree refresh
 * and closing.
 */
namespace Devart.SytaTor.SqlServer.DatabaseEncryption
{
    using Devart;
    using Devart.SytaTor;
    using Devart.SytaTor.Controls;
    using Devart.SytaTor.DbObjects.SqlServer;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Devart.Shell.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows.Forms;
    
    internal class EncryptionPresenter : DatabaseActionPresenter
    {
        private SqlDatabase database;
        private INode node;
        private EncryptionView view;
        private BackgroundWorker loadInfoBackgroundWorker;
        
        /// <summary>
        /// Runs the generated script on the SQL provider's connection and reports progress through
        /// the three handlers wired in the constructor.
        /// </summary>
        private MultiActionExecutor actionExecutor;
        
        /// <summary>
        /// Set by OnExecuted and read by OnExecutionDone, which raises Done afterwards, to choose
        /// between closing the dialog and keeping it open.
        /// </summary>
        private bool actionSuccess;

        public EncryptionPresenter(SqlDatabase database, INode node)
        {
            Guard.ArgumentNotNull(database, "database");
            Guard.ArgumentNotNull(node, "node");

            this.database = database;
            this.node = node;
            this.ConnectionSupport = this.database.ConnectionSupport;

            // Cancellation is enabled so that CancelAction can request a stop while the lists are
            // still loading.
            this.loadInfoBackgroundWorker = new BackgroundWorker();
            this.loadInfoBackgroundWorker.WorkerSupportsCancellation = true;
            this.loadInfoBackgroundWorker.DoWork += this.OnLoadCertificatesAndAsymmetricKeys;
            this.loadInfoBackgroundWorker.RunWorkerCompleted += this.OnCompletedLoadCertificatesAndAsymmetricKeys;
            this.actionExecutor = new MultiActionExecutor(ServiceManager.Container[Constants.SqlProviderId]);
            this.actionExecutor.Started += new EventHandler<Devart.Shell.EventArgs<MultiActionResult>>(this.OnExecutionStarted);
            this.actionExecutor.Executed += new EventHandler<Devart.Shell.EventArgs<MultiActionResult>>(this.OnExecuted);
            this.actionExecutor.Done += new EventHandler(this.OnExecutionDone);
        }

        /// <summary>
        /// These four names are the only algorithm choices offered. They must be added before the
        /// load starts, because the completion handler defaults to the first one, AES_128, for an
        /// unencrypted database.
        /// </summary>
        public void OnViewReady()
        {
            EncryptionViewModel viewModel = this.view.ViewModel;
            viewModel.EncryptionAlgorithms.Add(new AlgorithmViewModel("AES_128"));
            viewModel.EncryptionAlgorithms.Add(new AlgorithmViewModel("AES_192"));
            viewModel.EncryptionAlgorithms.Add(new AlgorithmViewModel("AES_256"));
            viewModel.EncryptionAlgorithms.Add(new AlgorithmViewModel("TRIPLE_DES_3KEY"));
            this.view.BeginWaiting();
            this.loadInfoBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// The view is created lazily. Subscribing here means every view-model edit re-raises
        /// "CanExecute".
        /// </summary>
        public override Control View
        {
            get
            {
                if (this.view == null)
                {
                    this.view = new EncryptionView();
                    this.view.ViewModel = new EncryptionViewModel();
                    this.view.ViewModel.PropertyChanged += this.OnViewModelPropertyChanged;
                }

                return this.view;
            }
        }

        public override void ExecuteActions()
        {
            // Does nothing while a load or run is in progress or the input is incomplete.
            if (this.CanExecute())
            {
                base.ExecuteActions();

                var generators = new List<IScriptGenerator>();
                generators.Add(new EncryptionScriptGenerator(this.database, this.view.ViewModel));

                this.actionExecutor.Execute(generators, this.ConnectionSupport);
            }
        }

        /// <summary>
        /// Stops whichever of the two asynchronous jobs is active; either, both or neither may be.
        /// </summary>
        public override void CancelAction()
        {
            if (this.actionExecutor.IsRunning)
                this.actionExecutor.Cancel();
            if (this.loadInfoBackgroundWorker.IsBusy)
                this.loadInfoBackgroundWorker.CancelAsync();            
        }

        /// <summary>
        /// Returns null instead of a partial script whenever CanExecute fails.
        /// </summary>
        public override string GetScript()
        {
            if (CanExecute())
            {
                var generator = new EncryptionScriptGenerator(this.database, this.view.ViewModel);
                return generator.Generate(this.database.ServerInformation);
            }

            return null;
        }

        protected override bool CanExecuteAction()
        {
            return CanExecute();
        }

        private void OnExecutionStarted(object sender, Devart.Shell.EventArgs<MultiActionResult> e)
        {
            this.view.BeginWaiting();
        }

        private void OnExecuted(object sender, Devart.Shell.EventArgs<MultiActionResult> e)
        {
            this.view.EndWaiting();

            // On success the hierarchy below this node is refreshed so it shows the new encryption
            // state.
            if (e.Value.Exception == null)
            {
                if (this.ConnectionSupport.DataConnection != null)
                {
                    ((INode)this.ConnectionSupport.DataConnection).NestedHierarchy.StartRefresh(this.node);
                }
                this.actionSuccess = true;
            }
            else
            {
                this.actionSuccess = false;
                ServiceManager.Messages.ShowError(this.view.ParentForm, e.Value.Exception);
            }            
        }

        /// <summary>
        /// On success, false is passed to the base class and the dialog closes. On failure, true is
        /// passed and the dialog stays open so the user can retry.
        /// </summary>
        private void OnExecutionDone(object sender, EventArgs e)
        {
            if (this.actionSuccess)
            {
                base.OnExecutionDone(false);
                this.Close();
            }
            else
            {
                base.OnExecutionDone(true);
            }
        }

        /// <summary>
        /// For an unencrypted database, an algorithm and the chosen kind of encryptor (certificate
        /// or asymmetric key) are required. For an encrypted one, a regenerate or re-encrypt
        /// request suffices, and re-encrypting also needs an algorithm and encryptor. Otherwise
        /// only a change of the on/off switch counts. For example, an encrypted database with both
        /// flags off and EnableEncryption still true gives false, since there is nothing to run.
        /// </summary>
        private bool CanExecute()
        {
            if (this.actionExecutor.IsRunning || this.loadInfoBackgroundWorker.IsBusy)
                return false;

            EncryptionViewModel viewModel = this.view.ViewModel;

            if (viewModel.EncryptionState == EncryptionState.NoEncryption)
            {
                if (viewModel.SelectedEncryptionAlgorithm == null)
                    return false;

                if (viewModel.UseCertificate)
                    return viewModel.SelectedCertificate != null;
                else
                    return viewModel.SelectedAsymmetricKey != null;
            }
            else
            {
                // Regenerating alone returns true without checking any encryptor.
                if (viewModel.ReencryptEncryptionKey || viewModel.RegenerateEncryptionKey)
                {
                    if (viewModel.ReencryptEncryptionKey && viewModel.SelectedEncryptionAlgorithm == null)
                        return false;

                    if (viewModel.ReencryptEncryptionKey)
                    {
                        if (viewModel.UseCertificate)
                            return viewModel.SelectedCertificate != null;
                        else
                            return viewModel.SelectedAsymmetricKey != null;
                    }

                    return true;
                }

                return viewModel.EnableEncryption != this.database.IsEncrypted;
            }
        }

        /// <summary>
        /// Runs on the worker thread and holds a locked connection for the whole load; the outer
        /// finally always unlocks it, even if a query throws.
        /// </summary>
        private void OnLoadCertificatesAndAsymmetricKeys(object sender, DoWorkEventArgs e)
        {
            EncryptionViewModel viewModel = this.view.ViewModel;

            IDbConnection connection = null;

            try
            {
                connection = this.ConnectionSupport.LockIDbConnection(null);

                var command = this.ConnectionSupport.CreateCommand(string.Empty);
                command.Connection = connection;

                IDataReader reader = null;

                try
                {
                    // The certificates and asymmetric keys that can protect a database encryption
                    // key are read from master.
                    command.CommandText = "USE [master]";
                    command.ExecuteNonQuery();

                    // Skips certificates with id 256 or below and those that have no private key.
                    command.CommandText = "SELECT name FROM sys.certificates WHERE certificate_id > 256 AND pvt_key_encryption_type <> 'NA'";
                    reader = command.ExecuteReader();

                    // A reader that comes back closed is treated as a read failure and reported
                    // with this message.
                    if (reader.IsClosed)
                        throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);

                    while (reader.Read())
                        viewModel.Certificates.Add(reader.GetString(0));

                    reader.Close();

                    command.CommandText = "SELECT name FROM sys.asymmetric_keys";
                    reader = command.ExecuteReader();

                    if (reader.IsClosed)
                        throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);

                    while (reader.Read())
                        viewModel.AsymmetricKeys.Add(reader.GetString(0));

                    reader.Close();

                    // Switches to the target database so that DB_ID() in the next query refers to
                    // it.
                    command.CommandText = string.Format("USE {0}", this.database.FullName);
                    command.ExecuteNonQuery();

                    // Returns at most one row, the encryption key of the current database. Type is
                    // 0 when the encryptor's thumbprint matches a certificate and 1 otherwise.
                    command.CommandText = @"SELECT
  dek.encryption_state AS [State],
  dek.key_algorithm AS [Algorithm],
  dek.key_length AS [Length],
  ISNULL(cer.Name, asymkey.Name) AS [Name],
  (CASE
    WHEN cer.Name IS NULL THEN 1
    ELSE 0
  END) AS [Type]
FROM sys.dm_database_encryption_keys AS dek
LEFT OUTER JOIN master.sys.certificates AS cer
  ON dek.encryptor_thumbprint = cer.thumbprint
LEFT OUTER JOIN master.sys.asymmetric_keys AS asymkey
  ON dek.encryptor_thumbprint = asymkey.thumbprint
WHERE (DB_ID() = dek.database_id)";

                    reader = command.ExecuteReader();

                    if (reader.IsClosed)
                        throw new MessageException(MsSqlSR.AttachDatabaseMdfFileReadError);

                    // With no row, the database has no encryption key and the view model's state
                    // fields stay as they were.
                    if (reader.Read())
                    {
                        viewModel.EncryptionState = (EncryptionState)reader.GetInt32(0);
                        // Only the fully Encrypted state counts as enabled; any other reported
                        // state leaves the switch off.
                        viewModel.EnableEncryption = viewModel.EncryptionState == EncryptionState.Encrypted;

                        string encryptionAalgorithm = reader.GetString(1);

                        // AES is stored as a name plus a length, so "AES" with length 256 becomes
                        // "AES_256", matching the list entries. Other algorithms, such as
                        // TRIPLE_DES_3KEY, are used as reported.
                        if (string.Equals(encryptionAalgorithm, "AES", StringComparison.Ordinal))
                            viewModel.SelectedEncryptionAlgorithm = new AlgorithmViewModel(string.Format("{0}_{1}", encryptionAalgorithm, reader.GetValue(2)));
                        else
                            viewModel.SelectedEncryptionAlgorithm = new AlgorithmViewModel(encryptionAalgorithm);

                        string name = reader.IsDBNull(3) ? null : reader.GetString(3);
                        // Type 0 means a certificate, so the name goes to the certificate
                        // selection; otherwise it goes to the asymmetric key selection.
                        viewModel.UseCertificate = reader.GetInt32(4) == 0;

                        if (viewModel.UseCertificate)
                            viewModel.SelectedCertificate = name;
                        else
                            viewModel.SelectedAsymmetricKey = name;
                    }
                }
                finally
                {
                    // Covers a reader left open when a query above throws.
                    if (reader != null && !reader.IsClosed)
                        reader.Close();
                    command.Dispose();
                }
            }
            finally
            {
                if (connection != null)
                    this.ConnectionSupport.UnlockIDbConnection(connection);
            }
        }

        private void OnCompletedLoadCertificatesAndAsymmetricKeys(object sender, RunWorkerCompletedEventArgs e)
        {
            // A cancelled load returns at once, without ending the waiting state or showing an
            // error.
            if (e.Cancelled)
                return;

            this.view.EndWaiting();

            if (e.Error == null)
            {
                EncryptionViewModel viewModel = this.view.ViewModel;

                // For new encryption the certificate path is preferred. If no certificate was
                // chosen, UseCertificate is forced on and the first certificate is picked, which
                // is null when the server has none. Both selections are always filled, so
                // switching the encryptor kind later still has a value.
                if (viewModel.EncryptionState == EncryptionState.NoEncryption)
                {
                    if (viewModel.SelectedEncryptionAlgorithm == null)
                        viewModel.SelectedEncryptionAlgorithm = viewModel.EncryptionAlgorithms.FirstOrDefault();

                    if (viewModel.SelectedCertificate == null)
                    {
                        viewModel.UseCertificate = true;
                        viewModel.SelectedCertificate = viewModel.Certificates.FirstOrDefault();
                    }

                    if (viewModel.SelectedAsymmetricKey == null)
                        viewModel.SelectedAsymmetricKey = viewModel.AsymmetricKeys.FirstOrDefault();
                }
                else
                {
                    // An encrypted database keeps the encryptor read from the server and only
                    // fills whichever selection is still empty.
                    if (viewModel.SelectedCertificate == null)
                        viewModel.SelectedCertificate = viewModel.Certificates.FirstOrDefault();

                    if (viewModel.SelectedAsymmetricKey == null)
                        viewModel.SelectedAsymmetricKey = viewModel.AsymmetricKeys.FirstOrDefault();

                }

                this.view.OnReady();
                // Makes the host re-query CanExecute now that the loaded values are in place.
                this.OnPropertyChanged("CanExecute");
            }
            else
            {
                ServiceManager.Messages.ShowError(this.view.ParentForm, e.Error);
            }
        }

        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.OnPropertyChanged("CanExecute");
        }
    }
}
