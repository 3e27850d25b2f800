/*
 * Runs a wizard that exports, imports or resets user settings. The chosen action drives page flow:
 * CanShowPage allows only that action's page transitions, and IsPageValid checks the settings file
 * name on the save pages. Values reach the wizard through SetProperty and leave it through
 * GetProperty, keyed by the WizardProperty names. On execution the folder is first stored in the
 * registry, then the action runs through UserSettingsManager. Errors come back to
 * UserSettingsManager_OnErrorOccured, which decides the result text.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Windows.Forms;
using System.ComponentModel;
using Devart.Shell.Common;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Images;

namespace Devart.Shell.Wizards
{
  internal sealed class UserSettingsWizard : Wizard
  {
    #region Invariant String and Variant Identifiers of Wizards Pages

    public const string PageMainSettings = "PageMainSettings";

    public const string PageSaveSettingsExport = "PageSaveSettingsExport";
    public const string PageSaveSettingsImport = "PageSaveSettingsImport";
    public const string PageSaveSettingsReset = "PageSaveSettingsReset";

    public const string PageSettingsSelectionExport = "PageSettingsSelectionExport";
    public const string PageSettingsSelectionImport = "PageSettingsSelectionImport";

    public const string PageSettingsResetFinish = "PageSettingsResetFinish";
    public const string PageSettingsImportFinish = "PageSettingsImportFinish";
    public const string PageSettingsExportFinish = "PageSettingsExportFinish";

    #endregion

    #region Invariant String and Variant Identifiers of Wizard Properties

    public const string WizardPropertyActionType = "WizardPropertyActionType";
    public const string WizardPropertySettingsPath = "WizardPropertySettingsPath";
    public const string WizardPropertySettingsFileName = "WizardPropertySettingsFileName";
    public const string WizardPropertyNewSettingsPath = "WizardPropertyNewSettingsPath";
    public const string WizardPropertyNewSettingsFileName = "WizardPropertyNewSettingsFileName";
    public const string WizardPropertySettingsNeedSave = "WizardPropertySettingsNeedSave";
    public const string WizardPropertyUserSettings = "WizardPropertyUserSettings";
    public const string WizardPropertyExecutionFinishEvent = "WizardPropertyExecutionFinishEvent";

    #endregion

    #region Fields Region

    /// <summary>
    /// Folder and file the current settings are written to: the export target, or the backup made
    /// before an import or reset.
    /// </summary>
    private string currentSettingsPath;
    private string currentSettingsFileName;

    /// <summary>
    /// Folder and file an import reads from; ShowSettingsDialog sets them when it opens an
    /// open-file dialog.
    /// </summary>
    private string newSettingsPath;
    private string newSettingsFileName;

    private ActionType actionType;
    private List<UserSettingInfo> userSettings;

    /// <summary>
    /// When false, import and reset make no backup, the save pages skip the file name check and the
    /// folder is not stored.
    /// </summary>
    private bool needSaveCurrentSettings = true;

    /// <summary>
    /// Cleared by the error handler, and it selects between the success text and errorMessage.
    /// </summary>
    private bool operationSuccess = true;

    private string errorMessage;

    private UserSettingsProcessErrorHandler errorHandler;

    /// <summary>
    /// Cleared once a save page passes validation, so later checks of those pages pass without
    /// validating again until CheckFileName sets it back.
    /// </summary>
    private bool checkFileName = true;

    #endregion

    #region Constructor

    public UserSettingsWizard()
			: base()
		{
			Name = "UserSettingsWizard";
			Caption = ShellSR.UserSettingsWizard_Caption;
			HeaderImage = XamlImage.Load(ShellImages.ExportImportSettings64, 64, 64, true);
			actionText = ShellSR.ExecuteCmdText;

			errorHandler = new UserSettingsProcessErrorHandler(UserSettingsManager_OnErrorOccured);

			// Output logging is off, and InitSettingsPath fills currentSettingsPath from the
			// registry or the documents folder.
			base.useOutputLog = false;

			InitSettingsPath();
		}
	#endregion Constructor

    public bool CheckFileName
    {
      get { return checkFileName; }
      set { checkFileName = value; }
    }
    
    /// <summary>
    /// Returns true only when the user confirms. A save dialog stores its choice as the current
    /// file, and an open dialog stores it as the file to import.
    /// </summary>
    public bool ShowSettingsDialog(DialogType dialogType, string path, string fileName)
    {
      System.Windows.Forms.FileDialog dialog;
      
      if (dialogType == DialogType.SaveDialog)
        dialog = new System.Windows.Forms.SaveFileDialog();
      else
        dialog = new System.Windows.Forms.OpenFileDialog();

      dialog.InitialDirectory = path;
      dialog.FileName = fileName;
      dialog.Filter = GlossaryRes.UserSettingsFileFilter + "|" + GlossaryRes.AnyFileFilter;
      // FilterIndex is 1-based, so the user settings filter is preselected over the any-file
      // filter.
      dialog.FilterIndex = 1;

      DialogResult result;
      
      // Without a window service the dialog is owned by the main window and modal mode is not
      // entered.
      IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
      if (windowService != null)
        windowService.EnterModalMode(IntPtr.Zero);
      // The finally leaves modal mode even if ShowDialog throws.
      try
      {
        result = dialog.ShowDialog(windowService != null ? windowService.DialogOwner : ServiceManager.MainWindow);
      }
      finally
      {
        if (windowService != null)
          windowService.LeaveModalMode();
      }
      
      if (result == DialogResult.OK)
      {
        if (dialogType != DialogType.SaveDialog)
          FileUtils.DecomposePath(dialog.FileName, ref newSettingsPath, ref newSettingsFileName);
        else
          FileUtils.DecomposePath(dialog.FileName, ref currentSettingsPath, ref currentSettingsFileName);
      
        return true;
      }
      
      return false;
    }

    public event EventHandler<StringEventArgs> ExecutionFinish;

		#region Static Settings Saving Registry Keys

		/// <summary>
		/// Per-user key holding the folder this wizard last used.
		/// </summary>
		static string RecentSettingsPathKey
		{
			get { return ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Dialogs\\Wizards"; }
		}

		/// <summary>
		/// Per-user key with a default folder, read only when no recent folder is stored.
		/// </summary>
		static string DefaultSettingsPathKey
		{
			get { return ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + "Folders\\"; }
		}

		#endregion

    #region Properties

    string CurrentSettingsFullPath
    {
      get
      {
        string fullPath = Path.Combine(currentSettingsPath, currentSettingsFileName);

        // A relative combination is resolved against the process's current directory.
        if (!Path.IsPathRooted(fullPath))
          fullPath = Path.GetFullPath(fullPath);

        return fullPath;
      }
    }

    string NewSettingsFullPath
    {
      // Unlike CurrentSettingsFullPath, this path is not made absolute.
      get { return Path.Combine(newSettingsPath, newSettingsFileName); }
    }

    #endregion

    #region Paths Management

    /// <summary>
    /// Fallbacks run in order: the recent folder, then the default folder if it exists, then the
    /// user's documents folder. CreateSubKey creates a key that is missing. A stored recent folder
    /// is used without checking that it exists.
    /// </summary>
    void InitSettingsPath()
		{
			string subKeyName = RecentSettingsPathKey;
			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.CreateSubKey(subKeyName);
				currentSettingsPath = key.GetValue("UserSettingsFolder") as string;

				if (string.IsNullOrEmpty(currentSettingsPath))
				{
					// Closes the first key before reassigning; the last opened key is
					// closed in finally.
					key.Close();
					key = null;
					key = Registry.CurrentUser.CreateSubKey(DefaultSettingsPathKey);
					currentSettingsPath = key.GetValue("UserSettingsFolder") as string;

					// Directory.Exists returns false for null, so a missing default value also
					// falls back to the documents folder.
					if (!Directory.Exists(currentSettingsPath))
						currentSettingsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
				}
			}
			finally
			{
				if (key != null)
					key.Close();
			}
		}

		/// <summary>
		/// Skipped when needSaveCurrentSettings is false; otherwise the folder is written only if
		/// the stored value is empty or differs.
		/// </summary>
		void SaveRecentPath()
		{
			if (!needSaveCurrentSettings)
				return;

			RegistryKey key = null;
			try
			{
				key = Registry.CurrentUser.CreateSubKey(RecentSettingsPathKey);
				string currentPath = key.GetValue("UserSettingsFolder") as string;
				if (string.IsNullOrEmpty(currentPath) || currentPath != this.currentSettingsPath)
					key.SetValue("UserSettingsFolder", currentSettingsPath);
			}
			finally
			{
				if (key != null)
					key.Close();
			}
		}
		#endregion

    #region Setup properties

    protected override void SetupVisualStyle()
		{
			// Reloads the header image before the base applies the style.
			HeaderImage = XamlImage.Load(ShellImages.ExportImportSettings64, 64, 64, true);
			base.SetupVisualStyle();
		}

    #endregion

    #region Properties Management

    /// <summary>
    /// Unknown names are ignored. Values are cast directly, so a value of the wrong type throws
    /// InvalidCastException and a null path or name throws on ToString.
    /// </summary>
    public override void SetProperty(string propertyName, object value)
    {
      if (propertyName == WizardPropertyActionType)
      {
        // Changing the action type also clears the file name and reloads the folder.
        OnActionTypeChanging((ActionType)value);
      }
      else if (propertyName == WizardPropertySettingsPath)
      {
        currentSettingsPath = value.ToString();
      }
      else if (propertyName == WizardPropertySettingsFileName)
      {
        currentSettingsFileName = value.ToString();
      }
      else if (propertyName == WizardPropertySettingsNeedSave)
      {
        needSaveCurrentSettings = (bool)value;
      }
      else if (propertyName == WizardPropertyUserSettings)
      {
        userSettings = (List<UserSettingInfo>)value;
      }
      else if (propertyName == WizardPropertyExecutionFinishEvent)
      {
        // Adds a handler rather than replacing earlier ones.
        ExecutionFinish += (EventHandler<StringEventArgs>)value;
      }     
    }

    public override object GetProperty(string propertyName)
    {
      
      // Unknown names give null.
      object result = null;
      
      if (propertyName == WizardPropertyActionType)
        result = actionType;
      else if (propertyName == WizardPropertySettingsPath)
        result = currentSettingsPath;
      else if (propertyName == WizardPropertySettingsFileName)
        result = currentSettingsFileName;
      else if (propertyName == WizardPropertyNewSettingsPath)
        result = newSettingsPath;
      else if (propertyName == WizardPropertyNewSettingsFileName)
        result = newSettingsFileName;
      else if (propertyName == WizardPropertySettingsNeedSave)
        result = needSaveCurrentSettings;
      else if (propertyName == "UserSettings")
        result = UserSettingsManager.UserSettingsKey;
      else if (propertyName == WizardPropertyExecutionFinishEvent)
        result = ExecutionFinish;
      
      return result;
    }

    public override bool IsPropertySupported(string propertyName)
    {
      return false;
    }

    #endregion

    #region Pages Management (CanShowPage, [Forward|Backward]Actions, RegisterPages ...

    /// <summary>
    /// An empty current page always passes, and each save or selection page listed may always move
    /// to its listed finish page. Other steps depend on the action. For example, with Import, Main
    /// to PageSaveSettingsImport passes while Main to PageSettingsSelectionExport fails. With no
    /// matching action type, every step not listed fails.
    /// </summary>
    bool ProcessForwardDirection(string currentPageId, string candidateId)
    {
      if (string.IsNullOrEmpty(currentPageId) ||
        currentPageId == PageSettingsSelectionImport && candidateId == PageSettingsImportFinish ||
        currentPageId == PageSettingsSelectionExport && candidateId == PageSettingsImportFinish ||
        currentPageId == PageSaveSettingsImport && candidateId == PageSettingsImportFinish ||
        currentPageId == PageSaveSettingsExport && candidateId == PageSettingsExportFinish ||
        currentPageId == PageSaveSettingsReset && candidateId == PageSettingsResetFinish)
        return true;

      if (actionType == ActionType.Export)
        return ProcessForwardExportAction(currentPageId, candidateId);

      if (actionType == ActionType.Import)
        return ProcessForwardImportAction(currentPageId, candidateId);

      if (actionType == ActionType.Reset)
        return ProcessForwardResetAction(currentPageId, candidateId);

      return false;
    }

    /// <summary>
    /// Export flow: Main, then selection, then the save page, then the export finish page.
    /// </summary>
    static bool ProcessForwardExportAction(string currentPageId, string candidateId)
    {
      return currentPageId == PageMainSettings && candidateId == PageSettingsSelectionExport ||
        currentPageId == PageSettingsSelectionExport && candidateId == PageSaveSettingsExport;
    }

		/// <summary>
		/// Import flow: Main, then the save page, then selection, then the import finish page.
		/// </summary>
		static bool ProcessForwardImportAction(string currentPageId, string candidateId)
    {
      return currentPageId == PageMainSettings && candidateId == PageSaveSettingsImport ||
        currentPageId == PageSaveSettingsImport && candidateId == PageSettingsSelectionImport;
    }

		/// <summary>
		/// Reset flow: Main, then the save page, then the reset finish page.
		/// </summary>
		static bool ProcessForwardResetAction(string currentPageId, string candidateId)
    {
      return currentPageId == PageMainSettings && candidateId == PageSaveSettingsReset;
    }

    /// <summary>
    /// Backward steps undo the forward flows one page at a time; no backward step is allowed from a
    /// finish page.
    /// </summary>
    bool ProcessBackwardDirection(string currentPageId, string candidateId)
    {
      if (actionType == ActionType.Export)
        return ProcessBackwardExportAction(currentPageId, candidateId);

      if (actionType == ActionType.Import)
        return ProcessBackwardImportAction(currentPageId, candidateId);

      if (actionType == ActionType.Reset)
        return ProcessBackwardResetAction(currentPageId, candidateId);

      return false;
    }

		static bool ProcessBackwardExportAction(string currentPageId, string candidateId)
    {
      return currentPageId == PageSettingsSelectionExport && candidateId == PageMainSettings ||
        currentPageId == PageSaveSettingsExport && candidateId == PageSettingsSelectionExport;
    }

		static bool ProcessBackwardImportAction(string currentPageId, string candidateId)
    {
      return currentPageId == PageSettingsSelectionImport && candidateId == PageSaveSettingsImport ||
        currentPageId == PageSaveSettingsImport && candidateId == PageMainSettings;
    }

		static bool ProcessBackwardResetAction(string currentPageId, string candidateId)
    {
      return currentPageId == PageSaveSettingsReset && candidateId == PageMainSettings;
    }

    /// <summary>
    /// Decides from CurrentPageId, not the pageId argument. Selection and save pages get the enum's
    /// default value, finish pages get Stop, and any other page defers to the base.
    /// </summary>
    protected override UISequenceSteps GetUISequenceStep(string pageId)
    {
      if (CurrentPageId == PageSettingsSelectionExport || CurrentPageId == PageSettingsSelectionImport ||
        CurrentPageId == PageSaveSettingsExport || CurrentPageId == PageSaveSettingsReset || CurrentPageId == PageSaveSettingsImport)
        return default(UISequenceSteps);

      if (CurrentPageId == PageSettingsImportFinish || CurrentPageId == PageSettingsExportFinish || CurrentPageId == PageSettingsResetFinish)
        return UISequenceSteps.Stop;

      return base.GetUISequenceStep(pageId);
    }

    /// <summary>
    /// The three save IDs share SaveSettingsPage, the two selection IDs share SettingsSelectionPage
    /// and the three finish IDs share FinishPage, each ID with its own caption and help keyword.
    /// </summary>
    protected override void RegisterPages()
    {
      RegisterPage(typeof(MainSettingsPage),
                PageMainSettings,
                ShellSR.PageMainSettingsCaption,
                ShellSR.PageMainSettingsDescription,
								CommonHelpKeywords.StartSettingsPage);

      RegisterPage(typeof(SaveSettingsPage),
                PageSaveSettingsReset,
                ShellSR.PageSaveSettingsCaption,
                ShellSR.PageSaveSettingsDescription,
								CommonHelpKeywords.SaveSettingsPageReset);

      RegisterPage(typeof(SettingsSelectionPage),
                PageSettingsSelectionExport,
                ShellSR.PageSettingsSelectionCaptionExport,
                ShellSR.PageSettingsSelectionDescriptionExport,
								CommonHelpKeywords.SettingsSelectionPageExport);

      RegisterPage(typeof(SaveSettingsPage),
                PageSaveSettingsExport,
                ShellSR.PageSaveSettingsCaption,
                ShellSR.PageSaveSettingsDescription,
								CommonHelpKeywords.SaveSettingsPageExport);

      RegisterPage(typeof(SaveSettingsPage),
                PageSaveSettingsImport,
                ShellSR.PageSaveSettingsCaption,
                ShellSR.PageSaveSettingsDescription,
                CommonHelpKeywords.SaveSettingsPageImport);

      RegisterPage(typeof(SettingsSelectionPage),
                PageSettingsSelectionImport,
                ShellSR.PageSettingsSelectionCaptionImport,
                ShellSR.PageSettingsSelectionDescriptionImport,
								CommonHelpKeywords.SettingsSelectionPageImport);

      RegisterPage(typeof(FinishPage),
                PageSettingsImportFinish,
                ShellSR.PageSettingsImportFinish,
                ShellSR.FinishPage_Description,
								CommonHelpKeywords.SettingsFinishPageImport);

      RegisterPage(typeof(FinishPage),
                PageSettingsExportFinish,
                ShellSR.PageSettingsExportFinish,
                ShellSR.FinishPage_Description,
								CommonHelpKeywords.SettingsFinishPageExport);

      RegisterPage(typeof(FinishPage),
                PageSettingsResetFinish,
                ShellSR.PageSettingsResetFinish,
                ShellSR.FinishPage_Description,
								CommonHelpKeywords.SettingsFinishPageReset);
    }

    protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
    {
      if (forward)
        return ProcessForwardDirection(currentPageId, candidateId);
      else
        return ProcessBackwardDirection(currentPageId, candidateId);
    }

    #endregion

    #region Wizard Execution

    /// <summary>
    /// The folder is stored before the action runs, so it is kept even if the action fails; an
    /// unset action type does nothing.
    /// </summary>
    protected override void DoExecuteInternal()
    {
      SaveRecentPath();

      switch (actionType)
      {
        case ActionType.Export:
          ProcessExportOperation();
          break;
        case ActionType.Import:
          ProcessImportOperation();
          break;
        case ActionType.Reset:
          ProcessResetOperation();
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Only the three save pages get extra checks, and only while checkFileName and
    /// needSaveCurrentSettings are both true.
    /// </summary>
    protected override bool IsPageValid(string pageId)
    {
      if (!base.IsPageValid(pageId))
        return false;

      if (pageId == PageSaveSettingsReset ||
          pageId == PageSaveSettingsExport ||
          pageId == PageSaveSettingsImport)
      {
        if (!checkFileName || !needSaveCurrentSettings)
          return true;

        Exception exception = null;
        
        try
        {
          // With a name, ValidateFile may adjust the path, and on success that path is split back
          // into folder and name. Without a name, only the folder is checked, and an invalid one
          // makes GetFullPath throw.
          if (!string.IsNullOrWhiteSpace(currentSettingsFileName))
          {
            string path = CurrentSettingsFullPath;
            checkFileName = !base.ValidateFile(ref path, false);
            if (!checkFileName)
            {
              currentSettingsPath = Path.GetDirectoryName(path);
              currentSettingsFileName = Path.GetFileName(path);
            }
          }
          else
          {
            Path.GetFullPath(currentSettingsPath);
            checkFileName = false;
          }
          
          // A name without an extension gets one, so "backup" becomes "backup.settings".
          if (!Path.HasExtension(currentSettingsFileName))
            currentSettingsFileName += ".settings";
        }
        catch (ArgumentException ex)
        {
          exception = ex;
        }
        catch (System.Security.SecurityException ex)
        {
          exception = ex;
        }
        catch (NotSupportedException ex)
        {
          exception = ex;
        }
        catch (PathTooLongException ex)
        {
          exception = ex;
        }

        // A caught path error is shown as a warning; if it happened before checkFileName was
        // cleared, the page stays invalid.
        if (exception != null)
          ServiceManager.Messages.ShowWarning(null, exception.Message);
        
        return !checkFileName;
      }

      return true;
    }

    protected override void SetResultMessages()
    {
      // The success text is built now from the final action; on failure the text saved by the
      // error handler is used.
      wizardResult.Description = operationSuccess ? GenerateOperationResultMessage(operationSuccess, null) : errorMessage;
    }

    void ProcessImportOperation()
    {
      // With backup on, the current settings are exported to the current file before the selected
      // settings are imported from the new one.
      if (needSaveCurrentSettings)
        UserSettingsManager.ExportSettings(CurrentSettingsFullPath, UserSettingsManager.GetCurrentSettings(), errorHandler);

      UserSettingsManager.ImportSettings(NewSettingsFullPath, userSettings, errorHandler);
    }
    
    void ProcessExportOperation()
    {
      UserSettingsManager.ExportSettings(CurrentSettingsFullPath, userSettings, errorHandler);
    }
    
    void ProcessResetOperation()
    {
			// This snapshot is both the backup written to the current file and the set that is
			// reset.
			List<UserSettingInfo> settings = UserSettingsManager.GetCurrentSettings();

      if (needSaveCurrentSettings)
        UserSettingsManager.ExportSettings(CurrentSettingsFullPath, settings, errorHandler);

      UserSettingsManager.ResetSettings(settings, errorHandler, true);
    }

    #endregion

    #region Additional Methods

    /// <summary>
    /// Choosing a different action discards the typed file name and reloads the folder from the
    /// registry; choosing the same action keeps them.
    /// </summary>
    void OnActionTypeChanging(ActionType newType)
    {
      if (actionType == newType)
        return;

      actionType = newType;
      
      currentSettingsFileName = null;
      
      InitSettingsPath();
    }

    void UserSettingsManager_OnErrorOccured(UserSettingInfo info, IUserSettings controller, Exception ex, ref bool cancel)
    {
			// A call with neither a controller nor an exception is answered with cancel = false
			// and does not count as a failure.
			if (controller == null && ex == null)
			{
				cancel = false;
				return;
			}

			// Any other call marks the run as failed and, when the finish page is showing, reloads
			// it so it shows the new message.
			operationSuccess = false;
			errorMessage = GenerateOperationResultMessage(false, ex);
      if (CurrentPage is FinishPage)
      {
        ((WizardPage)CurrentPage).NextTimeReload();
        CurrentPage.LoadState();
      }
    }

    /// <summary>
    /// Export and import texts end with the file path on a new line, while reset or an unset action
    /// gets the status alone. An exception's message follows after a blank line. For example, a
    /// failed import reads: fail text, newline, source path, two newlines, message.
    /// </summary>
    string GenerateOperationResultMessage(bool success, Exception ex)
    {
      string result = null;

      if (actionType == ActionType.Export)
      {
        result = success ? ShellSR.UserSettingsSuccessExportedTo : ShellSR.UserSettingsFailExportedTo;
        result += Environment.NewLine + CurrentSettingsFullPath;
      }
      else if (actionType == ActionType.Import)
      {
        result = success ? ShellSR.UserSettingsSuccessImportedFrom : ShellSR.UserSettingsFailImportedFrom;
        result += Environment.NewLine + NewSettingsFullPath;
      }
      else
        result = success ? ShellSR.UserSettingsSuccessReset : ShellSR.UserSettingsFailReset;

      if (ex != null)
        result += Environment.NewLine + Environment.NewLine + ex.Message;

      return result;
    }

    #endregion
  }
}
