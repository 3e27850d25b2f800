/*
 * Holds the shared state of schema wizards, which is the connection, database name, script file
 * and its encoding, and defines hooks for derived wizards. Setting ConnectionName looks up a
 * registered connection by name. Setting DatabaseName or the initial object fills in the database
 * and connection, raising OnConnectionNameChanged or OnDatabaseChanged. String-keyed wizard
 * properties expose the database name and the open-result flag. SetResultMessages takes its texts
 * from overridable hooks, and AskQuestion and CheckConnection turn script errors and connection
 * state into a user decision or a pass/fail result.
 */
using System;
using System.Data.Common;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.Wizards;
using Devart.Shell;

namespace Devart.SytaTor.SchemaTools
{
    /// <summary>
    /// Provides restore tool basic functions.
    /// </summary>
    public abstract class SchemaWizard : SytaTorWizard
    {
        /// <summary>
        /// Set on the first InitialObject assignment so only that one derives the database and
        /// connection; later assignments just reach the base. A derived class can set it beforehand
        /// to skip derivation entirely.
        /// </summary>
        protected bool suppressInitialObjectModification;
        /// <summary>
        /// Backs OpenResultFile and is written only through SetProperty("OpenResult").
        /// </summary>
        private bool openResult;

        protected string databaseName = String.Empty;
        protected string fileName;
        protected Encoding fileEncoding;
        protected bool ignoreAll;
        protected bool allowRetry = true;
        protected IDocument alreadyOpenedDoc;
        
        protected SchemaWizard(IIocContainer container)
            : base(container)
        {
            
        }

        /// <summary>
        /// Connection name that will be used in operation.
        /// </summary>
        public string ConnectionName
        {
            get
            {
                if (ConnectionSupport == null || ConnectionSupport.DataConnection == null)
                    return string.Empty;
                return ConnectionSupport.DataConnection.Name;
            }
            set
            {
                // Searches only when there is no current connection or the name differs, so
                // assigning the current name does nothing.
                if (ConnectionSupport == null ||
                    ConnectionSupport.DataConnection == null ||
                    value != ConnectionSupport.DataConnection.Name)
                {
                    var connections = ServiceManager.GetService<IDataConnectionService>().GetConnections();
                    // The first connection whose name matches exactly wins. If none matches,
                    // ConnectionSupport stays as it was and OnConnectionNameChanged is not raised.
                    foreach (IDataConnection connection in connections)
                    {
                        if (connection.Name == value)
                        {
                            ConnectionSupport = connection.ConnectionSupport;
                            OnConnectionNameChanged();
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Database name that will be used in operation.
        /// </summary>
        public string DatabaseName
        {
            get
            {
                return databaseName;
            }
            set
            {
                // Assigning the same value again does not raise OnDatabaseChanged, but switching
                // between null and empty string counts as a change.
                if (databaseName != value)
                {
                    databaseName = value;
                    OnDatabaseChanged();
                }
            }
        }

        /// <summary>
        /// Path to SQL script file that will be executed.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        /// <summary>
        /// Encoding of the file
        /// </summary>
        public Encoding FileEncoding
        {
            get { return fileEncoding; }
            set { fileEncoding = value; }
        }

        /// <summary>
        /// Gets a database combo box presenter.
        /// </summary>
        public virtual IDatabaseComboBoxPresenter DatabaseComboBoxPresenter
        {
            get
            {
                // Resolved from the provider-specific container on each read and not cached here.
                return ServiceManager.GetContainer(Provider).Resolve<IDatabaseComboBoxPresenter>();
            }
        }

        /// <summary>
        /// Indicates whether it is possible or not to select an existing database.
        /// </summary>
        public virtual bool AllowDatabaseSelection
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Sets the initial object.
        /// </summary>
        /// <value>The initial object.</value>
        protected override object InitialObject
        {
            set
            {
                base.InitialObject = value;

                if (!suppressInitialObjectModification)
                {
                    suppressInitialObjectModification = true;

                    // Without database selection the database follows the current connection, and
                    // if there is no connection DatabaseName is left unchanged.
                    if (!AllowDatabaseSelection)
                    {
                        if (ConnectionSupport != null)
                            DatabaseName = ConnectionSupport.Database;
                    }
                    else
                    {
                        var dbObject = InitialObject as IDbObject;
                        if (dbObject == null)
                        {
                            // With selection allowed the initial object must be an IDbObject,
                            // otherwise the setter throws.
                            throw new InvalidOperationException();
                        }
                        // For a single selected object its Owner becomes the database name,
                        // otherwise the object's own Name is used. DatabaseName is assigned before
                        // ConnectionSupport, so OnDatabaseChanged runs while the previous
                        // connection is still in place.
                        DatabaseName = SingleObjectSelected ? dbObject.Owner : dbObject.Name;
                        ConnectionSupport = dbObject.ConnectionSupport;
                    }
                }
            }
        }

        protected virtual bool OpenResultFile
        {
            get
            {
                return openResult;
            }
        }

        #region Wizard properties

        public override bool IsPropertySupported(string propertyName)
        {
            return propertyName == "OpenResultText" ||
                    propertyName == "WizardPropertyDatabase" ||
                    base.IsPropertySupported(propertyName);
        }

        public override void SetProperty(string propertyName, object value)
        {
            // The values are cast directly, so a non-bool OpenResult value or a non-string
            // database value throws InvalidCastException.
            if (propertyName == "OpenResult")
                openResult = (bool)value;
            else if (propertyName == "WizardPropertyDatabase")
                DatabaseName = (string)value;
            else
                base.SetProperty(propertyName, value);
        }

        public override object GetProperty(string propertyName)
        {
            // OpenResultText yields a caption string, while OpenResult yields the flag through the
            // overridable OpenResultFile.
            if (propertyName == "OpenResultText")
                return SytaTor.SR.RestoreCheck_Caption;
            if (propertyName == "OpenResult")
                return OpenResultFile;
            return base.GetProperty(propertyName);
        }

        #endregion Wizard properties

        #region Protected methods

        protected override void SetResultMessages()
        {
            // Both texts come from virtual hooks that return empty strings unless overridden.
            wizardResult.Summary = GetFinalHeaderText();
            wizardResult.Description = GetFinalResultText();
        }

        protected virtual void OnDatabaseChanged()
        {
        }

        /// <summary>
        /// Prevents a situation where a file is opened multiple times.
        /// </summary>
        protected virtual IDocument FindDocument()
        {
            // Moniker is compared to FileName with ordinal, case-sensitive equality, so a path
            // differing only in case is not found. The method returns the first matching SQL
            // document or null.
            foreach (IDocument document in ServiceManager.Documents)
                if ((document is ISqlDocument) && document.Moniker == FileName)
                    return document;
            return null;
        }

        protected virtual string GetFinalHeaderText()
        {
            return String.Empty;
        }

        protected virtual string GetFinalResultText()
        {
            return String.Empty;
        }

        protected virtual ErrorAction AskQuestion(string exception, IDbObject dbObject, string errorMessage, bool ignoreAll, bool allowRetry)
        {
            string[] buttons;

            // With retry the buttons are Yes, No, Retry and Ignore All at indexes 0 to 3; without
            // it Retry is dropped, so Ignore All moves to index 2.
            if (allowRetry)
            {
                buttons = new[]
                      {
                          GlossaryRes.YesButton,
                          GlossaryRes.NoButton,
                          GlossaryRes.RetryButton,
                          GlossaryRes.IgnoreAllErrors
                      };
            }
            else
            {
                buttons = new[]
                      {
                          GlossaryRes.YesButton,
                          GlossaryRes.NoButton,
                          GlossaryRes.IgnoreAllErrors
                      };
            }

            int result = ServiceManager.Messages.ShowMessage(null, errorMessage, ServiceManager.Messages.DefaultCaption,
                                                           buttons, 0, 1, MessageIcon.Question);
            // Index 0 breaks and 1 continues. Index 3, or any other index when there is no Retry
            // button, means ignore all, and the remaining case with retry gives Retry. For
            // example, with allowRetry false and Ignore All picked, the result is 2 and
            // !allowRetry returns IgnoreAll.
            if (result == 0)
                return ErrorAction.Break;
            if (result == 1)
                return ErrorAction.Continue;
            if (result == 3 || !allowRetry)
                return ErrorAction.IgnoreAll;
            return ErrorAction.Retry;
        }

        protected virtual void OnConnectionNameChanged()
        {
        }

        /// <summary>
        /// Checks database connections.
        /// </summary>
        protected virtual bool CheckConnection()
        {
            // A missing connection shows a warning pointing to connection management and fails
            // without trying to connect.
            if (ConnectionSupport == null)
            {
                ServiceManager.Messages.ShowWarning(Window, ProviderSR.ErrorWizardNoConnection, DbStringsRes.ManageConnectionsItem);
                return false;
            }

            try
            {
                // Pings an open connection to confirm it still responds, and opens a closed one.
                if (ConnectionSupport.IsOpen)
                    ConnectionSupport.Ping();
                else
                    ConnectionSupport.Open();
                return true;
            }
            catch (DbException e)
            {
                // Only DbException is reported and turned into false; any other exception
                // propagates to the caller.
                ServiceManager.HandleException(this, e);
                return false;
            }
        }

        #endregion Protected methods
    }
}
