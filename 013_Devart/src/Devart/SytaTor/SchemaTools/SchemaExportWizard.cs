/*
 * Drives a schema export from setup through completion. It collects connection, database,
 * structure/data mode, an optional object selection, the output file, compression and option
 * settings from the wizard pages, then validates them page by page and as a whole. It reads and
 * writes registry values and XML template files. Execution copies the settings into a
 * SchemaExportTemplate, attaches an Error handler, opens a "General" output group and runs
 * SchemaExport.ExecuteAsync. A continuation on the UI synchronization context reports the outcome,
 * closes the group and detaches the handler. SchemaExport and optionGroupName are never given
 * values here, so a derived class has to provide both before execution or option access.
 */
using Devart.Shell.Wizards;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common.Document;

using Microsoft.Win32;
using Devart.SytaTor;
using Devart.SytaTor.UI;
using Ionic.Zip;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Interfaces.SchemaTools;
using Devart.SytaTor.UI.CommandLineSettingsEditor;

namespace Devart.SytaTor.SchemaTools
{
    /// <summary>
    /// Derived classes supply the exporter, the option group name, provider texts through
    /// InitSpecificConstants and option defaults through InitializeOptions.
    /// </summary>
    public abstract class SchemaExportWizard : SchemaWizard
    {
        #region events

        /// <summary>
        /// Raised by SaveTemplate after the XML file is written and the recent-templates list is
        /// stored.
        /// </summary>
        public event EventHandler TemplateSaved;

        #endregion

        #region fields

        /// <summary>
        /// True means the whole database is exported, and CanShowPage then skips the object and
        /// data selection pages.
        /// </summary>
        private bool FExportAll = true;
        /// <summary>
        /// Together with FExportStructure this picks the mode: CalculateMode in
        /// FillSchemaExportTemplate, and the reverse mapping in LoadTemplate.
        /// </summary>
        private bool FExportData;
        private bool FExportStructure;
        /// <summary>
        /// First failure text of a run. When it is non-empty, OpenResultFile and EnabledOpenResult
        /// turn false, the final header reports failure and FinishExportHandling writes it to the
        /// output.
        /// </summary>
        protected string errorMessage;
        /// <summary>
        /// Created on demand by the Compression getter. AfterWork reads the field directly, so a
        /// null field there counts as no compression.
        /// </summary>
        private CompressionInfo fCompression;
        /// <summary>
        /// Clone of the global option group, made on first access to OptionGroup and reused after
        /// that.
        /// </summary>
        private IOptionGroup fOptionGroup;
        private bool autoName = true;
        private bool appendTimestamp = true;
        private bool checkFileName = true;
        /// <summary>
        /// Abort cancels this source, and its token goes to SchemaExport.ExecuteAsync.
        /// </summary>
        protected CancellationTokenSource cancellationSource = new CancellationTokenSource();
        /// <summary>
        /// Key used by OptionGroup to fetch the global group. Abort and FinishExportHandling clear
        /// it.
        /// </summary>
        protected string optionGroupName;
        /// <summary>
        /// Together with bla, holds the last progress value and status sent, so ExportProgress
        /// raises OnProgress only when one of them changes.
        /// </summary>
        private int prevProgress;
        /// <summary>
        /// Maps option group keys to display names. Several keys share one name.
        /// </summary>
        protected Hashtable localizedGroups;
        protected string loadProjectText = ProviderSR.SchemaExportConnectionPage_gbTemplate_Text;
        protected string chooseContentText = ProviderSR.SchemaExportObjectsPage_lbChoose_Text;
        protected string userTemplateName;
        private string m_Directory;
        /// <summary>
        /// Starting directory for the template open and save dialogs. LoadTemplate and SaveTemplate
        /// update it to the folder of the last template used.
        /// </summary>
        private string saveDir;
        /// <summary>
        /// Exchanged through the WizardPropertyAllowAppendTimestamp property.
        /// </summary>
        private bool showOutputPage = true;
        protected string schemaExportBeginHeader;
        protected string schemaExportEndHeader;
        protected string warningSchemaPrefixes;
        protected string nothingToExport;
        protected string noTablesForData;
        protected string selectObjectsText;
        protected string saveDialogFilter;
        protected string connectionHelpKeyword;
        private string bla = string.Empty;
        /// <summary>
        /// Retention limits. They are written into a template only when AppendTimestamp is set.
        /// </summary>
        private int fMaxDays;
        private int fMaxFilesCount;

        /// <summary>
        /// Object type name mapped to the selected object names. It is only used when ExportAll is
        /// false, and an empty dictionary then fails IsWizardValid.
        /// </summary>
        private IDictionary<string, IList<string>> selectedDbObjects = new Dictionary<string, IList<string>>();
        protected string schemaExportAbortedText;
        protected string schemaExportSucceededText;
        protected string schemaExportFailedText;
        protected string schemaExportExportingSchemaText;
        protected string selectSchemaToExport;

        #endregion

        #region contructors

        /// <summary>
        /// Sets the defaults: export everything, both structure and data, and the feature's default
        /// output folder. It also loads the timestamp flag and the recent-template list from the
        /// registry.
        /// </summary>
        protected SchemaExportWizard(IIocContainer container)
            : base(container)
        {
            this.Caption = SR.SchemaExportWizardCaption;
            Name = "SchemaExportWizard";

            this.actionText = ProviderSR.ExportWizard_StartText;

            base.HeaderImageId = 1306;
            // A non-modal wizard. DoExecuteInternal brings the Output window forward only when
            // IsModal is true.
            base.IsModal = false;

            this.InitializeLocalizedGroups();
            // Loaded before the defaults below. It only changes AppendTimestamp, so it does not
            // conflict with them.
            this.LoadCommonSettings();

            this.ExportAll = true;
            this.ExportData = true;
            this.ExportStructure = true;

            this.OutputDir = this.GetDirFromRegistry();
            this.InitCustomTemplates();

            if (CustomTemplates.ItemList.Count > 0)
            {
                this.saveDir = Path.GetDirectoryName((string)CustomTemplates.ItemList[0]);
            }
            this.saveDir = RegUtils.GetApplicationDocumentsDirectory(true);

            base.MinimalSizeCorrection = new Point(185, 0);
        }

        #endregion

        #region overrides

        protected override bool AllowSaveToCommandLine
        {
            // Both conditions must hold: the "SchemaToolsCmd" feature is available and the shell
            // is not running as a plugin.
            get { return ServiceManager.Features.IsAvailable("SchemaToolsCmd") && ServiceManager.Shell.IdeType != IdeType.Plugin; }
        }

        /// <summary>
        /// Detaches the Error handler before dropping the exporter reference, so the exporter keeps
        /// no link back to a disposed wizard.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && SchemaExport != null)
            {
                Subscribe(false);
                SchemaExport = null;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region properties

        /// <summary>
        /// Re-declared with new so that derived and internal code can set the caption.
        /// </summary>
        public new string Caption
        {
            get { return base.Caption; }
            protected internal set { base.Caption = value; }
        }

        /// <summary>
        /// Recent template paths, at most four. They are stored under the Dialogs\&lt;Name&gt;
        /// registry key.
        /// </summary>
        internal Devart.Shell.Common.MruList CustomTemplates { get; private set; }

        internal string OutputDir
        {
            get => this.m_Directory;
            set => this.m_Directory = value;
        }

        /// <summary>
        /// Suffix appended after the base file name in FullFileName. SaveAsCommandLine treats an
        /// empty value as needing ".sql".
        /// </summary>
        protected internal string FileNameEnd { get; set; } = string.Empty;

        internal int MaxDays
        {
            get => this.fMaxDays;
            set => this.fMaxDays = value;
        }

        internal int MaxFilesCount
        {
            get => this.fMaxFilesCount;
            set => this.fMaxFilesCount = value;
        }

        public bool AutoName
        {
            get { return this.autoName; }
            set
            {
                this.autoName = value;
            }
        }

        public bool AppendTimestamp
        {
            get { return this.appendTimestamp; }
            set
            {
                this.appendTimestamp = value;
            }
        }

        public bool CheckFileName
        {
            get { return this.checkFileName; }
            set
            {
                this.checkFileName = value;
            }
        }

        public bool ExportData
        {
            get { return this.FExportData; }
            set { this.FExportData = value; }
        }

        public bool ExportStructure
        {
            get { return this.FExportStructure; }
            set { this.FExportStructure = value; }
        }

        public bool ExportAll
        {
            get { return this.FExportAll; }
            set { this.FExportAll = value; }
        }

        public override bool IsNavigationSupported
        {
            get { return true; }
        }

        public override bool Sizable
        {
            get { return true; }
        }

        #endregion

        #region methods

        public override void SaveAsCommandLine()
        {
            // Example: OutputDir "C:\out", FileName "db" and an empty FileNameEnd give
            // "C:\out\db.sql". A non-empty suffix means the full name is used as it stands.
            string outputFile = string.IsNullOrEmpty(this.FileNameEnd) ? string.Format("{0}{1}", this.FullFileName, ".sql") : this.FullFileName;

            var parameters = new SchemaExportCommandLineParameters
            {
                ProviderId = this.Provider,
                Connection = this.ConnectionSupport,
                DatabaseName = this.databaseName,
                OutputFile = outputFile,
                ProjectFile = this.userTemplateName,
            };

            // The builder is resolved with the parameters, and the dialog edits its model. Parent
            // is set to the form before the dialog is shown.
            var builder = this.Container.Resolve<SchemaExportCmdEditorBuilder>(this.Container, parameters);

            using (var form = new CmdSettingsEditorForm(builder.EditorModel, 1306, UISR.GenerateScripts))
            {
                parameters.Parent = form;
                form.ShowDialog(this.Window);
            }
        }

        protected override bool AllowSaveTemplate
        {
            get { return true; }
        }

        protected override string SaveTemplateCaption
        {
            get { return ProviderSR.WizardForm_SaveProject; }
        }

        protected string FullFileName
        {
            // Environment variables are not expanded here. Callers that touch the file system wrap
            // the result in ExpandEnvironmentVariables.
            get { return Path.Combine(this.OutputDir, this.FileName) + this.FileNameEnd; }
        }

        protected override bool IsAsynchronous
        {
            get { return true; }
        }

        /// <summary>
        /// Reads the base SelectedObjects collection, not selectedDbObjects, and keeps only names
        /// whose ObjectType is "Table". The result is a string array.
        /// </summary>
        public ICollection<string> SelectedTables
        {
            get
            {
                var result = new ArrayList();
                foreach (IDbObject dbObject in this.SelectedObjects)
                {
                    if (dbObject.ObjectType == "Table")
                        result.Add(dbObject.Name);
                }
                return (string[])result.ToArray(typeof(string));
            }
        }

        public CompressionInfo Compression
        {
            get
            {
                // The getter never returns null, even after the property has been set to null.
                if (this.fCompression == null)
                    fCompression = new CompressionInfo();
                return this.fCompression;
            }
            set { this.fCompression = value; }
        }

        protected override bool OpenResultFile
        {
            get { return base.OpenResultFile && string.IsNullOrEmpty(this.errorMessage); }
        }

        protected IOptionGroup OptionGroup
        {
            get
            {
                if (this.fOptionGroup == null)
                {
                    // Works on a clone of the group returned by the options service, then lets the
                    // derived class adjust it. optionGroupName must already be set at this point.
                    this.fOptionGroup = (IOptionGroup)((ICloneable)ServiceManager.Options.GetOptionGroup(this.optionGroupName)).Clone();
                    this.InitializeOptions(this.fOptionGroup);
                }

                return this.fOptionGroup;
            }
        }

        protected Type ErrorOptionsPageType
        {
            get { return typeof(SytaTor.Wizards.ErrorOptionsPage); }
        }

        protected SchemaExport SchemaExport { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Confirmation is asked only while execution is running. Before that, abort proceeds
        /// directly. The option group name is cleared whether or not the abort is confirmed.
        /// </summary>
        public override void Abort()
        {
            if (!this.ExecutionStarted || ServiceManager.Messages.AskQuestion(this.Window, string.Format(SR.AbortQuestion, SR.BackupProgress)))
            {
                this.cancellationSource.Cancel();
                base.Abort();
            }
            if (!string.IsNullOrEmpty(this.optionGroupName))
                this.optionGroupName = null;
        }

        public string GetDirFromRegistry()
        {
            return SytaTorUtils.GetFeatureDefaultPath("SchemaExportFolder");
        }

        public override bool IsPropertySupported(string propertyName)
        {
            // These are the names answered by GetProperty here. Every other name is decided by the
            // base class.
            return (propertyName == "EnabledOpenResult" ||
                    propertyName == "OpenResultDescription" ||
                    propertyName == "VisibleOpenResult" ||
                    propertyName == "StructureHierarchy" ||
                    propertyName == "WizardPropertyAllowAppendTimestamp" ||
                    propertyName == "DefaultDirectory" ||
                    propertyName == "OptionGroup" ||
                    propertyName == "WizardPropertyOptionWarnings" ||
                    propertyName == "ShowLogFileVisible" ||
                    base.IsPropertySupported(propertyName));
        }

        public override object GetProperty(string propertyName)
        {
            switch (propertyName)
            {
                case "StructureHierarchy":
                {
                    // The exporter's skip methods are passed as filters to the resolved hierarchy,
                    // together with the current connection and database.
                    Func<string, IDbObjectCollection, bool> shouldSkipCollection = this.SchemaExport.SkipCollectionItem;
                    Func<string, IDbObject, bool> shouldSkipObject = this.SchemaExport.SkipChildrenItem;
                    return Container.Resolve<IDataConnectionHierarchy>("StructureHierarchy", this.ConnectionSupport, this.DatabaseName, shouldSkipCollection, shouldSkipObject);
                }
                case "EnabledOpenResult":
                    return string.IsNullOrEmpty(errorMessage);
                case "OpenResultDescription":
                    // Matches AfterWork: compressed output opens the folder, plain output opens
                    // the script.
                    if (Compression.Compress)
                        return SR.BackupFinishPage_OpenFolder;
                    return SR.BackupFinishPage_OpenScript;
                case "VisibleOpenResult":
                    return true;
                case "WizardPropertyAllowAppendTimestamp":
                    return this.showOutputPage;
                case "OptionGroupName":
                    // Reading OptionGroup forces the lazy clone before the name is returned.
                    fOptionGroup = OptionGroup;
                    return optionGroupName;
                case "OptionGroup":
                    return OptionGroup;
                case "OpenResultText":
                    return Compression.Compress ? SR.OpenFolderAfterExport : base.GetProperty(propertyName);
                case "DefaultDirectory":
                    return GetDirFromRegistry();
                case "SelectedObjects":
                    // Returns the live dictionary, so callers such as OnDatabaseChanged change the
                    // wizard's selection directly.
                    return selectedDbObjects;
                case "WizardPropertyOptionWarnings":
                    // A single warning entry keyed "UseSchemaNamePrefix", flagged true and
                    // carrying the provider's warning text.
                    var enableHierarchy = new Dictionary<string, KeyValuePair<bool, string>>(1) { { "UseSchemaNamePrefix", new KeyValuePair<bool, string>(true, this.warningSchemaPrefixes) } };
                    return enableHierarchy;
                case "WizardPropertyLoadProjectText":
                    return loadProjectText;
                case "WizardPropertyChooseContentText":
                    return chooseContentText;
                case "ShowLogFileVisible":
                    return true;
                default:
                    return base.GetProperty(propertyName);
            }
        }

        public override void SetProperty(string propertyName, object value)
        {
            switch (propertyName)
            {
                case "DataOnly":
                    // Only true is accepted, and it switches to data only. false throws
                    // NotSupportedException.
                    if ((bool)value)
                    {
                        this.ExportData = true;
                        this.ExportStructure = false;
                    }
                    else
                        throw new NotSupportedException();
                    break;
                case "TableData":
                    // Adds to the base SelectedObjects collection. SelectedTables reads that
                    // collection, not selectedDbObjects.
                    SelectedObjects.Add((IDbTable)value);
                    break;
                case "WizardPropertyAllowAppendTimestamp":
                    this.showOutputPage = (bool) value;
                    break;
                case "InitialObject":
                    // Objects below database or schema level narrow the export to that object.
                    // Example: a Table "Orders" sets ExportAll false and makes
                    // selectedDbObjects["Table"] hold "Orders". A missing or null list for the
                    // type is created first. Database or Schema objects and any other values go to
                    // the base class.
                    if (value is IDbObject dbObject && dbObject.ObjectType != "Database" && dbObject.ObjectType != "Schema")
                    {
                        this.ExportAll = false;

                        if (!this.selectedDbObjects.ContainsKey(dbObject.ObjectType) ||
                            this.selectedDbObjects[dbObject.ObjectType] == null)
                            this.selectedDbObjects[dbObject.ObjectType] = new List<string>();
                        this.selectedDbObjects[dbObject.ObjectType].Add(dbObject.Name);
                        // With no database chosen yet, the object's owner becomes the database
                        // name. The field is assigned without going through the DatabaseName
                        // setter.
                        if (string.IsNullOrEmpty(this.DatabaseName))
                            this.databaseName = dbObject.Owner;
                    }
                    else base.SetProperty(propertyName, value);
                    break;
                case "SelectedObjects":
                    // Replaces the reference, so the caller's dictionary becomes the wizard's
                    // storage from then on.
                    this.selectedDbObjects = (IDictionary<string, IList<string>>)value;
                    break;
                case "WizardPropertyLoadProjectText":
                    this.loadProjectText = (string)value;
                    break;
                case "WizardPropertyChooseContentText":
                    this.chooseContentText = (string)value;
                    break;
                default:
                    base.SetProperty(propertyName, value);
                    break;
            }
        }

        public virtual string GetSchemaLabelText()
        {
            return ProviderSR.SchemaExportConnectionPage_lbSchema_Text;
        }

        #endregion

        #region internal methods

        internal void SaveCustomTemplatesRecentValue()
        {
            // Same key that InitCustomTemplates reads under HKCU. CreateSubKey creates the key if
            // it does not exist.
            RegistryKey key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot() + "Dialogs\\" + this.Name);
            if (key != null)
            {
                CustomTemplates.SaveToRegistry(key, "CustomTemplates");
                key.Close();
            }
        }

        #endregion

        #region protected methods

        /// <summary>
        /// Called once, right after OptionGroup clones the global group.
        /// </summary>
        protected virtual void InitializeOptions(IOptionGroup optionGroup)
        {
        }

        /// <summary>
        /// The old selection named objects of the previous database, so it is cleared, the export
        /// falls back to everything, and the mode page is reloaded.
        /// </summary>
        protected override void OnDatabaseChanged()
        {
            base.OnDatabaseChanged();
            this.ForcePagesReload("PageSchemaMode");
            var selectedObjects = (IDictionary<string, IList<string>>) GetProperty("SelectedObjects");
            selectedObjects.Clear();
            this.ExportAll = true;
        }

        /// <summary>
        /// Called from RegisterPages. A later assignment to the same field replaces an earlier one,
        /// so the provider texts are the ones kept.
        /// </summary>
        protected virtual void InitSpecificConstants()
        {
            this.schemaExportAbortedText = SR.UserAbort;
            this.schemaExportSucceededText = SR.BackupFinishPage_BackupSuccessMsg;
            this.schemaExportFailedText = SR.BackupFinishPage_BackupFailMsg;
            this.schemaExportExportingSchemaText = SR.ShemaExportWizardDdlExportingSchema;
            this.selectSchemaToExport = ProviderSR.SelectSchemaToExport;
            this.selectObjectsText = DbStringsRes.NoObjectsToExport;
            this.noTablesForData = ProviderSR.SchemaExportErrorNoTablesForData;
            this.schemaExportBeginHeader = ProviderSR.GenerateScriptStartedOutputMessage;
            this.schemaExportEndHeader = ProviderSR.GenerateScriptFinishedOutputMessage;
            this.warningSchemaPrefixes = ProviderSR.WarningSchemaPrefixes;
            this.saveDialogFilter = ProviderSR.GenerateScriptProjectDialogFilter;
            this.schemaExportExportingSchemaText = ProviderSR.GenerateScriptWizardDdlExportingDatabase;
            this.selectSchemaToExport = ProviderSR.GenerateScriptSelectDatabase;
        }

        protected override void ChangeSequenceInternal()
        {
            // While the connection page is current, the mode, DDL and error option pages are
            // marked for reload.
            if (this.CurrentPageId == "PageSchemaConnection")
            {
               this.ForcePagesReload("PageSchemaMode", "PageDdlOptions", "PageErrorsOptions");
            }
        }

        protected override void RegisterPages()
        {
            this.InitSpecificConstants();
        }

        protected override bool CanExecuteNow()
        {
            return true;
        }

        protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
        {
            // With immediate execution, moving forward shows only the progress page. Otherwise,
            // going forward shows every page except that the object page needs a partial export
            // with structure, and the data page needs a partial export with data. Going back is
            // decided by the base class. Example: ExportAll false, structure true, data false
            // shows PageObjectSelect and skips PageSchemaData.
            if (!forward || !ImmediateExecution)
            {
                if (forward)
                {
                    if (candidateId == "PageObjectSelect")
                        return !this.ExportAll && this.ExportStructure;
                    if (candidateId == "PageSchemaData")
                        return !this.ExportAll && this.ExportData;
                    return true;
                }
                return base.CanShowPage(forward, currentPageId, candidateId);
            }
            return candidateId == "PageProgress";
        }

        protected override UISequenceSteps GetUISequenceStep(string pageId)
        {
            // Maps wizard pages onto the shell's step indicator. Unknown pages use the base
            // mapping.
            switch (pageId)
            {
                case "PageDdlOptions":
                    return UISequenceSteps.PageSchemaInfo;
                case "PageErrorsOptions":
                    return UISequenceSteps.PageOptions;
                case "PageProgress":
                    return UISequenceSteps.PageProgress;
                default:
                    return base.GetUISequenceStep(pageId);
            }
        }

        /// <summary>
        /// Base validation comes first. Each page's checks stop at the first failure, and that
        /// check shows its own message.
        /// </summary>
        protected override bool IsPageValid(string pageId)
        {
            if (!base.IsPageValid(pageId))
            {
                return false;
            }

            if (pageId == "PageSchemaConnection")
            {
                if (this.CheckFileName)
                {
                    // Trimmed before the path is built, so spaces at the ends of the name do not
                    // reach the file system.
                    this.fileName = this.fileName.Trim();
                    try
                    {
                        // Expanding the path acts as the path check. An ArgumentException from it,
                        // or from saving the directory to the registry, is reported and fails the
                        // page.
                        string outFileName = Environment.ExpandEnvironmentVariables(this.FullFileName);
                        RegUtils.SetDirectoryToRegistry(this.OutputDir, "SchemaExportFolder");
                    }
                    catch (ArgumentException exception)
                    {
                        ServiceManager.HandleException(this, new MessageException(exception.Message, exception));
                        return false;
                    }
                }

                if (!this.CheckConnection())
                {
                    return false;
                }

                IDbObjectManager manager = Container.Resolve<IDbObjectCache>().GetManager(this.ConnectionSupport);
                // The database must be named and must be found by the object manager for this
                // connection.
                if (string.IsNullOrEmpty(this.DatabaseName) || manager.FindDatabase(this.DatabaseName, null) == null)
                {
                    ServiceManager.Messages.ShowWarning(Window, this.selectSchemaToExport);
                    return false;
                }

                if (!this.CheckCompression())
                {
                    return false;
                }
            }
            else if (pageId == "PageSchemaMode")
            {
                // At least one of structure or data must be chosen.
                if (!(ExportStructure || ExportData))
                {
                    ServiceManager.Messages.ShowWarning(Window, this.nothingToExport);
                    return false;
                }
            }
            else if (pageId == "PageErrorsOptions")
            {
                // The result of the log check on the cloned option group decides this page on its
                // own.
                return this.CheckLogOptions(this.OptionGroup, SytaTor.SR.ErrorOptionsPage_Caption);
            }

            return true;
        }

        /// <summary>
        /// For a partial export, something must be selected, and a data-only export needs at least
        /// one table entry. A missing output folder is created only after the user agrees. Write
        /// access is checked on the expanded full path, and a MessageException becomes a warning.
        /// </summary>
        protected override bool IsWizardValid()
        {
            if (base.IsWizardValid())
            {
                if (!this.ExportAll)
                {
                    if (selectedDbObjects.Count == 0)
                    {
                        ServiceManager.Messages.ShowWarning(Window, this.selectObjectsText);
                        return false;
                    }
                    if (this.ExportData && !this.ExportStructure && !selectedDbObjects.ContainsKey("Table"))
                    {
                        ServiceManager.Messages.ShowWarning(Window, this.noTablesForData);
                        return false;
                    }
                }

                try
                {
                    if (!string.IsNullOrEmpty(this.OutputDir) && !Directory.Exists(this.OutputDir))
                    {
                        if (ServiceManager.Messages.AskQuestion(Window, SytaTor.SR.CreateNonExistDirectoryQuestion, this.OutputDir))
                            Directory.CreateDirectory(this.OutputDir);
                        else
                            return false;
                    }
                    SytaTorUtils.CheckFileWriteAccess(Environment.ExpandEnvironmentVariables(this.FullFileName));

                    return true;
                }
                catch (MessageException e)
                {
                    ServiceManager.Messages.ShowWarning(Window, e.Message);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// An empty name opens a file dialog, and cancelling it returns false. A template is
        /// accepted only when it carries a connection model. Its settings then replace the
        /// wizard's, and the recent list is updated and saved before ChangeSequence runs. Otherwise
        /// an error is shown and false is returned.
        /// </summary>
        internal bool LoadTemplate(object sender, string templateFileName)
        {
            if (String.IsNullOrEmpty(templateFileName))
            {
                OpenFileDialog dialog = GetOpenFileDialog();
                if (dialog.ShowDialog(Window) == DialogResult.OK)
                    templateFileName = dialog.FileName;
                else
                    return false;
            }

            this.suppressInitialObjectModification = true;

            SchemaExportTemplate backupTemplate = LoadBackupTemplate(templateFileName);
            if (backupTemplate.DataConnectionModel != null)
            {
                this.ConnectionSupport = GetConnectionSupport(templateFileName, backupTemplate);
                this.DatabaseName = backupTemplate.Database;

                // Stays true when already true, and becomes true when the template's folder or
                // base name differs. Example: OutputDir "C:\a" against a template folder "C:\b"
                // turns the check on.
                this.CheckFileName = this.CheckFileName || this.OutputDir != backupTemplate.OutputDirectory ||
                                this.fileName != backupTemplate.BaseFileName;
                this.OutputDir = backupTemplate.OutputDirectory;
                this.fileName = backupTemplate.BaseFileName;
                this.AppendTimestamp = backupTemplate.AppendTimestamp;
                this.MaxDays = backupTemplate.MaxDays;
                this.MaxFilesCount = backupTemplate.MaxFilesCount;
                this.Compression = backupTemplate.CompressionInfo;

                // All three selection stores are cleared before the template's own object
                // dictionary is adopted.
                SelectedObjects.Clear();
                this.InitialObject = null;
                this.selectedDbObjects.Clear();

                this.ExportAll = backupTemplate.ExportAll;
                if (!this.ExportAll)
                    selectedDbObjects = backupTemplate.DatabaseObjects;
                // Mode mapping: Data gives data only, Structure gives structure only,
                // StructureAndData gives both.
                this.ExportData = backupTemplate.Mode == SchemaExportMode.Data || backupTemplate.Mode == SchemaExportMode.StructureAndData;
                this.ExportStructure = backupTemplate.Mode == SchemaExportMode.Structure || backupTemplate.Mode == SchemaExportMode.StructureAndData;

                // Template values are copied into the wizard's cloned option group, not into the
                // global one.
                backupTemplate.Options.CopyTo(this.OptionGroup);

                this.saveDir = Path.GetDirectoryName(templateFileName);
                CustomTemplates.AddItem(templateFileName);
                SaveCustomTemplatesRecentValue();
                this.userTemplateName = templateFileName;
                ChangeSequence();
                return true;
            }

            ServiceManager.Messages.ShowError(null, SytaTor.SR.SelectedFileInvalidFormat);
            return false;
        }

        /// <summary>
        /// An ArgumentException while building the connection becomes a MessageException with the
        /// invalid-format text.
        /// </summary>
        protected virtual IDataConnectionSupport GetConnectionSupport(string templateFileName, SchemaExportTemplate backupTemplate)
        {
            try
            {
                return DataConnectionUtils.CreateConnection(
                    backupTemplate.DataConnectionModel, templateFileName, ConnectionCreationOptions.ConnectionSupport).
                    ConnectionSupport;
            }
            catch (ArgumentException e)
            {
                throw new MessageException(SytaTor.SR.SelectedFileInvalidFormat, e);
            }
        }

        protected override void SaveTemplate()
        {
            // Both pages are validated first, and either may show its own message. The suggested
            // name is the last template used, otherwise the database name.
            if (this.IsPageValid("PageSchemaConnection") && this.IsPageValid("PageSchemaMode"))
            {
                SaveFileDialog dialog = GetSaveFileDialog();
                dialog.FileName = !string.IsNullOrEmpty(this.userTemplateName) ? this.userTemplateName : this.DatabaseName;
                if (dialog.ShowDialog(Window) == DialogResult.OK)
                {
                    string templateFileName = dialog.FileName;
                    try
                    {
                        // ValidatePath may rewrite templateFileName. Success,
                        // CurrentDirectoryChanged and EnvironmentNotUpdated are accepted, and the
                        // XML and userTemplateName use the rewritten name.
                        ValidatePathResult validationResult = FileUtils.ValidatePath(ref templateFileName, dialog.InitialDirectory, default(ValidatePathOptions));
                        // if the path or filename are not valid then show a warning and do not proceed with the assignment
                        if (validationResult != ValidatePathResult.Success && validationResult != ValidatePathResult.CurrentDirectoryChanged && validationResult != ValidatePathResult.EnvironmentNotUpdated)
                        {
                            ServiceManager.Messages.ShowWarning(Window, ErrorsRes.InvalidFileName);
                            return;
                        }
                    }
                    catch (ArgumentException ex)
                    {
                        ServiceManager.Messages.ShowWarning(Window, ex.Message);
                        return;
                    }
                    SchemaExportTemplate template = GetBackupTemplate();
                    SaveXmlFile(template, templateFileName);
                    CustomTemplates.AddItem(dialog.FileName);
                    SaveCustomTemplatesRecentValue();
                    OnSaveTemplate();
                    saveDir = Path.GetDirectoryName(dialog.FileName);
                    userTemplateName = templateFileName;
                }
            }
        }

        /// <summary>
        /// Writes indented UTF-8 XML. The finally block closes the writer even if SaveToXml throws.
        /// </summary>
        private void SaveXmlFile(SchemaExportTemplate template, string fileName)
        {
            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(fileName, Encoding.UTF8)
                             {Formatting = Formatting.Indented};
                template.SaveToXml(writer);
            }
            finally
            {
                if (writer != null)
                    writer.Close();
            }
        }

        private void OnSaveTemplate()
        {
            if (TemplateSaved != null)
                TemplateSaved(this, new EventArgs());
        }

        private SchemaExportTemplate GetBackupTemplate()
        {
            SchemaExportTemplate template = new SchemaExportTemplate();
            // forExecution is false here and true from DoExecuteInternal, which lets derived
            // classes tell saving from running apart.
            this.FillSchemaExportTemplate(template, false);

            return template;
        }

        private SaveFileDialog GetSaveFileDialog()
        {
            // Overwriting asks for confirmation, and the dialog itself does not check that the
            // file or path exist.
            return new SaveFileDialog
                       {
                           InitialDirectory = this.saveDir,
                           AddExtension = true,
                           CheckFileExists = false,
                           CheckPathExists = false,
                           OverwritePrompt = true,
                           RestoreDirectory = true,
                           Filter = this.saveDialogFilter
                       };
        }

        private SchemaExportTemplate LoadBackupTemplate(string templateFileName)
        {
            SchemaExportTemplate template = new SchemaExportTemplate();
            // The template starts with a clone of the current options before the file is read.
            template.Options = (IOptionGroup)((ICloneable)this.OptionGroup).Clone();
            template.LoadFromFile(templateFileName, this.Provider);
            return template;
        }

        protected virtual void FillSchemaExportTemplate(SchemaExportTemplate schemaExportTemplate, bool forExecution)
        {
            // The template's Options is the wizard's own option group, not a copy. DatabaseObjects
            // is filled only for a partial export.
            schemaExportTemplate.Mode = SchemaTools.SchemaExport.CalculateMode(this.ExportStructure, this.ExportData);
            schemaExportTemplate.DataConnectionModel = this.ConnectionSupport.DataConnectionModel;
            schemaExportTemplate.Database = this.DatabaseName;
            schemaExportTemplate.AppendTimestamp = this.AppendTimestamp;
            schemaExportTemplate.Options = this.OptionGroup;

            if (!(this.ExportAll))
            {
                schemaExportTemplate.DatabaseObjects = this.selectedDbObjects;
            }

            schemaExportTemplate.OutputDirectory = this.OutputDir;
            schemaExportTemplate.BaseFileName = this.fileName;
            // Retention limits are only stored when timestamps are appended.
            if (AppendTimestamp)
            {
                schemaExportTemplate.MaxFilesCount = MaxFilesCount;
                schemaExportTemplate.MaxDays = MaxDays;
            }
            schemaExportTemplate.CompressionInfo = Compression;
        }

        protected override void DoExecuteInternal()
        {
            // Cleared so that a failure message from an earlier run does not affect this one.
            this.errorMessage = null;
            var template = new SchemaExportTemplate();
            this.FillSchemaExportTemplate(template, true);
            this.SchemaExport.Template = template;
            this.SchemaExport.ConnectionSupport = this.ConnectionSupport;

            // Each status message is validated as a file name on the UI thread through SyncInvoke.
            // A failure throws OperationCanceledException with the invalid-file-name text from the
            // invoked action.
            this.SchemaExport.StatusMessage += (message) =>
            {
                Action action = () =>
                {
                    if (!ValidateFile(ref message, false))
                        throw new OperationCanceledException(ErrorsRes.InvalidFileName);
                };

                ServiceManager.SyncInvoke.Invoke(action, null);
            };

            if (IsModal)
            {
                var manager = ServiceManager.Windows.FindToolWindow(ToolWindows.Output) as IWindow;
                if (manager != null)
                    manager.Show();
            }
            this.StartOutputGroup();

            // Clears the read-only attribute so the export can overwrite an existing file.
            FileUtils.ClearReadOnlyAttribute(this.FullFileName);

            this.Subscribe(true);

            // Continue mode starts the run with ignoreAll set, so OnError passes every non-fatal
            // error without asking.
            ignoreAll = (ErrorHandlingMode)template.Options.GetValue("ErrorHandlingMode") == ErrorHandlingMode.Continue;
            ExecuteSchemaExport();
        }

        protected virtual Task ExecuteSchemaExport()
        {
            // Progress<T> captures the current synchronization context when constructed, so
            // ExportProgress runs on the thread that started the export.
            var progress = new Progress<SchemaExportProgressEventArgs>(
                this.ExportProgress);

            // The continuation has no task continuation options, so it runs after success, fault
            // or cancellation. FromCurrentSynchronizationContext requires a context on the calling
            // thread.
            return this.SchemaExport.ExecuteAsync(this.cancellationSource.Token, progress)
                .ContinueWith(this.ExecuteSchemaBackupContinuation, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Does nothing after a failed run. With open-result on, a document that is already open is
        /// brought forward. Otherwise compressed output opens the folder with the file selected,
        /// and plain output opens the exporter's file in code view. With open-result off, the
        /// Output window is shown.
        /// </summary>
        protected override void AfterWork(bool success)
        {
            base.AfterWork(success);
            if (!success)
            {
                return;
            }

            if (this.OpenResultFile)
            {
                this.alreadyOpenedDoc = this.FindDocument();
                if (this.alreadyOpenedDoc == null)
                {
                    if (this.fCompression != null && this.fCompression.Compress)
                    {
                        var list = new List<string>(new[] { this.FullFileName });
                        SytaTorUtils.ShellOpenDirectory(this.OutputDir, list);
                    }
                    else
                    {
                        var document = new DocumentData()
                        {
                            View = "Code"
                        };
                        ServiceManager.UIShell.OpenEditor(Path.GetFullPath(this.SchemaExport.FileName), Guid.Empty, document, true);
                    }
                }
                else this.alreadyOpenedDoc.Window.Show();
            }
            else
            {
                if (ServiceManager.Windows.FindToolWindow(ToolWindows.Output) is IWindow manager)
                    manager.Show();
            }
        }

        protected override string GetFinalHeaderText()
        {
            // Precedence: aborted, then failed (an error message or any exporter errors), then
            // succeeded.
            if (this.Aborted)
                return this.schemaExportAbortedText;

            if (!string.IsNullOrEmpty(this.errorMessage) || this.SchemaExport.ErrorsCount != 0)
                return this.schemaExportFailedText;

            return this.schemaExportSucceededText;
        }

        protected override string GetFinalResultText()
        {
            StringBuilder sb = new StringBuilder();
            // The error text is left out after an abort. Error, warning and processed-object
            // counts follow on separate lines.
            if (!this.Aborted && !string.IsNullOrEmpty(this.errorMessage))
            {
                sb.AppendLine(this.errorMessage);
            }
            sb.AppendFormat(CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageErrorsOccured, this.SchemaExport.ErrorsCount).AppendLine()
                .AppendFormat(CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageWarningsOccured, this.SchemaExport.WarningsCount).AppendLine()
                .AppendFormat(CultureInfo.CurrentCulture, ProviderSR.TotalObjectsCount, this.SchemaExport.TotalProcessedObjects);

            return sb.ToString();
        }

        /// <summary>
        /// Writes to the same HKCU "Session Manager" value that LoadCommonSettings reads.
        /// </summary>
        internal void SaveAppendTimestampValue()
        {
            string personalDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string parentKey = ServiceManager.Shell.GetRegistryRoot() + "Session Manager\\";
            RegistryKey key = Registry.CurrentUser.CreateSubKey(parentKey);
            if (key != null)
            {
                key.SetValue("AppendTimestamp", this.AppendTimestamp);
                key.Close();
            }
        }

        protected virtual void StartOutputGroup()
        {
            ServiceManager.Output.SetScroll("General", true);
            // The begin header is formatted with the database name and the full output path, with
            // auto-scroll on.
            ServiceManager.Output.BeginGroup("General", string.Format(this.schemaExportBeginHeader, this.DatabaseName, this.FullFileName), true);
        }

        protected virtual void EndOutputGroup(IOutputService outputService)
        {
            outputService.EndGroup("General",string.Format(this.schemaExportEndHeader, this.DatabaseName), false);
        }

        private OpenFileDialog GetOpenFileDialog()
        {
            OpenFileDialog result = new OpenFileDialog()
            {
                CheckFileExists = true,
                CheckPathExists = true,
                InitialDirectory = this.saveDir,
                Multiselect = false,
                Filter = this.saveDialogFilter,
                FilterIndex = 0
            };

            return result;
        }
        #endregion

#region Export handling


    /// <summary>
    /// No-op while the exporter is null. Calls need to pair true with false, as DoExecuteInternal
    /// does with FinishExportHandling and Dispose.
    /// </summary>
    protected void Subscribe(bool subscribe)
    {
        if (this.SchemaExport != null)
        {
            if (subscribe)
            {
                this.SchemaExport.Error += OnError;
            }
            else
            {
                this.SchemaExport.Error -= OnError;
            }
        }
    }

    private void ExportProgress(SchemaExportProgressEventArgs args)
    {
        // Data progress events also write a line naming the object and the starting row index.
        if (args.GroupName == "OnProgressOutputData")
        {
            var txt = string.Format(SytaTor.SR.ExportedData, args.ObjectName, args.IndexFrom);
            ServiceManager.Output.OutputString("General", txt, false);
        }

        string status = null;
        SchemaExport.GenerateProgress(args, ref status, this.schemaExportExportingSchemaText);
        // Example: two events with GlobalProgress 40 and the same status raise OnProgress once.
        // The second is suppressed.
        if (!string.Equals(this.bla, status) || this.prevProgress != args.GlobalProgress)
        {
            this.OnProgress(new WizardProgressEventArgs(args.GlobalProgress, status,
                args.LocalProgress, string.Empty));
            this.bla = status;
            this.prevProgress = args.GlobalProgress;
        }
    }

        /// <summary>
        /// A missing value reads as true. A value that cannot be converted raises FormatException,
        /// which is ignored and leaves the current setting as it was.
        /// </summary>
        private void LoadCommonSettings()
        {
            string personalDir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            string parentKey = ServiceManager.Shell.GetRegistryRoot() + "Session Manager\\";
            RegistryKey key = Registry.CurrentUser.OpenSubKey(parentKey);
            if (key != null)
            {
                try
                {
                    this.AppendTimestamp = Convert.ToBoolean((key.GetValue("AppendTimestamp", true)));
                }
                catch (FormatException)
                {
                }

                key.Close();
            }
        }

        private void InitializeLocalizedGroups()
        {
            // Several keys share a label: two index-organization keys, and five partition-related
            // keys that all show the partition info text.
            this.localizedGroups = new Hashtable
                                       {
                                           {"ViewOptions", GlossaryRes.ViewOptions},
                                           {"Comment", GlossaryRes.Comments},
                                           {"IndexOrganizationInfo", GlossaryRes.IndexOrganizationInfo},
                                           {"IndexOrganizationStorage", GlossaryRes.IndexOrganizationInfo},
                                           {"PartitionInfo", GlossaryRes.PartitionInfo},
                                           {"PartitionColumn", GlossaryRes.PartitionInfo},
                                           {"SubPartitionColumn", GlossaryRes.PartitionInfo},
                                           {"Template", GlossaryRes.PartitionInfo},
                                           {"Partition", GlossaryRes.PartitionInfo},
                                           {"IlmPolicy", GlossaryRes.IlmPolicy},
                                       };
        }

        private bool CheckCompression()
        {
            // Fails only when compression is on, an encryption algorithm is chosen and the
            // password is empty.
            if (this.Compression.Compress && this.Compression.Encryption != EncryptionAlgorithm.None && string.IsNullOrEmpty(this.Compression.Password))
            {
                ServiceManager.Messages.ShowError(Window, SR.ErrorPassword);
                return false;
            }
            return true;
        }

        private void InitCustomTemplates()
        {
            // At most four entries, loaded from the same Dialogs key that
            // SaveCustomTemplatesRecentValue writes.
            this.CustomTemplates = new Devart.Shell.Common.MruList
            {
                MaxCount = 4,
                ItemName = "File"
            };

            var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + "Dialogs\\" + this.Name);
            if (key != null)
            {
                this.CustomTemplates.LoadFromRegistry(key, "CustomTemplates");
                key.Close();
            }
        }


        private void ExecuteSchemaBackupContinuation(Task t)
        {
            // Returns early if the exporter was released, for example by Dispose, before the task
            // finished.
            if (this.SchemaExport == null)
            {
                return;
            }
            // A canceled task has no Exception, so it takes the normal completion path.
            if (t.Exception != null)
            {
                Exception exception = t.Exception.Flatten().InnerException;
                this.HandleExceptionFromExecution(exception);
            }
            else
            {
                this.HandleExecutionDone();
            }

            this.FinishExportHandling();
        }

        /// <summary>
        /// HasErrors is set by a recorded error message, exporter errors or an abort. HasWarnings
        /// is set by exporter warnings. Both flags are set before the base completion runs.
        /// </summary>
        private void EndOperation(WizardExecutionDoneEventArgs e)
        {
            if (!string.IsNullOrEmpty(this.errorMessage) || this.SchemaExport.ErrorsCount > 0 || this.Aborted)
                this.wizardResult.State |= WizardResultState.HasErrors;
            if (this.SchemaExport != null && this.SchemaExport.WarningsCount > 0)
                this.wizardResult.State |= WizardResultState.HasWarnings;
            base.OnExecutionDone(e);
        }

        private void HandleExecutionDone()
        {
            EndOperation(new WizardExecutionDoneEventArgs());
        }

        /// <summary>
        /// Unwraps nested AggregateExceptions, reports the exception unless the error service
        /// treats it as a message exception, and keeps any earlier errorMessage. A cancellation
        /// carrying a recorded message is replaced by a MessageException with that text.
        /// </summary>
        private void HandleExceptionFromExecution(Exception ex)
        {
            while (ex is AggregateException)
            {
                ex = ex.InnerException;
            }
            var service = ServiceManager.TryGetService<IErrorReportService>();
            if (service != null && !service.IsMessageException((object)this, ex))
                ServiceManager.HandleException((object)this, ex);
            if (string.IsNullOrEmpty(this.errorMessage))
                this.errorMessage = ex.Message;
            if (ex is OperationCanceledException && !string.IsNullOrEmpty(this.errorMessage))
                ex = (Exception)new MessageException(this.errorMessage);
            this.EndOperation(new WizardExecutionDoneEventArgs(ex, false));
        }

        /// <summary>
        /// Detaches from the exporter first. Without an output service it stops there, leaving the
        /// output group open and optionGroupName set. Otherwise it writes any failure line and the
        /// object and row totals, then closes the group.
        /// </summary>
        private void FinishExportHandling()
        {
            this.Subscribe(false);
            var service = ServiceManager.TryGetService<IOutputService>();
            if (service == null)
                return;
            if (!string.IsNullOrEmpty(this.optionGroupName))
                this.optionGroupName = null;
            if (!string.IsNullOrEmpty(this.errorMessage))
            {
                string message = string.Format("{0}{1}: {2}", (object)Environment.NewLine, (object)SR.BackupFinishPage_BackupFailMsg, (object)this.errorMessage);
                service.OutputString("General", message, false);
            }
            service.OutputString("General", string.Format(SytaTor.SR.DatabaseBackupResults, (object)this.SchemaExport.TotalProcessedObjects, (object)this.SchemaExport.TotalProcessedRows), false);
            this.EndOutputGroup(service);
        }

        private void OnError(object sender, SchemaExportErrorEventArgs e)
        {
            // Every error is written to the output before deciding how to handle it.
            ServiceManager.Output.OutputString("General", SchemaExport.FormatErrorMessage(e, true), true);

            // A fatal connection error records the message, shows it and cancels the export,
            // whatever the settings.
            if (this.ConnectionSupport.IsFatalError(e.Exception))
            {
                errorMessage = e.Exception.Message;
                ServiceManager.Messages.ShowError(Window, e.Exception.Message);
                e.DialogResult = ErrorAction.Cancel;
                return;
            }

            // ignoreAll stays set once any handler has already answered Continue, and from then on
            // it forces Continue for the rest of the run.
            ignoreAll |= e.DialogResult == ErrorAction.Continue;
            if (ignoreAll)
            {
                e.DialogResult = ErrorAction.Continue;
                return;
            }

            if (e.DialogResult == ErrorAction.Cancel)
            {
                errorMessage = e.Exception.Message;
                return;
            }

            // Retry is offered only when allowRetry is set and the failing step is not reading
            // table data.
            e.DialogResult = AskQuestion(
                 e.Exception.Message,
                 null,
                 SchemaExport.FormatErrorMessage(e, false),
                 ignoreAll,
                 allowRetry && e.Operation != "OperationDataBackupReadData");

            if (e.DialogResult == ErrorAction.Cancel)
            {
                errorMessage = e.Exception.Message;
            }
            else if (e.DialogResult == ErrorAction.Continue)
            {
                // Continue from the dialog also sets ignoreAll, so later non-fatal errors pass
                // without asking.
                ignoreAll = true;
            }
        }
        #endregion
    }
}
