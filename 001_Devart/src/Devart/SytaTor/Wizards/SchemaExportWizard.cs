/*
 * Runs a wizard that exports a database's structure, its data or both to a script file, by filling
 * a BackupTemplate from the wizard state and handing it to a Backup engine that works
 * asynchronously. Three flags drive the flow: exportAll, exportStructure and exportData.
 * CanShowPage uses them to choose pages, IsPageValid and IsWizardValid use them to check input,
 * and FillBackupTemplate turns them into the export mode. The same template class is saved to and
 * loaded from XML files, so a finished setup can be replayed later. DoExecuteInternal subscribes
 * the wizard to the engine's events before starting it. The handlers write to the "General" output
 * pane and collect errorMessage, and OnBackupDone and InitiateExceptionProcessing settle the
 * result. The registry keeps the last export folder, the AppendTimestamp choice and a short list
 * of recent templates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Wizards;
using Microsoft.Win32;
using Devart.Shell.Common;
using OpenFileDialog = System.Windows.Forms.OpenFileDialog;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace Devart.SytaTor.Wizards
{
	/// <summary>
	/// Derived wizards supply optionGroupName, which OptionGroup needs to resolve its options, and
	/// the Backup instance. Anything that touches this.backup, including
	/// GetProperty("StructureHierarchy") and DoExecuteInternal, needs Backup to be assigned first.
	/// </summary>
	public abstract class SchemaExportWizard : SchemaWizard
	{
		// Fields
		private Backup backup;
		/// <summary>
		/// When set alone, the run exports rows only. With exportStructure also set, the template
		/// mode becomes All.
		/// </summary>
		private bool exportData;
		private bool exportStructure;
		/// <summary>
		/// True means the whole database is exported and the object-selection pages are skipped.
		/// False means selectedObjects decides what is exported.
		/// </summary>
		private bool exportAll;
		protected string backupBeginHeader;
		/// <summary>
		/// Null or empty means no failure so far. It is set by a fatal engine error, a Cancel
		/// answer or a failed run, and while set it keeps the result from being opened and turns
		/// the final header to failed.
		/// </summary>
		protected string errorMessage;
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
		private CompressionInfo compressionInfo;
		/// <summary>
		/// Passed by ref to Backup.GenerateProgress on every progress event, so the detail text
		/// carries over from one event to the next.
		/// </summary>
		private string progressDetails = string.Empty;
		private bool autoName = true;
		/// <summary>
		/// While true, leaving the connection page validates and normalizes the output path. A
		/// successful check clears it, and LoadTemplate sets it again when a template changes the
		/// folder or the base name.
		/// </summary>
		private bool checkFileName = true;
		private bool appendTimestamp = true;
		private bool allowAppendTimestamp = true;
		/// <summary>
		/// Recent template paths, at most four, stored under the Dialogs\&lt;Name&gt; registry key
		/// of this wizard.
		/// </summary>
		private MruList customTemplates;
		protected string optionGroupName;
		/// <summary>
		/// Cached clone of the global option group named by optionGroupName. Templates read their
		/// options from it and write options back into it.
		/// </summary>
		private IOptionGroup optionGroup;
		/// <summary>
		/// Output directory. FullFileName combines it with FileName, and IsPageValid stores it back
		/// to the registry.
		/// </summary>
		private string customExportFolder;
		/// <summary>
		/// Maps an object type, such as "Table", to the names selected under it. It is meaningful
		/// only while exportAll is false.
		/// </summary>
		private IDictionary<string, IList<string>> selectedObjects = new Dictionary<string, IList<string>>();
		/// <summary>
		/// Path of the last template loaded or saved. SaveTemplate offers it as the default file
		/// name.
		/// </summary>
		private string lastTemplateName;
		/// <summary>
		/// Starting folder for the template open and save dialogs. It follows the folder of the
		/// last template used.
		/// </summary>
		private string customExportFolder2;
		/// <summary>
		/// Appended to the combined path in FullFileName with no separator.
		/// </summary>
		private string fileNameSuffix;
		protected string loadProjectText = ProviderSR.SchemaExportConnectionPage_gbTemplate_Text;
		protected string chooseContentText = ProviderSR.SchemaExportObjectsPage_lbChoose_Text;
		protected string saveProjectText = ProviderSR.SchemaExportFinishPage_chkOpenTemplate_Text;
		protected string templateLabelText = ProviderSR.SchemaExportFinishPage_lbTemplateText_Text;
		protected Hashtable localizedGroups;
		private Icon icon;
		/// <summary>
		/// True until a template is loaded or saved. While it stays true, AfterWork on the finish
		/// page offers to save one.
		/// </summary>
		private bool saveTemplates = true;
		private int maxDays;
		private int maxFilesCount;
		private EventHandler eventHandlerTemplateSaved;

		// Events
		public event EventHandler TemplateSaved
		{
			add
			{
				EventHandler handler2;
				EventHandler eventHandlerTemplateSaved = this.eventHandlerTemplateSaved;
				// Lock-free update: a concurrent change makes CompareExchange return a value other
				// than the snapshot, and the loop then combines again against the new value.
				do
				{
					handler2 = eventHandlerTemplateSaved;
					EventHandler handler3 = (EventHandler) Delegate.Combine(handler2, value);
					eventHandlerTemplateSaved = Interlocked.CompareExchange<EventHandler>(ref this.eventHandlerTemplateSaved, handler3, handler2);
				}
				while (eventHandlerTemplateSaved != handler2);
			}
			remove
			{
				EventHandler handler2;
				EventHandler eventHandlerTemplateSaved = this.eventHandlerTemplateSaved;
				// Same compare-and-retry loop as add, using Delegate.Remove so that concurrent
				// unsubscribes are not lost.
				do
				{
					handler2 = eventHandlerTemplateSaved;
					EventHandler handler3 = (EventHandler) Delegate.Remove(handler2, value);
					eventHandlerTemplateSaved = Interlocked.CompareExchange<EventHandler>(ref this.eventHandlerTemplateSaved, handler3, handler2);
				}
				while (eventHandlerTemplateSaved != handler2);
			}
		}

		// Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected SchemaExportWizard()
		{
			this.Caption = SR.SchemaExportWizardCaption;
            this.Name = "SchemaExportWizard";
			this.actionText = ProviderSR.ExportWizard_StartText;
			this.HeaderImage = MiscUtils.GetImage(Assembly.GetExecutingAssembly (), "SchemaExport.png");
			this.CanCheckTransaction = true;
			base.IsModal = false;
			this.InitializeLocalizedGroups();
			// LoadOptions runs after the field initializers, so an AppendTimestamp stored in the
			// registry replaces the default of true.
			this.LoadOptions();
			this.exportAll = true;
			this.exportData = true;
			this.exportStructure = true;
			// Without IGlobalsService, customExportFolder2 stays null and the template dialogs
			// open in their own default folder.
			if (ServiceManager.IsServiceLoaded<IGlobalsService>())
			{
				this.customExportFolder2 = Devart.Shell.Common.Utils.RegUtils.GetDocumentDirectoryFromRegistry();
			}
			this.customExportFolder = GetDirFromRegistry();
			this.InitializeCustomTemplates();
			// Russian captions get a wider minimum-size correction, 95 instead of 80 pixels
			// horizontally. The vertical value of 70 is the same in both cases.
			if (string.Compare(ServiceManager.Shell.LocaleInfo.TwoLetterISOLanguageName, "ru", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				base.MinimalSizeCorrection = new Point(0x5f, 70);
			}
			else
			{
				base.MinimalSizeCorrection = new Point(80, 70);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.backup != null))
			{
				// Handlers are removed before the engine is disposed, so it no longer holds
				// references back to this wizard.
				this.Subscribe(false);
				this.backup.Dispose();
				this.backup = null;
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Abort()
		{
			// Before execution starts, abort needs no confirmation. Once it has started, the user
			// must confirm, and declining leaves the run going.
			if (!base.ExecutionStarted || ServiceManager.Messages.AskQuestionFormatted(base.Window, string.Format(SR.AbortQuestion, SR.Backuping), new object[0]))
			{
				if (base.ExecutionStarted)
				{
					this.backup.Cancel();
				}
				base.Abort();
			}
			// This runs even when the user declines to abort.
			if (!string.IsNullOrEmpty(this.optionGroupName))
			{
				this.optionGroupName = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDirFromRegistry()
		{
			// Reads the "DbExportFolder" registry value, falling back to the user's Personal
			// (Documents) folder.
			return Devart.Shell.Common.Utils.RegUtils.GetDirectoryFromRegistry(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "DbExportFolder", true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsPropertySupported(string propertyName)
		{
			// GetProperty also answers names such as "OptionGroupName", "SelectedObjects" and the
			// WizardProperty*Text keys, which are not listed here. Their support is left to the
			// base class.
			return (propertyName == "EnabledOpenResult") || (propertyName == "OpenResultDescription") || (propertyName == "VisibleOpenResult") || (propertyName == "StructureHierarchy")
				|| (propertyName == "WizardPropertyAllowAppendTimestamp") || (propertyName == "DefaultDirectory") || (propertyName == "OptionGroup") || (propertyName == "WizardPropertyOptionWarnings")
				|| (propertyName == "ShowLogFileVisible") || base.IsPropertySupported(propertyName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override object GetProperty(string propertyName)
		{
			if (propertyName == "StructureHierarchy")
			{
				// The hierarchy is built through the container and filtered by the engine's
				// SkipCollectionItem and SkipChildrenItem callbacks, so Backup must already be
				// set.
				return this.Container.Resolve<IDataConnectionHierarchy>("StructureHierarchy", this.ConnectionSupport, this.DatabaseName, new Func<string, Devart.SytaTor.DbObjects.DbObjectCollection, bool>(this.Backup.SkipCollectionItem), new Func<string, IDbObject, bool>(this.Backup.SkipChildrenItem));
			}
			if (propertyName == "EnabledOpenResult")
			{
				return string.IsNullOrEmpty(this.errorMessage);
			}
			if (propertyName == "OpenResultDescription")
			{
				if (this.Compression.Compress)
				{
					return SR.BackupFinishPage_OpenFolder;
				}
				return SR.BackupFinishPage_OpenScript;
			}
			if (propertyName == "VisibleOpenResult")
			{
				return true;
			}
			if (propertyName == "WizardPropertyAllowAppendTimestamp")
			{
				return this.allowAppendTimestamp;
			}
			if (propertyName == "OptionGroupName")
			{
				// Reading this name also forces OptionGroup to be created and cached.
				this.optionGroup = this.OptionGroup;
				return this.optionGroupName;
			}
			if (propertyName == "OptionGroup")
			{
				return this.OptionGroup;
			}
			// Without compression this falls through to the base property.
			if ((propertyName == "OpenResultText") && this.Compression.Compress)
			{
				return SR.OpenFolderAfterExport;
			}
			if (propertyName == "DefaultDirectory")
			{
				return this.GetDirFromRegistry();
			}
			if (propertyName == "SelectedObjects")
			{
				return this.selectedObjects;
			}
			if (propertyName == "WizardPropertyOptionWarnings")
			{
				// Flags the "UseSchemaNamePrefix" option with a warning text for the options page.
				return new Dictionary<string, KeyValuePair<bool, string>>(1) { { 
					"UseSchemaNamePrefix", new KeyValuePair<bool, string>(true, this.warningSchemaPrefixes) } };
			}
			if (propertyName == "WizardPropertyLoadProjectText")
			{
				return this.loadProjectText;
			}
			if (propertyName == "WizardPropertyChooseContentText")
			{
				return this.chooseContentText;
			}
			if (propertyName == "WizardPropertySaveProjectText")
			{
				return this.saveProjectText;
			}
			if (propertyName == "WizardPropertyTemplateLabelText")
			{
				return this.templateLabelText;
			}
			if (propertyName == "ShowLogFileVisible")
			{
				return true;
			}
			return base.GetProperty(propertyName);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetProperty(string propertyName, object value)
		{
			switch (propertyName)
			{
				case "DataOnly":
					// Only true is accepted. It switches to data-only, and false throws
					// NotSupportedException.
					if ((bool) value)
					{
						this.exportData = true;
						this.exportStructure = false;
						return;
					}
					throw new NotSupportedException();

				case "TableData":
					// Goes into the base SelectedObjects collection, not into the type-to-names
					// map used for structure selection.
					base.SelectedObjects.Add((IDbTable) value);
					return;

				case "WizardPropertyAllowAppendTimestamp":
					this.allowAppendTimestamp = (bool) value;
					return;

				case "InitialObject":
				{
					IDbObject obj2 = value as IDbObject;
					// A single object switches the wizard to selection mode. For example, table
					// "EMP" owned by "HR" gives selectedObjects["Table"] = ["EMP"] and, if no
					// database is chosen yet, databaseName "HR". Setting the same object twice
					// adds the name twice.
					if ((obj2 != null) && (obj2.ObjectType != "Database") && (obj2.ObjectType != "Schema"))
					{
						this.ExportAll = false;
						if (!this.selectedObjects.ContainsKey(obj2.ObjectType) || (this.selectedObjects[obj2.ObjectType] == null))
						{
							// Creates the list when the type key is missing or maps to null.
							this.selectedObjects[obj2.ObjectType] = new List<string>();
						}
						this.selectedObjects[obj2.ObjectType].Add(obj2.Name);
						if (string.IsNullOrEmpty(this.DatabaseName))
						{
							base.databaseName = obj2.Owner;
						}
					}
					else
					{
						// Database and Schema objects, and values that are not IDbObject, are left
						// to the base class.
						base.SetProperty(propertyName, value);
					}
					return;
				}
				case "SelectedObjects":
					this.selectedObjects = (IDictionary<string, IList<string>>) value;
					return;

				case "WizardPropertyLoadProjectText":
					this.loadProjectText = (string) value;
					return;

				case "WizardPropertyChooseContentText":
					this.chooseContentText = (string) value;
					return;

				case "WizardPropertySaveProjectText":
					this.saveProjectText = (string) value;
					return;

				case "WizardPropertyTemplateLabelText":
					this.templateLabelText = (string) value;
					return;
			}
			base.SetProperty(propertyName, value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual string GetSchemaLabelText()
		{
			return ProviderSR.SchemaExportConnectionPage_lbSchema_Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AddTemplateToCustomList()
		{
			RegistryKey key = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Dialogs\" + base.Name);
			if (key != null)
			{
				this.customTemplates.SaveToRegistry(key, "CustomTemplates");
				key.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void InitializeOptions(IOptionGroup optionGroup)
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnDatabaseChanged()
		{
			base.OnDatabaseChanged();
			// Forces the mode page to reload for the new database.
			base.ForcePagesReload(new string[] { "PageSchemaMode" });
			// Selections belong to the previous database, so the shared map is emptied and the
			// wizard returns to exporting everything.
			IDictionary<string, IList<string>> objects1 = (IDictionary<string, IList<string>>) this.GetProperty("SelectedObjects");
			objects1.Clear();
			this.ExportAll = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void InitSpecificConstants()
		{
			this.schemaExportAbortedText = SR.UserAbort;
			this.schemaExportSucceededText = SR.BackupFinishPage_BackupSuccessMsg;
			this.schemaExportFailedText = SR.BackupFinishPage_BackupFailMsg;
			this.schemaExportExportingSchemaText = SR.ShemaExportWizardDdlExportingSchema;
			this.selectSchemaToExport = ProviderSR.SelectSchemaToExport;
			this.selectObjectsText = DbStringsRes.NoObjectsToExport;
			this.noTablesForData = ProviderSR.SchemaExportErrorNoTablesForData;
			this.backupBeginHeader = ProviderSR.GenerateScriptStartedOutputMessage;
			this.backupEndHeader = ProviderSR.GenerateScriptFinishedOutputMessage;
			this.warningSchemaPrefixes = ProviderSR.WarningSchemaPrefixes;
			this.saveDialogFilter = ProviderSR.GenerateScriptProjectDialogFilter;
			// These last two assignments replace the values set above in this method, so the
			// GenerateScript strings are the ones used unless an override changes them.
			this.schemaExportExportingSchemaText = ProviderSR.GenerateScriptWizardDdlExportingDatabase;
			this.selectSchemaToExport = ProviderSR.GenerateScriptSelectDatabase;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void ChangeSequenceInternal()
		{
			if (base.CurrentPageId == "PageSchemaConnection")
			{
				// These pages depend on the chosen connection and database, so they are rebuilt
				// when the user leaves the connection page.
				base.ForcePagesReload(new string[] { "PageSchemaMode", "PageDdlOptions", "PageErrorsOptions" });
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void RegisterPages()
		{
			// Only the message strings are prepared here. Derived wizards register the pages.
			this.InitSpecificConstants();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanExecuteNow()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
		{
			// Immediate execution skips every page going forward except progress.
			if (forward && base.ImmediateExecution)
			{
				return (candidateId == "PageProgress");
			}
			if (!forward)
			{
				return base.CanShowPage(forward, currentPageId, candidateId);
			}
			// Example: exportAll false, exportStructure true and exportData false shows
			// PageObjectSelect and skips PageSchemaData. With exportAll true, both pages are
			// skipped.
			if (candidateId == "PageObjectSelect")
			{
				return (!this.exportAll && this.exportStructure);
			}
			return ((candidateId != "PageSchemaData") || (!this.exportAll && this.exportData));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override UISequenceSteps GetUISequenceStep(string pageId)
		{
			if (pageId == "PageDdlOptions")
			{
				return UISequenceSteps.Options;
			}
			if (pageId == "PageErrorsOptions")
			{
				return UISequenceSteps.Errors;
			}
			if (pageId == "PageProgress")
			{
				return UISequenceSteps.Progress;
			}
			return base.GetUISequenceStep(pageId);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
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
					// Checks run in this order: output file, then connection, then database. The
					// first failure keeps the user on the page.
					this.fileName = this.fileName.Trim();
					try
					{
						string fileName = Environment.ExpandEnvironmentVariables(this.FullFileName);
						// A valid file clears CheckFileName, so this check is not repeated on
						// later passes until something sets the flag again.
						this.CheckFileName = !this.ValidateFile(ref fileName, false);
						if (this.CheckFileName)
						{
							return false;
						}
						// Only a path that passed validation is remembered as the default export
						// folder.
						Devart.Shell.Common.Utils.RegUtils.SetDirectoryToRegistry(this.ExportFolder, "DbExportFolder");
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
				if (string.IsNullOrEmpty(this.DatabaseName))
				{
					ServiceManager.Messages.ShowWarning(base.Window, this.selectSchemaToExport);
					return false;
				}
			}
			else if (pageId == "PageSchemaMode")
			{
				// The mode page rejects a run with both structure and data turned off.
				if (!this.exportStructure && !this.exportData)
				{
					ServiceManager.Messages.ShowWarning(base.Window, this.nothingToExport);
					return false;
				}
			}
			else if (pageId == "PageErrorsOptions")
			{
				// On the errors page, the log settings are checked in the current option group.
				return base.CheckLogOptions(this.OptionGroup, SR.ErrorOptionsPage_Caption);
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override bool IsWizardValid()
		{
			if (base.IsWizardValid())
			{
				if (!this.exportAll)
				{
					// Selection mode needs at least one object type.
					if (this.selectedObjects.Count == 0)
					{
						ServiceManager.Messages.ShowWarning(base.Window, this.selectObjectsText);
						return false;
					}
					// A data-only export needs a "Table" entry, because only tables carry rows.
					if ((this.exportData && !this.exportStructure) && !this.selectedObjects.ContainsKey("Table"))
					{
						ServiceManager.Messages.ShowWarning(base.Window, this.noTablesForData);
						return false;
					}
				}
				try
				{
					// Fails early with a warning if the expanded target path cannot be written.
					SytaTorUtils.CheckFileWriteAccess(Environment.ExpandEnvironmentVariables(this.FullFileName));
				}
				catch (MessageException exception)
				{
					ServiceManager.Messages.ShowWarning(base.Window, exception.Message);
					return false;
				}
				return true;
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool LoadTemplate(string fileName)
		{
			OpenFileDialog dialog;
			if (string.IsNullOrEmpty(fileName))
			{
				// An empty name opens a file picker. Cancelling returns false, and nothing is
				// changed.
				dialog = this.GetOpenFileDialog();
				if (dialog.ShowDialog(base.Window) == DialogResult.OK)
				{
					fileName = dialog.FileName;
				}
				else
				{
					return false;
				}
			}
			// Set before any state is loaded, so the loading below does not disturb the
			// initial-object handling.
			this.suppressInitialObjectModification = true;
			BackupTemplate backupTemplate = this.GetBackupTemplate(fileName);
			// A template with an empty provider GUID is accepted. One made for a different
			// provider is rejected.
			if ((backupTemplate.Provider != Guid.Empty) && (backupTemplate.Provider != base.Provider))
			{
				ServiceManager.Messages.ShowError(null, SR.SelectedFileInvalidFormat);
				return false;
			}
			this.ConnectionSupport = this.GetConnectionSupport(fileName, backupTemplate);
			this.DatabaseName = backupTemplate.Database;
			// The file check is repeated if it was already pending or if the template moves the
			// output folder or renames the file.
			this.CheckFileName = this.CheckFileName || (this.customExportFolder != backupTemplate.OutputDirectory) || (this.fileName != backupTemplate.BaseFileName);
			this.customExportFolder = backupTemplate.OutputDirectory;
			this.fileName = backupTemplate.BaseFileName;
			this.AppendTimestamp = backupTemplate.AppendTimestamp;
			this.MaxDays = backupTemplate.MaxDays;
			this.MaxFilesCount = backupTemplate.MaxFilesCount;
			this.Compression = backupTemplate.CompressionInfo;
			base.SelectedObjects.Clear();
			base.InitialObject = null;
			this.selectedObjects.Clear();
			// A template without an object list means the whole database, matching
			// FillBackupTemplate, which leaves the list out when exportAll is set.
			if (backupTemplate.DatabaseObjects == null)
			{
				this.ExportAll = true;
			}
			else
			{
				this.selectedObjects = backupTemplate.DatabaseObjects;
				this.ExportAll = false;
			}
			// Mode All sets both flags; Data or Metadata (the structure) sets one and clears the other.
			this.ExportData = (backupTemplate.Mode == BackupMode.Data) || (backupTemplate.Mode == BackupMode.All);
			this.ExportStructure = (backupTemplate.Mode == BackupMode.Metadata) || (backupTemplate.Mode == BackupMode.All);
			// Pushes the loaded option values into the live option group.
			backupTemplate.Options.CopyTo(this.OptionGroup);
			this.customExportFolder2 = Path.GetDirectoryName(fileName);
			this.customTemplates.AddItem(fileName);
			this.AddTemplateToCustomList();
			this.lastTemplateName = fileName;
			// A template has just been used, so AfterWork will not offer to save one.
			this.saveTemplates = false;
			// Recomputes the page sequence for the new flags.
			base.ChangeSequence();
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual IDataConnectionSupport GetConnectionSupport(string templateFileName, BackupTemplate backupTemplate)
		{
			try
			{
				return SytaTorUtils.CreateConnection(base.Provider, Guid.Empty, templateFileName, null, backupTemplate.ConnectionString, backupTemplate.ConnectionName, ConnectionCreationOptions.CheckConnectionStringCapability | ConnectionCreationOptions.StorePassword, false).ConnectionSupport;
			}
			catch (ArgumentException exception)
			{
				// Connection data that cannot be parsed is reported as an invalid template file.
				throw new MessageException(SR.SelectedFileInvalidFormat, exception);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SaveTemplate()
		{
			// The connection page has to validate first, which can show its own warnings and stop
			// the save.
			if (this.IsPageValid("PageSchemaConnection"))
			{
				SaveFileDialog dialog = this.GetSaveFileDialog();
				if (!string.IsNullOrEmpty(this.lastTemplateName))
				{
					dialog.FileName = this.lastTemplateName;
				}
				else
				{
					dialog.FileName = this.DatabaseName;
				}
				if (dialog.ShowDialog(base.Window) == DialogResult.OK)
				{
					string fileName = dialog.FileName;
					try
					{
						// Existing files, missing files and accepted paths go ahead. Any other
						// result shows a warning and saves nothing.
						switch (FileUtils.ValidatePath(ref fileName, dialog.InitialDirectory, ValidatePathOptions.EnsurePathExists, null))
						{
							case ValidatePathResult.Valid:
							case ValidatePathResult.FileNotExisting:
							case ValidatePathResult.PathToFileAccepted:
								break;

							default:
								ServiceManager.Messages.ShowWarning(base.Window, ErrorsRes.InvalidFileName);
								return;
						}
					}
					catch (ArgumentException exception)
					{
						ServiceManager.Messages.ShowWarning(base.Window, exception.Message);
						return;
					}
					BackupTemplate backupTemplate = this.GetBackupTemplate();
					this.SaveBackupTemplate(backupTemplate, fileName);
					// The MRU list stores the path from the dialog, while lastTemplateName stores
					// the validated path.
					this.customTemplates.AddItem(dialog.FileName);
					this.AddTemplateToCustomList();
					// Subscribers are notified only after the file and the registry list have both
					// been written.
					this.InvokeTemplateSaved();
					this.customExportFolder2 = Path.GetDirectoryName(dialog.FileName);
					this.lastTemplateName = fileName;
					this.saveTemplates = false;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveBackupTemplate(BackupTemplate backupTemplate, string fileName)
		{
			XmlTextWriter w = null;
			try
			{
				w = new XmlTextWriter(fileName, Encoding.UTF8);
				w.Formatting = Formatting.Indented;
				backupTemplate.SaveToXml(w);
			}
			finally
			{
				// The finally block closes the writer even if SaveToXml throws, which can leave a
				// partly written file behind.
				if (w != null)
				{
					w.Close();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InvokeTemplateSaved()
		{
			if (this.eventHandlerTemplateSaved != null)
			{
				this.eventHandlerTemplateSaved(this, new EventArgs());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BackupTemplate GetBackupTemplate()
		{
			BackupTemplate template = new BackupTemplate();
			this.FillBackupTemplate(template, false);
			return template;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private SaveFileDialog GetSaveFileDialog()
		{
			return new SaveFileDialog { InitialDirectory = this.customExportFolder2, AddExtension = true, CheckFileExists = false, CheckPathExists = false, OverwritePrompt = true, RestoreDirectory = true, Filter = this.saveDialogFilter };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private BackupTemplate GetBackupTemplate(string fileName)
		{
			BackupTemplate template = new BackupTemplate();
			// The template starts with a clone of the current options before LoadFromFile reads
			// the file.
			template.Options = (IOptionGroup) ((ICloneable) this.OptionGroup).Clone();
			template.LoadFromFile(fileName);
			return template;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void FillBackupTemplate(BackupTemplate backupTemplate, bool forExecution)
		{
			// The mode is derived from the two flags, and LoadTemplate maps it back to them.
			backupTemplate.Mode = Devart.SytaTor.Backup.CalculateMode(this.exportStructure, this.exportData);
			backupTemplate.ConnectionName = this.ConnectionName;
			backupTemplate.ConnectionString = this.ConnectionSupport.DataConnection.DisplayConnectionString;
			backupTemplate.Database = this.DatabaseName;
			backupTemplate.AppendTimestamp = this.AppendTimestamp;
			// The template is given the live option group itself, not a clone.
			backupTemplate.Options = this.OptionGroup;
			if (!this.exportAll)
			{
				backupTemplate.DatabaseObjects = this.selectedObjects;
			}
			backupTemplate.OutputDirectory = this.customExportFolder;
			backupTemplate.BaseFileName = this.fileName;
			// Retention limits are recorded only for timestamped files. Otherwise the template
			// keeps its own values.
			if (this.AppendTimestamp)
			{
				backupTemplate.MaxFilesCount = this.MaxFilesCount;
				backupTemplate.MaxDays = this.MaxDays;
			}
			backupTemplate.CompressionInfo = this.Compression;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void DoExecuteInternal()
		{
			// The error is reset so that an earlier run does not mark this one as failed.
			this.errorMessage = null;
			BackupTemplate backupTemplate = new BackupTemplate();
			this.FillBackupTemplate(backupTemplate, true);
			this.backup.BackupTemplate = backupTemplate;
			this.backup.ConnectionSupport = base.ConnectionSupport;
			if (base.IsModal)
			{
				ServiceManager.Output.Window.Activate();
			}
			this.StartOutputGroup();
			// Clears the read-only attribute on the target so the engine can overwrite an existing
			// script.
			FileUtils.ClearReadOnlyAttribute(Environment.ExpandEnvironmentVariables(this.FullFileName));
			// Handlers are attached before Start so that no early event is missed.
			this.Subscribe(true);
			// With "Ignore" as the error-handling option, ignoreAll starts true and OnBackupError
			// continues past non-fatal errors without asking.
			this.ignoreAll = (ErrorHandlingMode) backupTemplate.Options.GetValue("ErrorHandlingMode") == ErrorHandlingMode.Ignore;
			this.backup.Start(false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AfterWork(bool success)
		{
			// The save prompt appears only when the run ends on the finish page and no template
			// was used.
			if (this.saveTemplates && (base.CurrentPageId == "PageFinish"))
			{
				this.SaveTemplate();
			}
			base.AfterWork(success);
			if (success)
			{
				if (!this.OpenResultFile)
				{
					ServiceManager.Output.Window.Activate();
				}
				else
				{
					base.alreadyOpenedDoc = base.FindDocument();
					// An editor already showing the result is brought forward instead of being
					// opened again.
					if (base.alreadyOpenedDoc == null)
					{
						// An uncompressed script opens in the code editor. A compressed result
						// opens its folder with the output file selected.
						if ((this.compressionInfo == null) || !this.compressionInfo.Compress)
						{
							ServiceManager.UIShell.OpenEditor(Path.GetFullPath(this.Backup.FileName), "Code", Guid.Empty, null, null, null, true);
						}
						else
						{
							SytaTorUtils.ShellOpenDirectory(this.customExportFolder, new List<string> { this.FullFileName });
						}
					}
					else
					{
						base.alreadyOpenedDoc.Window.Activate();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetFinalHeaderText()
		{
			// Precedence: aborted first, then success, which needs both no errorMessage and zero
			// engine errors, and otherwise failed.
			if (base.Aborted)
			{
				return this.schemaExportAbortedText;
			}
			if (string.IsNullOrEmpty(this.errorMessage) && (this.backup.ErrorsCount == 0))
			{
				return this.schemaExportSucceededText;
			}
			return this.schemaExportFailedText;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override string GetFinalResultText()
		{
			StringBuilder text = new StringBuilder();
			// After an abort, the error text is left out and only the counters are shown.
			if (!base.Aborted && !string.IsNullOrEmpty(this.errorMessage))
			{
				text.AppendLine(this.errorMessage);
			}
			// Errors, warnings and processed objects each get a line, in that order.
			text.AppendFormat(CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageErrorsOccured, new object[] { this.backup.ErrorsCount });
			text.AppendLine().AppendFormat(CultureInfo.CurrentCulture, DbStringsRes.FinishPage_MessageWarningsOccured, new object[] { this.backup.WarningsCount });
			text.AppendLine().AppendFormat(CultureInfo.CurrentCulture, ProviderSR.TotalObjectsCount, new object[] { this.backup.TotalProcessedObjects });
			return text.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SaveCheckStates()
		{
			string registryRoot = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Session Manager\";
			RegistryKey key = Registry.CurrentUser.CreateSubKey(registryRoot);
			if (key != null)
			{
				// This writes the same value that LoadOptions reads at construction.
				key.SetValue("AppendTimestamp", this.AppendTimestamp);
				key.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void StartOutputGroup()
		{
			ServiceManager.Output.SetScroll("General", true);
			// The start header is formatted with {0} as the database and {1} as the full output
			// path.
			ServiceManager.Output.StartGroup("General", string.Format(this.backupBeginHeader, this.DatabaseName, this.FullFileName), true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void EndOutputGroup(IOutputService outputService)
		{
			outputService.EndGroup("General", string.Format(this.backupEndHeader, this.DatabaseName), false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private OpenFileDialog GetOpenFileDialog()
		{
			return new OpenFileDialog { CheckFileExists = true, CheckPathExists = true, InitialDirectory = this.customExportFolder2, Multiselect = false, Filter = this.saveDialogFilter, FilterIndex = 0 };
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void Subscribe(bool subscribe)
		{
			// Nothing happens when no engine is set. Because removing a handler that was never
			// added does nothing, calling this with false twice is harmless.
			if (this.backup != null)
			{
				if (subscribe)
				{
					this.backup.Progress += new EventHandler<BackupProgressEventArgs>(this.OnBackupProgress);
					this.backup.Error += new EventHandler<BackupErrorEventArgs>(this.OnBackupError);
					this.backup.Done += new EventHandler<AsyncOperationEventArgs>(this.OnBackupDone);
					this.backup.Failed += new EventHandler<AsyncExceptionEventArgs>(this.OnBackupFailed);
					this.backup.Completed += new EventHandler<AsyncOperationEventArgs>(this.OnBackupCompleted);
					this.backup.Canceled += new EventHandler<AsyncOperationEventArgs>(this.OnBackupCanceled);
				}
				else
				{
					this.backup.Error -= new EventHandler<BackupErrorEventArgs>(this.OnBackupError);
					this.backup.Progress -= new EventHandler<BackupProgressEventArgs>(this.OnBackupProgress);
					this.backup.Done -= new EventHandler<AsyncOperationEventArgs>(this.OnBackupDone);
					this.backup.Failed -= new EventHandler<AsyncExceptionEventArgs>(this.OnBackupFailed);
					this.backup.Completed -= new EventHandler<AsyncOperationEventArgs>(this.OnBackupCompleted);
					this.backup.Canceled -= new EventHandler<AsyncOperationEventArgs>(this.OnBackupCanceled);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBackupProgress(object sender, BackupProgressEventArgs data)
		{
			string str = string.Empty;
			// Object and data progress each write one output line. Other group names only update
			// the progress display below.
			if (data.GroupName == "OnProgressOutputDbObject")
			{
				str = string.Format(SR.ExportObject, SytaTorUtils.GetStringResourceByType(data.SubGroupName, false), data.ObjectName);
				ServiceManager.Output.OutputString("General", str, false);
			}
			if (data.GroupName == "OnProgressOutputData")
			{
				str = string.Format(SR.ExportedData, data.ObjectName, data.IndexFrom);
				ServiceManager.Output.OutputString("General", str, false);
			}
			// Builds the detail text by ref from the event, then forwards global and local
			// progress to the wizard.
			Devart.SytaTor.Backup.GenerateProgress(data, ref this.progressDetails, this.schemaExportExportingSchemaText, CultureInfo.CurrentCulture);
			base.OnProgress(new WizardProgressEventArgs(data.GlobalProgress, this.progressDetails, data.LocalProgress, string.Empty));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadOptions()
		{
			string registryRoot = ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Session Manager\";
			RegistryKey key = Registry.CurrentUser.OpenSubKey(registryRoot);
			if (key != null)
			{
				try
				{
					// A missing value defaults to true. A value that cannot be read as a boolean
					// throws FormatException, which is ignored, keeping the current setting.
					this.AppendTimestamp = Convert.ToBoolean(key.GetValue("AppendTimestamp", true));
				}
				catch (FormatException)
				{
				}
				key.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeLocalizedGroups()
		{
			this.localizedGroups = new Hashtable();
			this.localizedGroups["ViewOptions"] = GlossaryRes.ViewOptions;
			this.localizedGroups["Comment"] = GlossaryRes.Comments;
			// Several aliases share one caption. For example, "PartitionColumn", "Template" and
			// "Partition" all show the PartitionInfo text.
			this.localizedGroups["IndexOrganizationInfo"] = GlossaryRes.IndexOrganizationInfo;
			this.localizedGroups["IndexOrganizationStorage"] = GlossaryRes.IndexOrganizationInfo;
			this.localizedGroups["PartitionInfo"] = GlossaryRes.PartitionInfo;
			this.localizedGroups["PartitionColumn"] = GlossaryRes.PartitionInfo;
			this.localizedGroups["SubPartitionColumn"] = GlossaryRes.PartitionInfo;
			this.localizedGroups["Template"] = GlossaryRes.PartitionInfo;
			this.localizedGroups["Partition"] = GlossaryRes.PartitionInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLocalizedGroup(string alias)
		{
			// Aliases not in the table fall back to the string resource for that object type.
			if (this.localizedGroups[alias] != null)
			{
				return (string) this.localizedGroups[alias];
			}
			return SytaTorUtils.GetStringResourceByType(alias, true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GenerateFileName()
		{
			// Uses the first selected object, so SelectedObjects must not be empty. For example,
			// "Orders" becomes "<export dir>\Orders.sql".
			string validDocumentName = FileUtils.ValidateDocumentName(base.SelectedObjects[0].Name);
			this.FileName = Path.Combine(this.GetDirFromRegistry(), validDocumentName + ".sql");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeCustomTemplates()
		{
			this.customTemplates = new MruList();
			// Keeps at most four recent templates, stored under entries named "File".
			this.customTemplates.MaxCount = 4;
			this.customTemplates.ItemName = "File";
			RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Dialogs\" + base.Name);
			if (key != null)
			{
				this.customTemplates.LoadFromRegistry(key, "CustomTemplates");
				key.Close();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBackupCanceled(object sender, AsyncOperationEventArgs e)
		{
			// Cancellation and completion both end through InitiateExceptionProcessing, with no
			// exception attached.
			this.InitiateExceptionProcessing(new WizardExecutionDoneEventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBackupCompleted(object sender, AsyncOperationEventArgs e)
		{
			this.InitiateExceptionProcessing(new WizardExecutionDoneEventArgs());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitiateExceptionProcessing(WizardExecutionDoneEventArgs e)
		{
			// Failed and Warning are added with |=, so one run can carry both.
			if (!string.IsNullOrEmpty(this.errorMessage) || (this.backup.ErrorsCount > 0) || base.Aborted)
			{
				this.wizardResult.State |= WizardResultState.Failed;
			}
			if ((this.backup != null) && (this.backup.WarningsCount > 0))
			{
				this.wizardResult.State |= WizardResultState.Warning;
			}
			base.OnExecutionDone(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBackupError(object sender, BackupErrorEventArgs e)
		{
			// Every error goes to the output pane before the handler decides how the run
			// continues.
			ServiceManager.Output.OutputString("General", Devart.SytaTor.Backup.FormatErrorMessage(e, true), true);
			// A fatal error cancels without asking and records the message, which turns the run
			// into a failure.
			if (this.ConnectionSupport.IsFatalError(e.Exception))
			{
				this.errorMessage = e.Exception.Message;
				ServiceManager.Messages.ShowError(base.Window, e.Exception.Message);
				e.DialogResult = ErrorAction.Cancel;
			}
			else
			{
				// Once set, ignoreAll stays set, so later non-fatal errors continue silently.
				this.ignoreAll = this.ignoreAll || (e.DialogResult == ErrorAction.Ignore);
				if (this.ignoreAll)
				{
					e.DialogResult = ErrorAction.Continue;
				}
				else
				{
					// Retry is not offered while reading table data, and elsewhere only when
					// allowRetry is set.
					e.DialogResult = this.AskQuestion(e.Exception.Message, null, Devart.SytaTor.Backup.FormatErrorMessage(e, false), this.ignoreAll, (e.Operation != "OperationDataBackupReadData") && this.allowRetry);
					switch (e.DialogResult)
					{
						case ErrorAction.Cancel:
							this.errorMessage = e.Exception.Message;
							break;

						case ErrorAction.Ignore:
							this.ignoreAll = true;
							break;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBackupFailed(object sender, AsyncExceptionEventArgs e)
		{
			if (e.Exception != null)
			{
				Exception exception = e.Exception;
				// Unwraps nested BackupException layers to reach the underlying cause.
				while (exception is BackupException)
				{
					exception = exception.InnerException;
				}
				IErrorReportService service = ServiceManager.TryGetService<IErrorReportService>();
				// Only exceptions that are not plain message exceptions go to the exception
				// handler.
				if ((service != null) && !service.IsMessageException(sender, exception))
				{
					ServiceManager.HandleException(sender, exception);
				}
				// An error recorded earlier is kept, and otherwise the outer exception's message
				// is used.
				if (string.IsNullOrEmpty(this.errorMessage))
				{
					this.errorMessage = e.Exception.Message;
				}
			}
			this.InitiateExceptionProcessing(new WizardExecutionDoneEventArgs(e.Exception, false));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnBackupDone(object sender, AsyncOperationEventArgs e)
		{
			// Handlers are detached first, so no further engine events reach the wizard.
			this.Subscribe(false);
			IOutputService service = ServiceManager.TryGetService<IOutputService>();
			if (service != null)
			{
				string message;
				if (!string.IsNullOrEmpty(this.optionGroupName))
				{
					this.optionGroupName = null;
				}
				if (!string.IsNullOrEmpty(this.errorMessage))
				{
					message = string.Format("{0}{1}: {2}", Environment.NewLine, SR.BackupFinishPage_BackupFailMsg, this.errorMessage);
					service.OutputString("General", message, false);
				}
				// The sender must be the Backup engine, since the totals are read from it.
				Devart.SytaTor.Backup backup = (Devart.SytaTor.Backup) sender;
				service.OutputString("General", string.Format(SR.DatabaseBackupResults, backup.TotalProcessedObjects, backup.TotalProcessedRows), false);
				this.EndOutputGroup(service);
			}
		}

		// Properties
		public string Caption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return base.Caption;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected internal set
			{
				base.Caption = value;
			}
		}

		internal MruList CustomTemplates
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customTemplates;
			}
		}

		internal bool SaveTemplates
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.saveTemplates;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.saveTemplates = value;
			}
		}

		internal string ExportFolder
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.customExportFolder;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.customExportFolder = value;
			}
		}

		internal string FileNameSuffix
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.fileNameSuffix;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.fileNameSuffix = value;
			}
		}

		internal int MaxDays
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.maxDays;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.maxDays = value;
			}
		}

		internal int MaxFilesCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.maxFilesCount;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.maxFilesCount = value;
			}
		}

		public bool AutoName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.autoName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.autoName = value;
			}
		}

		public bool AppendTimestamp
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.appendTimestamp;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.appendTimestamp = value;
			}
		}

		public bool CheckFileName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.checkFileName;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.checkFileName = value;
			}
		}

		public bool ExportData
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.exportData;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.exportData = value;
			}
		}

		public bool ExportStructure
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.exportStructure;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.exportStructure = value;
			}
		}

		public bool ExportAll
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.exportAll;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.exportAll = value;
			}
		}

		public override bool IsNavigationSupported
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		public override bool Sizable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		public override bool AllowSaveTemplate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		public override string SaveTemplateCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ProviderSR.WizardForm_SaveProject;
			}
		}

		protected string FullFileName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Example: folder "C:\Exports", FileName "db.sql" and suffix "_1" give
				// "C:\Exports\db.sql_1". A null suffix adds nothing, and a rooted FileName
				// replaces the folder.
				string path = Path.Combine(this.customExportFolder, this.FileName);
				return (path + this.fileNameSuffix);
			}
		}

		protected override bool IsAsynchronous
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		protected override Icon Icon
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The icon is loaded from the assembly once and then cached.
				if (this.icon == null)
				{
					this.icon = MiscUtils.GetIcon(Assembly.GetExecutingAssembly(), "backup-data.ico");
				}
				return this.icon;
			}
		}

		public ICollection<string> SelectedTables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				ArrayList list = new ArrayList();
				foreach (IDbObject obj2 in base.SelectedObjects)
				{
					// Only objects of type "Table" are counted, and a string array of their names
					// is returned.
					if (obj2.ObjectType == "Table")
					{
						list.Add(obj2.Name);
					}
				}
				return (string[]) list.ToArray(typeof(string));
			}
		}

		public CompressionInfo Compression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Created on first use, so the getter never returns null, even after null was
				// assigned.
				if (this.compressionInfo == null)
				{
					this.compressionInfo = new CompressionInfo();
				}
				return this.compressionInfo;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.compressionInfo = value;
			}
		}

		protected override bool OpenResultFile
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// A run that recorded an error never opens its result.
				return (base.OpenResultFile && string.IsNullOrEmpty(this.errorMessage));
			}
		}

		protected IOptionGroup OptionGroup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The first access clones the named global group and lets derived wizards adjust
				// it once through InitializeOptions.
				if (this.optionGroup == null)
				{
					this.optionGroup = (IOptionGroup) ((ICloneable) ServiceManager.Options.GetOptionGroup(this.optionGroupName)).Clone();
					this.InitializeOptions(this.optionGroup);
				}
				return this.optionGroup;
			}
		}

		protected Type ErrorOptionsPageType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return typeof(ErrorOptionsPage);
			}
		}

		protected Devart.SytaTor.Backup Backup
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.backup;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.backup = value;
			}
		}
	}
}
