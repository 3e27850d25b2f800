/*
 * Exports a database's structure and/or data to a script file through an asynchronous Backup
 * operation, and is meant to be subclassed. Settings gathered from wizard pages, from a loaded
 * template file or from the string-keyed property bag (GetProperty/SetProperty) are kept in
 * fields. FillBackupTemplate turns them into a BackupTemplate, both for saving a project file and
 * for a run. DoExecuteInternal hands that template to the Backup, subscribes to its events and
 * starts it; the event handlers write to the "General" output pane, record errorMessage and finish
 * through ExecutionDone. DoExecuteInternal dereferences FieldBackup, so a Backup must be assigned
 * through the Backup property first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Win32;

using
Devart.SytaTor;
using
Devart.Shell;
using
Devart.Shell.Common;
using
Devart.Shell.Common.AsyncOperation;
using
Devart.Shell.Common.Utils;
using
Devart.Shell.Wizards;
namespace
Devart.SytaTor.Wizards
{
	/// <summary>
	/// Base wizard for script export; subclasses supply optionGroupName, texts and the Backup, and
	/// may override InitializeOptions, FillBackupTemplate, GetConnectionSupport and the output
	/// group methods.
	/// </summary>
	public abstract class SchemaExportWizard : SchemaWizard
	{
		/// <summary>
		/// Text of the first cancelling or fatal error in the current run; null or empty means
		/// none. DoExecuteInternal resets it, and it gates OpenResultFile, EnabledOpenResult and
		/// the final header text.
		/// </summary>
		protected string errorMessage;
		/// <summary>
		/// Backs ExportData despite its name: true means table rows are exported. Together with
		/// FieldStructureOnly it feeds Backup.CalculateMode and the page choice in CanShowPage.
		/// </summary>
		private bool FieldDataOnly = true;
		/// <summary>
		/// Backs ExportStructure; true means object DDL is exported.
		/// </summary>
		private bool FieldStructureOnly;
		/// <summary>
		/// Backs ExportAll; when false, only the objects listed in selectedObjects are exported.
		/// </summary>
		private bool FieldAllDatabaseObjects = true;
		private bool FieldAutoName = true;
		private bool FieldAppendTimestamp = true;
		private bool FieldCheckFileName = true;
		/// <summary>
		/// When true, AfterWork saves a template once the finish page is reached; loading or saving
		/// a template sets it to false.
		/// </summary>
		private bool FieldAttachResultToProject = true;
		/// <summary>
		/// Reported under WizardPropertyAllowAppendTimestamp and changed only through SetProperty.
		/// </summary>
		private bool allowAppendTimestamp = true;

		private string defaultDirectory = string.Empty;
		/// <summary>
		/// Passed by ref to Backup.GenerateProgress on every progress event, so the progress text
		/// carries over from one event to the next.
		/// </summary>
		private string FieldHyperLinkText = string.Empty;

		private Backup FieldBackup;
		private CompressionInfo FieldCompressionInfo;
		/// <summary>
		/// Lazily built clone of the option group; see OptionGroup.
		/// </summary>
		private IOptionGroup FieldBackupAllOptionGroup;
		/// <summary>
		/// Key passed to ServiceManager.Options.GetOptionGroup; it must be set before OptionGroup
		/// is first read, and it is cleared after an abort or when the run is done.
		/// </summary>
		protected string optionGroupName;

		/// <summary>
		/// Most recently used template paths, at most four, stored in the registry under Dialogs\
		/// plus the wizard Name.
		/// </summary>
		private MruList customTemplates;
		/// <summary>
		/// Folder the open and save dialogs start in; it moves to the folder of the template last
		/// loaded or saved.
		/// </summary>
		private string dialogInitialDirectory;
		/// <summary>
		/// Path of the template last loaded or saved, offered as the default name in the save
		/// dialog.
		/// </summary>
		private string fileTemplate;
		/// <summary>
		/// Output folder; together with FileName and filesExtension it forms FullFileName.
		/// </summary>
		private string directoryRoot;
		private string filesExtension;
		/// <summary>
		/// Retention limits copied from a template; FillBackupTemplate writes them back only when
		/// AppendTimestamp is on.
		/// </summary>
		private int maxDays;
		private int maxFilesCount;

		/// <summary>
		/// Format strings for the output group: the begin header gets the database and the full
		/// file name, the end header gets the database.
		/// </summary>
		protected string backupBeginHeader;
		protected string backupEndHeader;
		protected string warningSchemaPrefixes;
		protected string nothingToExport;
		protected string noTablesForData;
		protected string selectObjectsText;
		protected string saveDialogFilter;
		protected string connectionHelpKeyword;
		protected string schemaExportAbortedText;
		protected string schemaExportSucceededText;
		protected string schemaExportFailedText;
		protected string schemaExportExportingSchemaText;
		protected string selectSchemaToExport;

		/// <summary>
		/// Default page texts; each can be replaced through its WizardProperty...Text key in
		/// SetProperty.
		/// </summary>
		protected string loadProjectText = ProviderSR.SchemaExportConnectionPage_gbTemplate_Text;
		protected string chooseContentText = ProviderSR.SchemaExportObjectsPage_lbChoose_Text;
		protected string saveProjectText = ProviderSR.SchemaExportFinishPage_chkOpenTemplate_Text;
		protected string templateLabelText = ProviderSR.SchemaExportFinishPage_lbTemplateText_Text;

      /// <summary>
      /// Maps an object type such as "Table" to the names of the objects chosen for a partial
      /// export; it is used only when ExportAll is false.
      /// </summary>
      private IDictionary<string, IList<string>> selectedObjects = new Dictionary<string, IList<string>>();

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected SchemaExportWizard()
		{
			// The order matters: CreateLocalizeGroup and ReadSettings run first, ReadSettings may
			// change AppendTimestamp from the registry, and only then are all three export flags
			// forced on.
			Caption = SR.SchemaExportWizardCaption;
         base.Name = "SchemaExportWizard";

			actionText = ProviderSR.ExportWizard_StartText;
         base.HeaderImage = Properties.Resources.SchemaExport;
         base.CanCheckTransaction = true;
         base.IsModal = false;

         CreateLocalizeGroup();
         ReadSettings();

			ExportAll = true;
			ExportData = true;
			ExportStructure = true;

			// The initial dialog folder is read only when the globals service is loaded; otherwise
			// it stays null.
			if (ServiceManager.IsServiceLoaded<IGlobalsService>())
				dialogInitialDirectory = RegUtils.GetDocumentDirectoryFromRegistry();

         // The output folder starts as the stored default for "DbExportFolder", and the MRU list
         // is loaded before the wizard is shown.
         directoryRoot = GetDirFromRegistry();
         OpenCustomTemplates();

         // When the UI language code is "ru", a wider minimum size correction is used: 95 instead
         // of 80 horizontally, with the same 70 vertically.
         if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
            MinimalSizeCorrection = new Point(95, 70);
         else
            MinimalSizeCorrection = new Point(80, 70);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			// Handlers are detached before the Backup is disposed, so the disposed operation keeps
			// no reference back to this wizard. This happens only when disposing and only when a
			// Backup was assigned.
			if (disposing && FieldBackup != null)
			{
				Subscribe(false);

				FieldBackup.Dispose();
				FieldBackup = null;
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Raised after a template file has been written and added to the MRU list.
		/// </summary>
		public event EventHandler TemplateSaved;

		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.Caption; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected internal set { base.Caption = value; }
		}

		internal MruList CustomTemplates
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return customTemplates; }
		}

		internal bool AttachResultToProject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldAttachResultToProject; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldAttachResultToProject = value; }
		}

		internal string DirectoryRoot
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return directoryRoot; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { directoryRoot = value; }
		}

		internal string FilesExtension
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return filesExtension; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { filesExtension = value; }
		}

		internal int MaxDays
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return maxDays; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { maxDays = value; }
		}

		internal int MaxFilesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return maxFilesCount; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { maxFilesCount = value; }
		}

		public bool AutoName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldAutoName; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldAutoName = value; }
		}

		public bool AppendTimestamp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldAppendTimestamp; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldAppendTimestamp = value; }
		}

		public bool CheckFileName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldCheckFileName; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldCheckFileName = value; }
		}

		public bool ExportData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldDataOnly; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldDataOnly = value; }
		}

		public bool ExportStructure
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldStructureOnly; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldStructureOnly = value; }
		}

		public bool ExportAll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldAllDatabaseObjects; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldAllDatabaseObjects = value; }
		}

      public override bool IsNavigationSupported
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return true; }
      }

      public override bool Sizable
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return true; }
      }

		protected override bool AllowSaveTemplate
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return true; }
      }

		protected override string SaveTemplateCaption
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return ProviderSR.WizardForm_SaveProject; }
      }

		/// <summary>
		/// The path is combined first and the extension is appended as text: DirectoryRoot
		/// "C:\Dumps", FileName "db1" and FilesExtension ".sql" give "C:\Dumps\db1.sql".
		/// Environment variables are not expanded here; callers wrap this value in
		/// ExpandEnvironmentVariables.
		/// </summary>
		protected string FullFileName
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return Path.Combine(DirectoryRoot, base.FileName) + FilesExtension; }
      }

		protected override bool IsAsynchronous
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return true; }
      }

		protected override System.Drawing.Icon Icon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (icon == null)
					icon = Properties.Resources.BackupDataIcon;

				return icon;
			}
		}

      /// <summary>
      /// Reads base.SelectedObjects, not the selectedObjects dictionary, keeps only entries whose
      /// ObjectType is "Table", and returns their names as a string array.
      /// </summary>
      public ICollection<string> SelectedTables
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get
         {
            ArrayList result = new ArrayList();
            foreach (IDbObject obj in base.SelectedObjects)
            {
               if (obj.ObjectType == "Table")
                  result.Add(obj.Name);
            }

            return (string[])result.ToArray(typeof(string));
         }
      }

		public CompressionInfo Compression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Created on first read, so the getter never returns null, even after the setter
				// was given null.
				if (FieldCompressionInfo == null)
					FieldCompressionInfo = new CompressionInfo();

				return FieldCompressionInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldCompressionInfo = value; }
		}

		protected override bool OpenResultFile
		{
			// A result is opened only when the base setting asks for it and the run recorded no
			// error message.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.OpenResultFile && string.IsNullOrEmpty(errorMessage); }
		}

      protected IOptionGroup OptionGroup
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get
         {
            // On first access this clones the registered group named by optionGroupName, so the
            // wizard edits its own copy rather than the registered instance, and then lets
            // subclasses adjust it in InitializeOptions.
            if (FieldBackupAllOptionGroup == null)
            {
               FieldBackupAllOptionGroup = (IOptionGroup)((ICloneable)ServiceManager.Options.GetOptionGroup(optionGroupName)).Clone();
               InitializeOptions(FieldBackupAllOptionGroup);
            }

            return FieldBackupAllOptionGroup;
         }
      }

      protected Type ErrorOptionsPageType
      {
         [MethodImpl(MethodImplOptions.NoInlining)]
         get { return typeof(ErrorOptionsPage); }
      }

		protected Backup Backup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return FieldBackup; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { FieldBackup = value; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Abort()
		{
			// Before execution starts the wizard aborts without asking. Once running, the user is
			// asked first, and the Backup is cancelled only on a yes answer.
			if (!ExecutionStarted || ServiceManager.Messages.AskQuestionFormatted(
				Window, String.Format(SR.AbortQuestion, SR.Backuping)))
			{
				if (ExecutionStarted)
					FieldBackup.Cancel();

				base.Abort();
			}

			// optionGroupName is cleared whenever it is set, whether or not the user confirmed the
			// abort.
			if (!string.IsNullOrEmpty(optionGroupName))
				optionGroupName = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDirFromRegistry()
		{
			// Default folder for the "DbExportFolder" feature; IsPageValid stores DirectoryRoot
			// back under the same name.
			return SytaTorUtils.GetFeatureDefaultPath("DbExportFolder");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsPropertySupported(string propertyName)
		{
			// Keys this wizard answers itself; any other key is passed to the base class.
			return
				propertyName == "EnabledOpenResult" ||
				propertyName == "OpenResultDescription" ||
				propertyName == "VisibleOpenResult" ||
				propertyName == "StructureHierarchy" ||
				propertyName == "WizardPropertyAllowAppendTimestamp" ||
				propertyName == "DefaultDirectory" ||
				propertyName == "OptionGroup" ||
				propertyName == "WizardPropertyOptionWarnings" ||
				propertyName == "ShowLogFileVisible" ||
				base.IsPropertySupported(propertyName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object GetProperty(string propertyName)
		{
			switch (propertyName)
			{
				case "StructureHierarchy":
               // Resolves the object tree for the current connection and database, with the Backup
               // filters deciding which collections and child items to skip.
               return Container.Resolve<IDataConnectionHierarchy>("StructureHierarchy", new object[] { ConnectionSupport, DatabaseName, new Func<string, IDbObjectCollection, bool>(Backup.SkipCollectionItem), new Func<string, IDbObject, bool>(Backup.SkipChildrenItem) });
				case "EnabledOpenResult":
					return string.IsNullOrEmpty(errorMessage);
				case "OpenResultDescription":
               // With compression on, the finish page offers to open the folder instead of the
               // script.
               return Compression.Compress ? SR.BackupFinishPage_OpenFolder : SR.BackupFinishPage_OpenScript;
				case "VisibleOpenResult":
					return true;
				case "WizardPropertyAllowAppendTimestamp":
					return allowAppendTimestamp;
				case "OptionGroupName":
					// Reading the name also forces the option group clone to be built, so it
					// exists before the name is used.
					FieldBackupAllOptionGroup = OptionGroup;
					return optionGroupName;
				case "OptionGroup":
					return OptionGroup;
				case "OpenResultText":
					if (Compression.Compress)
						return SR.OpenFolderAfterExport;
					else
						return base.GetProperty(propertyName);
				case "DefaultDirectory":
					return GetDirFromRegistry();
				case "SelectedObjects":
					return selectedObjects;
				case "WizardPropertyOptionWarnings":
					{
						// One-entry map from the option key "UseSchemaNamePrefix" to a pair of
						// true and the warning text to show for it.
						Dictionary<string, KeyValuePair<bool, string>> result = new Dictionary<string, KeyValuePair<bool, string>>(1);
						result.Add("UseSchemaNamePrefix", new KeyValuePair<bool, string>(true, warningSchemaPrefixes));
						return result;
					}
				case "WizardPropertyLoadProjectText":
					return loadProjectText;
				case "WizardPropertyChooseContentText":
					return chooseContentText;
				case "WizardPropertySaveProjectText":
					return saveProjectText;
				case "WizardPropertyTemplateLabelText":
					return templateLabelText;
				case "ShowLogFileVisible":
					return true;
				default:
					return base.GetProperty(propertyName);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetProperty(string propertyName, object value)
		{
			switch (propertyName)
			{
				case "DataOnly":
					// Only true is accepted; false throws NotSupportedException. The true case
					// turns data export on and structure export off.
					if ((bool)value == false)
						throw new NotSupportedException();
					else
					{
						FieldDataOnly = true;
						FieldStructureOnly = false;
					}
					break;
				case "TableData":
					// The value is cast to IDbTable and appended to the base selection; any other
					// type throws InvalidCastException.
					base.SelectedObjects.Add((IDbTable)value);
					break;
				case "WizardPropertyAllowAppendTimestamp":
					allowAppendTimestamp = (bool)value;
					break;
				case "InitialObject":
					var obj = value as IDbObject;
					// Null, a database or a schema object goes to the base class. Any other object
					// switches to a partial export and records its name under its type; for
					// example, table "EMP" gives selectedObjects["Table"] = ["EMP"]. Repeated
					// calls append again without checking for duplicates.
					if (obj != null && obj.ObjectType != "Database" && obj.ObjectType != "Schema")
					{
						ExportAll = false;
                  // A list is created when the type key is missing or maps to null.
                  if (!selectedObjects.ContainsKey(obj.ObjectType) || selectedObjects[obj.ObjectType] == null)
                     selectedObjects[obj.ObjectType] = new List<string>();
                           
                  selectedObjects[obj.ObjectType].Add(obj.Name);

						// The object's Owner becomes the database only when no database has been
						// chosen yet.
						if (string.IsNullOrEmpty(base.DatabaseName))
							databaseName = obj.Owner;
					}
					else
						base.SetProperty(propertyName, value);
					break;
				case "SelectedObjects":
                  // The caller's dictionary is kept by reference, so later Clear calls in
                  // OnDatabaseChanged or LoadProject also empty the caller's instance.
                  selectedObjects = (IDictionary<string, IList<string>>)value;
					break;
				case "WizardPropertyLoadProjectText":
					loadProjectText = (string)value;
					break;
				case "WizardPropertyChooseContentText":
					chooseContentText = (string)value;
					break;
				case "WizardPropertySaveProjectText":
					saveProjectText = (string)value;
					break;
				case "WizardPropertyTemplateLabelText":
					templateLabelText = (string)value;
					break;
				default:
					base.SetProperty(propertyName, value);
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetSchemaLabelText()
		{
			return ProviderSR.SchemaExportConnectionPage_lbSchema_Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SaveCustomTemplates()
		{
			// The key is the shell's current-user registry root plus "Dialogs\" and the wizard
			// Name, the same path OpenCustomTemplates reads. CreateSubKey creates the key if it is
			// missing.
			RegistryKey key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Dialogs\\" + base.Name);
			if (key != null)
			{
				customTemplates.SaveToRegistry(key, "CustomTemplates");
				key.Close();
			}
		}

		/// <summary>
		/// Hook called once, on the freshly cloned option group; it does nothing in this class.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void InitializeOptions(IOptionGroup optionGroup)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDatabaseChanged()
		{
			base.OnDatabaseChanged();
         // A new database makes the mode page and the earlier object choice stale. The selection
         // is fetched through GetProperty, so a subclass that overrides the "SelectedObjects" key
         // has its own dictionary cleared. The wizard then falls back to exporting everything.
         ForcePagesReload("PageSchemaMode");
         IDictionary<string, IList<string>> objects = (IDictionary<string, IList<string>>)GetProperty("SelectedObjects");
         objects.Clear();
			ExportAll = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void InitSpecificConstants()
		{
			// Called from RegisterPages. The exporting text and the select-database prompt are
			// assigned twice, and the later database wordings replace the earlier ones.
			schemaExportAbortedText = SR.UserAbort;
			schemaExportSucceededText = SR.BackupFinishPage_BackupSuccessMsg;
			schemaExportFailedText = SR.BackupFinishPage_BackupFailMsg;
			schemaExportExportingSchemaText = SR.ShemaExportWizardDdlExportingSchema;
			selectSchemaToExport = ProviderSR.SelectSchemaToExport;
         selectObjectsText = Devart.SytaTor.DbStringsRes.NoObjectsToExport;
         noTablesForData = ProviderSR.SchemaExportErrorNoTablesForData;

         backupBeginHeader = ProviderSR.GenerateScriptStartedOutputMessage;
         backupEndHeader = ProviderSR.GenerateScriptFinishedOutputMessage;
			warningSchemaPrefixes = ProviderSR.WarningSchemaPrefixes;
			saveDialogFilter = ProviderSR.GenerateScriptProjectDialogFilter;

         schemaExportExportingSchemaText = ProviderSR.GenerateScriptWizardDdlExportingDatabase;
         selectSchemaToExport = ProviderSR.GenerateScriptSelectDatabase;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ChangeSequenceInternal()
      {
			// While on the connection page, the pages that depend on the connection are marked for
			// reload.
			if (this.CurrentPageId == "PageSchemaConnection")
			{
            ForcePagesReload("PageSchemaMode", "PageDdlOptions", "PageErrorsOptions");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RegisterPages()
		{
			InitSpecificConstants();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanExecuteNow()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
		{
			// Going forward with immediate execution, only the progress page may follow.
			// Otherwise, the object page needs a partial export with structure and the data page
			// needs a partial export with data. For example, ExportAll false, structure true and
			// data false shows PageObjectSelect and skips PageSchemaData. Going back, the base
			// class decides.
			if (forward && ImmediateExecution)
				return (candidateId == "PageProgress");
			else if (forward)
			{
				if (candidateId == "PageObjectSelect")
					return (!ExportAll && FieldStructureOnly);
				else if (candidateId == "PageSchemaData")
					return (!ExportAll && FieldDataOnly);

				return true;
			}

			return base.CanShowPage(forward, currentPageId, candidateId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
      protected override UISequenceSteps GetUISequenceStep(string pageId)
		{
			// Maps the option pages and the progress page to their sequence steps; any other page
			// uses the base mapping.
			if (pageId == "PageDdlOptions")
				return UISequenceSteps.OptionsSequenceStep;
			else if (pageId == "PageErrorsOptions")
				return UISequenceSteps.DataOptionsSequenceStep;
			else if (pageId == "PageProgress")
				return UISequenceSteps.ProgressSequenceStep;

			return base.GetUISequenceStep(pageId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsPageValid(string pageId)
		{
			// Base validation runs first, and the checks below apply only when it passes.
			if (!base.IsPageValid(pageId))
				return false;

			if (pageId == "PageSchemaConnection")
			{
				// With CheckFileName on, the name is trimmed and the expanded full path is built.
				// An ArgumentException from that step is shown as a message and keeps the wizard
				// on the page. On success DirectoryRoot is stored as the default export folder.
				try
				{
					if (CheckFileName)
					{
						fileName = fileName.Trim();
                  string validFileName = Environment.ExpandEnvironmentVariables(FullFileName);
                  RegUtils.SetDirectoryToRegistry(DirectoryRoot, "DbExportFolder");
					}
				}
				catch (ArgumentException e)
				{
					ServiceManager.HandleException(this, new MessageException(e.Message, e));
					return false;
				}

				// After the file checks, a working connection and a chosen database are both
				// required.
				if (!CheckConnection())
					return false;

				if (string.IsNullOrEmpty(base.DatabaseName))
				{
					ServiceManager.Messages.ShowWarning(Window, selectSchemaToExport);
					return false;
				}
			}
			else if (pageId == "PageSchemaMode")
			{
				// The mode page rejects a choice with neither structure nor data.
				if (!ExportStructure && !ExportData)
				{
					ServiceManager.Messages.ShowWarning(Window, nothingToExport);
					return false;
				}
			}
			else if (pageId == "PageErrorsOptions")
				return CheckLogOptions(OptionGroup, SR.ErrorOptionsPage_Caption);
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
      protected override bool IsWizardValid()
		{
			if (base.IsWizardValid())
			{
				// The selection checks apply only to a partial export. It needs at least one
				// entry, and a data-only export needs a "Table" key; for example, data-only with
				// just {"View": [...]} shows noTablesForData.
				if (!FieldAllDatabaseObjects)
				{
					if (selectedObjects.Count == 0)
					{
						ServiceManager.Messages.ShowWarning(Window, selectObjectsText);
						return false;
					}
					
					if (ExportData && !ExportStructure && !selectedObjects.ContainsKey("Table"))
					{
						ServiceManager.Messages.ShowWarning(Window, noTablesForData);
						return false;
					}
				}

				try
				{
					// Write access to the expanded target path is checked last; a MessageException
					// from the check is shown as a warning and the wizard stays invalid.
					SytaTorUtils.CheckFileWriteAccess(Environment.ExpandEnvironmentVariables(FullFileName));
				}
				catch (MessageException e)
				{
					ServiceManager.Messages.ShowWarning(Window, e.Message);
					return false;
				}

				return true;
			}
			else
				return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool LoadProject(string templateFileName)
		{
			// With no name given, the user picks a file; cancelling the dialog returns false
			// without changing anything.
			if (string.IsNullOrEmpty(templateFileName))
			{
				OpenFileDialog dialog = GetOpenDialog();
				if (dialog.ShowDialog(Window) == DialogResult.OK)
					templateFileName = dialog.FileName;
				else
					return false;
			}

			// Set before any template values are applied.
			suppressInitialObjectModification = true;

			BackupTemplate backupTemplate = ReadBackupTemplate(templateFileName);

			// Guid.Empty means the template names no provider and is accepted; a different
			// provider is rejected before any state changes.
			if (backupTemplate.Provider != Guid.Empty && backupTemplate.Provider != Provider)
			{
				ServiceManager.Messages.ShowError(null, SR.SelectedFileInvalidFormat);
				return false;
			}

			this.ConnectionSupport = GetConnectionSupport(templateFileName, backupTemplate);

			base.DatabaseName = backupTemplate.Database;

			// This is computed before the fields are overwritten, so a template that changes the
			// folder or base name switches file checking on. For example, directoryRoot "C:\A" and
			// template folder "C:\B" give true even if CheckFileName was false.
			CheckFileName = CheckFileName || directoryRoot != backupTemplate.OutputDirectory || fileName != backupTemplate.BaseFileName;

			directoryRoot = backupTemplate.OutputDirectory;
			fileName = backupTemplate.BaseFileName;
			AppendTimestamp = backupTemplate.AppendTimestamp;
			maxDays = backupTemplate.MaxDays;
			maxFilesCount = backupTemplate.MaxFilesCount;
			Compression = backupTemplate.CompressionInfo;

			// Earlier selections of every kind are dropped. A null DatabaseObjects means export
			// everything; otherwise the template's own dictionary becomes selectedObjects.
			base.SelectedObjects.Clear();
			InitialObject = null;
         selectedObjects.Clear();

         if (backupTemplate.DatabaseObjects == null)
            ExportAll = true;
         else
         {
            selectedObjects = backupTemplate.DatabaseObjects;
            ExportAll = false;
         }

			// BackupMode.All turns both flags on; Data and Structure each turn on just one.
			ExportData = (backupTemplate.Mode == BackupMode.Data || backupTemplate.Mode == BackupMode.All);
			ExportStructure = (backupTemplate.Mode == BackupMode.Structure || backupTemplate.Mode == BackupMode.All);

			// Copy options from template
			backupTemplate.Options.CopyTo(OptionGroup);

			// The template's folder becomes the next dialog start folder, and its path goes to the
			// top of the persisted MRU list.
			dialogInitialDirectory = Path.GetDirectoryName(templateFileName);
			customTemplates.AddItem(templateFileName);
			SaveCustomTemplates();

			fileTemplate = templateFileName;

			FieldAttachResultToProject = false;

			// Page visibility is recalculated from the loaded values.
			ChangeSequence();

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual IDataConnectionSupport GetConnectionSupport(string templateFileName, BackupTemplate backupTemplate)
		{
			try
			{
				// The connection is rebuilt from the stored connection string and name, silently,
				// with errors raised. An ArgumentException is rethrown as a MessageException with
				// the invalid-format text; other exceptions pass through unchanged.
				return SytaTorUtils.CreateConnection(Provider, Guid.Empty, templateFileName, null, backupTemplate.ConnectionString, backupTemplate.ConnectionName, ConnectionCreationOptions.RaiseOnError | ConnectionCreationOptions.Silent, false).ConnectionSupport;
			}
			catch (ArgumentException e)
			{
				throw new MessageException(SR.SelectedFileInvalidFormat, e);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void SaveTemplate()
		{
			// Nothing is saved unless the connection page is valid, because the template needs its
			// connection and file settings.
			if (!IsPageValid("PageSchemaConnection"))
				return;

			System.Windows.Forms.SaveFileDialog dialog = GetSaveDialog();

         if (!string.IsNullOrEmpty(fileTemplate))
            dialog.FileName = fileTemplate;
         else
            dialog.FileName = base.DatabaseName;

         if (dialog.ShowDialog(Window) == DialogResult.OK)
         {
            string saveFileName = dialog.FileName;

            try
            {
               // ValidatePath may rewrite saveFileName through ref. A file outside the project, or
               // an ArgumentException from validation, shows a warning and saves nothing.
               if (FileUtils.ValidatePath(ref saveFileName, dialog.InitialDirectory, ValidatePathOptions.OnlyFileName | ValidatePathOptions.MakeRelativeToProject) == ValidatePathResult.FileIsOutOfProject)
               {
                  ServiceManager.Messages.ShowWarning(Window, ErrorsRes.InvalidFileName);
                  return;
               }
            }
            catch (ArgumentException e)
            {
               ServiceManager.Messages.ShowWarning(Window, e.Message);
               return;
            }

            // Save template.
            BackupTemplate template = GetBackupTemplate();
            SaveBackupTemplate(template, saveFileName);

            // The MRU list receives the name as chosen in the dialog, while fileTemplate receives
            // the validated name.
            customTemplates.AddItem(dialog.FileName);
            SaveCustomTemplates();
            OnTemplateSaved();

            dialogInitialDirectory = Path.GetDirectoryName(dialog.FileName);

            fileTemplate = saveFileName;

            FieldAttachResultToProject = false;
         }
		}

      private void SaveBackupTemplate(BackupTemplate backupTemplate, string saveFileName)
      {
         XmlTextWriter writer = null;

         try
         {
            // Writes indented UTF-8 XML; the writer is closed in finally, even when SaveToXml
            // throws.
            writer = new XmlTextWriter(saveFileName, Encoding.UTF8);
            writer.Formatting = Formatting.Indented;
            
            backupTemplate.SaveToXml(writer);
         }
         finally
         {
            if (writer != null)
               writer.Close();
         }
      }

		private void OnTemplateSaved()
		{
			// Raised only when there are subscribers.
			if (TemplateSaved != null)
				TemplateSaved(this, new System.EventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BackupTemplate GetBackupTemplate()
		{
			BackupTemplate template = new BackupTemplate();
			// false marks a template built for saving rather than for a run.
			FillBackupTemplate(template, false);

			return template;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private OpenFileDialog GetOpenDialog()
		{
			// Picks a single existing file, filtered by saveDialogFilter, starting in
			// dialogInitialDirectory.
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.CheckFileExists = true;
			dialog.CheckPathExists = true;
			dialog.InitialDirectory = dialogInitialDirectory;
			dialog.Multiselect = false;
			dialog.Filter = saveDialogFilter;
			dialog.FilterIndex = 0;

			return dialog;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SaveFileDialog GetSaveDialog()
		{
			// Warns before overwriting; RestoreDirectory puts the process current directory back
			// after the dialog closes.
			SaveFileDialog dialog = new SaveFileDialog();
			dialog.InitialDirectory = dialogInitialDirectory;
			dialog.AddExtension = true;
			dialog.CheckFileExists = false;
			dialog.CheckPathExists = false;
			dialog.OverwritePrompt = true;
			dialog.RestoreDirectory = true;
			dialog.Filter = saveDialogFilter;

			return dialog;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BackupTemplate ReadBackupTemplate(string fileName)
		{
			BackupTemplate result = new BackupTemplate();
			// The template starts with a clone of the current options before LoadFromFile reads
			// the file, so LoadProject later copies from a separate object into OptionGroup.
			result.Options = (IOptionGroup)((ICloneable)OptionGroup).Clone();
			result.LoadFromFile(fileName);

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void FillBackupTemplate(BackupTemplate backupTemplate, bool forExecution)
		{
			// Runs with forExecution false when saving a project and true when starting a run;
			// this version fills both cases the same way. Options is assigned by reference, not
			// cloned.
			backupTemplate.Mode = Backup.CalculateMode(FieldStructureOnly, FieldDataOnly);
			backupTemplate.ConnectionName = base.ConnectionName;
         backupTemplate.ConnectionString = ConnectionSupport.DataConnection.DisplayConnectionString;
			backupTemplate.Database = base.DatabaseName;
			backupTemplate.AppendTimestamp = AppendTimestamp;
			backupTemplate.Options = OptionGroup;

			// The object list is written only for a partial export, and the retention limits only
			// when timestamps are appended.
			if (!ExportAll)
				backupTemplate.DatabaseObjects = selectedObjects;

			backupTemplate.OutputDirectory = directoryRoot;
			backupTemplate.BaseFileName = fileName;

         if (AppendTimestamp)
         {
            backupTemplate.MaxFilesCount = maxFilesCount;
            backupTemplate.MaxDays = maxDays;
         }

			backupTemplate.CompressionInfo = Compression;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void DoExecuteInternal()
		{
         // Order matters: the error state is reset, the template is built and handed to the
         // Backup, the output group is opened, the read-only flag is cleared on the target, and
         // handlers are attached before Start so no early event is missed.
         errorMessage = null;

         BackupTemplate backupTemplate = new BackupTemplate();
			FillBackupTemplate(backupTemplate, true);

			FieldBackup.BackupTemplate = backupTemplate;
			FieldBackup.ConnectionSupport = ConnectionSupport;
         FieldBackup.SetOnFileCreatedCallback(new Action<string>(OnFileCreated));

         if (IsModal)
            ServiceManager.Output.Window.Activate();

			StartOutputGroup();

         FileUtils.ClearReadOnlyAttribute(Environment.ExpandEnvironmentVariables(FullFileName));
			Subscribe(true);

         // A template whose error mode is IgnoreAll suppresses every error prompt from the start
         // of the run.
         this.ignoreAll = ((ErrorHandlingMode)backupTemplate.Options.GetValue("ErrorHandlingMode")) == Devart.SytaTor.ErrorHandlingMode.IgnoreAll;
			FieldBackup.Start(false);
		}

      [MethodImpl(MethodImplOptions.NoInlining)]
      private void OnFileCreated(string fileName)
      {
         // Runs ValidateFile on the UI thread through SyncInvoke; if the file is rejected, the
         // delegate throws a MessageException naming the file.
         ServiceManager.SyncInvoke.Invoke(new Action(() =>
         {
            if (!ValidateFile(ref fileName, false))
               throw new MessageException(String.Format(DbErrorsRes.FileAlreadyExistsMsg, fileName));
         }), null);
      }

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AfterWork(bool success)
		{
			// The template is saved before the base cleanup, and only when result attachment is on
			// and the finish page is current.
			if (FieldAttachResultToProject && CurrentPageId == "PageFinish")
				SaveTemplate();

			base.AfterWork(success);

			if (!success)
				return;

			// On success without opening a result, the output window is activated. If the result
			// document is already open, its window is activated. Otherwise a compressed export
			// opens its folder with FullFileName selected, and an uncompressed one opens the
			// Backup's file, as a full path, in the code editor.
			if (!OpenResultFile)
	         ServiceManager.Output.Window.Activate();
         else
         {
		      alreadyOpenedDoc = FindDocument();

            if (alreadyOpenedDoc == null)
            {
               if (FieldCompressionInfo != null && FieldCompressionInfo.Compress)
                  SytaTorUtils.ShellOpenDirectory(DirectoryRoot, new List<string>(new string[] { FullFileName }));
               else
               {
                  var file = System.IO.Path.GetFullPath(Backup.FileName);
                  ServiceManager.UIShell.OpenEditor(file, "Code", Guid.Empty, null, null, null, true);
               }
            }
   			else
		   	   alreadyOpenedDoc.Window.Activate();
         }
		}

      [MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetFinalHeaderText()
		{
			// An abort wins over everything else; success needs both an empty error message and
			// zero errors counted by the Backup.
			if (Aborted)
				return schemaExportAbortedText;
			else if (string.IsNullOrEmpty(errorMessage) && FieldBackup.ErrorsCount == 0)
				return schemaExportSucceededText;
			else
				return schemaExportFailedText;
		}

      [MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetFinalResultText()
		{
			StringBuilder message = new StringBuilder();

			// The error message is left out after an abort. Three lines follow with the error
			// count, the warning count and the total number of processed objects.
			if (!Aborted && !string.IsNullOrEmpty(errorMessage))
				message.AppendLine(errorMessage);

            message.AppendFormat(CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageErrorsOccured, FieldBackup.ErrorsCount);
            message.AppendLine().AppendFormat(CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageWarningsOccured, FieldBackup.WarningsCount);
            message.AppendLine().AppendFormat(CultureInfo.CurrentCulture, ProviderSR.TotalObjectsCount, Backup.TotalProcessedObjects);

			return message.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SaveSettings()
		{
			// Only AppendTimestamp is stored, under the Session Manager key that ReadSettings
			// reads back.
			string personalDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string registryPath = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Session Manager\\";
			RegistryKey key = Registry.CurrentUser.CreateSubKey(registryPath);

			if (key != null)
			{
				key.SetValue("AppendTimestamp", AppendTimestamp);

				key.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void StartOutputGroup()
		{
         // Turns on scrolling in the "General" pane and opens a group headed with the database and
         // the full target path.
         ServiceManager.Output.SetScroll("General", true);
         ServiceManager.Output.StartGroup("General", string.Format(backupBeginHeader, DatabaseName, FullFileName), true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void EndOutputGroup(IOutputService outputService)
		{
         outputService.EndGroup("General", string.Format(backupEndHeader, DatabaseName), false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void Subscribe(bool subscribe)
		{
			// Does nothing without a Backup. Each branch adds or removes the same six handlers;
			// DoExecuteInternal attaches them, and OnAsyncDone and Dispose detach them.
			if (FieldBackup == null)
				return;

			if (subscribe)
			{
				FieldBackup.Progress += new EventHandler<BackupProgressEventArgs>(OnProgress);
				FieldBackup.Error += new EventHandler<BackupErrorEventArgs>(OnError);
				FieldBackup.Done += new EventHandler<AsyncOperationEventArgs>(OnAsyncDone);
				FieldBackup.Failed += new EventHandler<AsyncExceptionEventArgs>(OnAsyncFailed);
				FieldBackup.Completed += new EventHandler<AsyncOperationEventArgs>(OnAsyncCompleted);
				FieldBackup.Canceled += new EventHandler<AsyncOperationEventArgs>(OnAsyncCanceled);
			}
			else
			{
				FieldBackup.Error -= new EventHandler<BackupErrorEventArgs>(OnError);
				FieldBackup.Progress -= new EventHandler<BackupProgressEventArgs>(OnProgress);
				FieldBackup.Done -= new EventHandler<AsyncOperationEventArgs>(OnAsyncDone);
				FieldBackup.Failed -= new EventHandler<AsyncExceptionEventArgs>(OnAsyncFailed);
				FieldBackup.Completed -= new EventHandler<AsyncOperationEventArgs>(OnAsyncCompleted);
				FieldBackup.Canceled -= new EventHandler<AsyncOperationEventArgs>(OnAsyncCanceled);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnProgress(object sender, BackupProgressEventArgs e)
		{
         string message = string.Empty;
         // Only the object and data group names print a line to the output. Every event then
         // updates the progress text through GenerateProgress and is passed on as global and local
         // progress.
         if (e.GroupName == "OnProgressOutputDbObject")
         {
            message = string.Format(SR.ExportObject, SytaTorUtils.GetStringResourceByType(e.SubGroupName, false), e.ObjectName);
            ServiceManager.Output.OutputString("General", message, false);
         }
         if (e.GroupName == "OnProgressOutputData")
         {
            message = string.Format(SR.ExportedData, e.ObjectName, e.IndexFrom);
            ServiceManager.Output.OutputString("General", message, false);
         }
         Backup.GenerateProgress(e, ref FieldHyperLinkText, schemaExportExportingSchemaText, CultureInfo.CurrentCulture);
         base.OnProgress(new WizardProgressEventArgs(e.GlobalProgress, FieldHyperLinkText, e.LocalProgress, string.Empty));
		}

		#region Initialization.

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadSettings()
		{
			string personalDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			string registryPath = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Session Manager\\";
			RegistryKey key = Registry.CurrentUser.OpenSubKey(registryPath);

			if (key != null)
			{
				try
				{
					// A missing value defaults to true. A string that is not a boolean raises
					// FormatException, which is ignored, so AppendTimestamp keeps its current
					// value.
					AppendTimestamp = Convert.ToBoolean(key.GetValue("AppendTimestamp", true));
				}
				catch (FormatException)
				{
				}

				key.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateLocalizeGroup()
		{
			// Maps option group names to captions; several names share one caption, for example
			// all partition-related groups show PartitionInfo.
			localizedGroups = new Hashtable();
			localizedGroups["ViewOptions"] = GlossaryRes.ViewOptions;
			localizedGroups["Comment"] = GlossaryRes.Comments;
			localizedGroups["IndexOrganizationInfo"] = GlossaryRes.IndexOrganizationInfo;
			localizedGroups["IndexOrganizationStorage"] = GlossaryRes.IndexOrganizationInfo;
			localizedGroups["PartitionInfo"] = GlossaryRes.PartitionInfo;
			localizedGroups["PartitionColumn"] = GlossaryRes.PartitionInfo;
			localizedGroups["SubPartitionColumn"] = GlossaryRes.PartitionInfo;
			localizedGroups["Template"] = GlossaryRes.PartitionInfo;
			localizedGroups["Partition"] = GlossaryRes.PartitionInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLocalizedGroup(string groupName)
		{
			// The table is checked first, and a resource looked up by type is the fallback.
			if (localizedGroups[groupName] != null)
				return (string)localizedGroups[groupName];

         return SytaTorUtils.GetStringResourceByType(groupName, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FillFilePath()
		{
			// Builds a .sql path in the default export folder from the first selected object's
			// name, made valid as a document name.
			string validFileName = Devart.Shell.Common.Utils.FileUtils.ValidateDocumentName(base.SelectedObjects[0].Name);
			base.FileName = Path.Combine(GetDirFromRegistry(), validFileName + ".sql");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OpenCustomTemplates()
		{
			// Holds at most four entries, stored as "File" items, and loads from the same key that
			// SaveCustomTemplates writes.
			customTemplates = new MruList();
			customTemplates.MaxCount = 4;
			customTemplates.ItemName = "File";

			RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Dialogs\\" + Name);
			if (key != null)
			{
				customTemplates.LoadFromRegistry(key, "CustomTemplates");
				key.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ExecutionDone(WizardExecutionDoneEventArgs e)
		{
			// The flags are OR-ed, so a run can be marked both Aborted and Warning. An error
			// message, any counted error or a user abort marks the run Aborted.
			if (!string.IsNullOrEmpty(errorMessage) || FieldBackup.ErrorsCount > 0 || Aborted)
				wizardResult.State |= WizardResultState.Aborted;

			if (FieldBackup != null && FieldBackup.WarningsCount > 0)
				wizardResult.State |= WizardResultState.Warning;

			OnExecutionDone(e);
		}

		#endregion

		#region Event Handlers.

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnError(object sender, BackupErrorEventArgs arguments)
		{
			// Each error is logged to the output before it is decided how to continue.
			ServiceManager.Output.OutputString("General", Backup.FormatErrorMessage(arguments, true), true);

			// The cases are checked in order. A reply that is already Cancel is only recorded. A
			// fatal connection error is recorded, shown and turned into Cancel. With IgnoreAll in
			// effect, the error is ignored without asking.
			if (arguments.DialogResult == ErrorAction.Cancel)
			{
				errorMessage = arguments.Exception.Message;
				return;
			}

			if (ConnectionSupport.IsFatalError(arguments.Exception))
			{
				errorMessage = arguments.Exception.Message;
            ServiceManager.Messages.ShowError(Window, arguments.Exception.Message);
				arguments.DialogResult = ErrorAction.Cancel;
				return;
			}

			ignoreAll = ignoreAll || arguments.DialogResult == ErrorAction.IgnoreAll;

			if (ignoreAll)
			{
				arguments.DialogResult = ErrorAction.Ignore;
				return;
			}

			// Otherwise the user is asked. Retry is offered only when allowRetry is set and the
			// failing operation is not reading data. A Cancel reply records the message, and
			// IgnoreAll applies to the rest of the run.
			arguments.DialogResult = AskQuestion(arguments.Exception.Message, null, Backup.FormatErrorMessage(arguments, false), ignoreAll,
				(arguments.Operation != "OperationDataBackupReadData") && allowRetry);

			if (arguments.DialogResult == ErrorAction.Cancel)
				errorMessage = arguments.Exception.Message;
			else if (arguments.DialogResult == ErrorAction.IgnoreAll)
				ignoreAll = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAsyncCanceled(object source, AsyncOperationEventArgs arguments)
		{
			// Cancelled and completed runs both finish through ExecutionDone with empty arguments.
			ExecutionDone(new WizardExecutionDoneEventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAsyncCompleted(object source, AsyncOperationEventArgs arguments)
		{
			ExecutionDone(new WizardExecutionDoneEventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
      private void OnAsyncFailed(object source, AsyncExceptionEventArgs arguments)
		{
			if (arguments.Exception != null)
			{
				Exception exception = arguments.Exception;
				// Nested BackupException wrappers are peeled off, so the report shows the
				// underlying cause. It goes to HandleException only when an error report service
				// exists and does not treat it as a message exception.
				while (exception is BackupException)
					exception = exception.InnerException;

				IErrorReportService errorReportService = ServiceManager.TryGetService<IErrorReportService>();
				if (errorReportService != null && !errorReportService.IsMessageException(source, exception))
					ServiceManager.HandleException(source, exception);

				// Take exception, that occures first.
				if (string.IsNullOrEmpty(errorMessage))
					errorMessage = arguments.Exception.Message;
			}

			ExecutionDone(new WizardExecutionDoneEventArgs(arguments.Exception, false));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnAsyncDone(object source, AsyncOperationEventArgs arguments)
		{
			// Handlers are detached first. If no output service is available the method returns
			// early, which also skips clearing optionGroupName and closing the output group.
			Subscribe(false);

			IOutputService outputService = ServiceManager.TryGetService<IOutputService>();

			if (outputService == null)
				return;

			if (!string.IsNullOrEmpty(optionGroupName))
				optionGroupName = null;

			if (!string.IsNullOrEmpty(errorMessage))
			{
				string message = Environment.NewLine + SR.BackupFinishPage_BackupFailMsg + ": " + errorMessage;
            outputService.OutputString("General", message, false);
			}

			Backup backup = (Backup)source;
            // The source is cast back to Backup to report the totals of processed objects and rows
            // before the group is closed.
            outputService.OutputString("General", string.Format(SR.DatabaseBackupResults, backup.TotalProcessedObjects, backup.TotalProcessedRows), false);

			EndOutputGroup(outputService);
		}

		#endregion

		#region Fields.

		/// <summary>
		/// Group name to localized caption, filled by CreateLocalizeGroup and read by
		/// GetLocalizedGroup.
		/// </summary>
		protected Hashtable localizedGroups;
		private Icon icon;
	
		#endregion
	}
}
