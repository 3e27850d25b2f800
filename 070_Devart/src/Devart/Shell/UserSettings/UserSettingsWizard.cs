/*
 * Runs a page-based wizard that exports, imports or resets user settings. The action type, set
 * through SetProperty, picks the path from the main page: export goes to selection then save,
 * import goes to save then selection, and reset goes to save, each ending on a finish page.
 * CanShowPage allows only those moves. The settings folder is remembered per user in the registry,
 * loaded at construction and on an action change and written at execution. DoExecuteInternal hands
 * the work to ExportImportSettings with one completion handler, which records failures for
 * SetResultMessages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Images;
using Devart.Shell.Wizards;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell.UserSettings {
  #region UserSettingsWizard

  internal sealed class UserSettingsWizard : Wizard {

    const string PageMainSettings = "PageMainSettings";
    const string PageSaveSettingsReset = "PageSaveSettingsReset";
    const string PageSettingsSelectionExport = "PageSettingsSelectionExport";
    const string PageSaveSettingsExport = "PageSaveSettingsExport";
    const string PageSaveSettingsImport = "PageSaveSettingsImport";
    const string PageSettingsSelectionImport = "PageSettingsSelectionImport";
    const string PageSettingsImportFinish = "PageSettingsImportFinish";
    const string PageSettingsExportFinish = "PageSettingsExportFinish";
    const string PageSettingsResetFinish = "PageSettingsResetFinish";

    /// <summary>
    /// Folder of the file that export writes, or that import and reset back up to; ActualPath joins
    /// it with settingsFileName.
    /// </summary>
    string appSettingsFolder;
    string settingsFileName;
    /// <summary>
    /// Folder and name of the file to import from. They are filled only by ShowToolFileDialog in
    /// Import mode and read through ActualNewPath.
    /// </summary>
    string newAppSettingsFolder;
    string newSettingsFileName;
    UserSettingsActionType actionType;
    /// <summary>
    /// When false, the folder isn't written to the registry, save pages skip path validation, and
    /// import and reset skip the backup export.
    /// </summary>
    bool needSave = true;
    /// <summary>
    /// Settings list supplied through SetProperty; export writes it and import loads into it.
    /// </summary>
    List<SettingsWrapper> appSettings;
    string errorMessage;
    /// <summary>
    /// Starts true and is cleared by the completion handler on any failure. Nothing in this class
    /// sets it back, so one failure marks the whole run failed.
    /// </summary>
    bool executeResult = true;
    /// <summary>
    /// Exposed as AllowSelectFile. While it is true and needSave holds, each IsPageValid call
    /// validates the save pages. A passing validation sets it false, and those pages then pass
    /// without rechecking until it is set true again.
    /// </summary>
    bool readyForClose = true;
    EventHandler<StringEventArgs> executionFinishEvent;
    /// <summary>
    /// One handler shared by every ExportImportSettings call, so all failures land in executeResult
    /// and errorMessage.
    /// </summary>
    SettingsOperationCompleteHandler completeHandler;

    public UserSettingsWizard() {
      this.Name = "UserSettingsWizard";
      this.Caption = ShellSR.UserSettingsWizard_Caption;
      this.HeaderImage = XamlImage.Load(ShellImages.ExportImportSettings64, 64, 64, true);
      this.actionText = ShellSR.ExecuteCmdText;

      completeHandler = new SettingsOperationCompleteHandler(Extension_OperationAddingSettingsComplete);
      // Loads the initial folder from the registry; settingsFileName stays null until it is set.
      this.CreateFolderForSettingsPath();
    }

    #region public

    #region public properties

    /// <summary>
    /// Setting this true makes the next IsPageValid on a save page validate the path again.
    /// </summary>
    public bool AllowSelectFile {
      get { return readyForClose; }
      set { readyForClose = value; }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Shows an Open dialog for Import and a Save dialog otherwise, starting at the given folder
    /// and name with the settings filter preselected. The parameters shadow the fields of the same
    /// names, so only the this-qualified DecomposePath targets are fields. Import fills the import
    /// source; other types fill the export or backup target. Returns false on cancel and leaves
    /// every field unchanged.
    /// </summary>
    public bool ShowToolFileDialog(UserSettingsToolType toolType, string appSettingsFolder, string settingsFileName) {

      FileDialog toolFileDialog;
      if (toolType == UserSettingsToolType.Import) {
        toolFileDialog = new OpenFileDialog();
      } else {
        toolFileDialog = new SaveFileDialog();
      }

      toolFileDialog.InitialDirectory = appSettingsFolder;
      toolFileDialog.FileName = settingsFileName;
      toolFileDialog.Filter = GlossaryRes.UserSettingsFileFilter + "|" + GlossaryRes.AnyFileFilter;
      toolFileDialog.FilterIndex = 1;

      DialogResult result;
      IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
      // Modal mode brackets the dialog and is left in finally, so it is left even if ShowDialog
      // throws.
      if (windowService != null) {
        windowService.EnterModalMode(IntPtr.Zero);
      }
      try {
        result = toolFileDialog.ShowDialog(windowService != null ? windowService.DialogOwner : ServiceManager.MainWindow);
      } finally {
        if (windowService != null) {
          windowService.LeaveModalMode();
        }
      }
      if (result == DialogResult.OK) {
        if (toolType == UserSettingsToolType.Import) {
          FileUtils.DecomposePath(toolFileDialog.FileName, ref this.newAppSettingsFolder, ref this.newSettingsFileName);
        } else {
          FileUtils.DecomposePath(toolFileDialog.FileName, ref this.appSettingsFolder, ref this.settingsFileName);
        }

        return true;
      } else {
        return false;
      }
    }

    /// <summary>
    /// Handlers are combined into executionFinishEvent, the same delegate that GetProperty hands
    /// out.
    /// </summary>
    public event EventHandler<StringEventArgs> ExecutionFinishEvent {
      add { executionFinishEvent = (EventHandler<StringEventArgs>)(Delegate.Combine(executionFinishEvent, value)); }
      remove { executionFinishEvent = (EventHandler<StringEventArgs>)(Delegate.Remove(executionFinishEvent, value)); }
    }

    #endregion
    #endregion public

    #region private

    #region private properties

    /// <summary>
    /// Registry path under the shell root that holds the wizard's own last-used folder; FoldersKey
    /// is the shared fallback read when that value is empty.
    /// </summary>
    static string Key {
      get { return ServiceManager.Shell.GetRegistryRoot() + "Dialogs\\Wizards"; }
    }

    static string FoldersKey {
      get { return ServiceManager.Shell.GetRegistryRoot() + "Folders\\"; }
    }

    /// <summary>
    /// A relative combination, such as an empty folder with backup.settings, is resolved against
    /// the process's current directory.
    /// </summary>
    string ActualPath() {
      string path = Path.Combine(this.appSettingsFolder, this.settingsFileName);
      if (!Path.IsPathRooted(path)) {
        path = Path.GetFullPath(path);
      }
      return path;
    }

    /// <summary>
    /// Unlike ActualPath, the import path is not made absolute.
    /// </summary>
    string ActualNewPath() {
      return Path.Combine(this.newAppSettingsFolder, this.newSettingsFileName);
    }

    #endregion

    #region private methods

    /// <summary>
    /// Picks the folder in three steps. It first takes the wizard's own registry value if that is
    /// non-empty. Otherwise it takes the Folders key value if that directory exists, and failing
    /// that the user's Documents folder. The first value is used without checking that its
    /// directory exists.
    /// </summary>
    void CreateFolderForSettingsPath() {
      string name = UserSettingsWizard.Key;
      RegistryKey subKey = null;
      try {
        subKey = Registry.CurrentUser.CreateSubKey(name);
        this.appSettingsFolder = subKey.GetValue("UserSettingsFolder") as string;
        if (string.IsNullOrEmpty(this.appSettingsFolder)) {
          // The first key is closed before subKey is reassigned, so the finally block closes the
          // second one.
          subKey.Close();
          subKey = Registry.CurrentUser.CreateSubKey(UserSettingsWizard.FoldersKey);
          this.appSettingsFolder = subKey.GetValue("UserSettingsFolder") as string;
          if (!Directory.Exists(this.appSettingsFolder)) {
            this.appSettingsFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
          }
        }
      } finally {
        if (subKey != null)
          subKey.Close();
      }
    }

    /// <summary>
    /// Writes the folder under Key only when needSave is set and the stored value is missing or
    /// different.
    /// </summary>
    void SaveFolderForSettingsPath() {
      if (!this.needSave) {
        return;
      }
      RegistryKey subKey = null;
      try {
        subKey = Registry.CurrentUser.CreateSubKey(UserSettingsWizard.Key);
        string lastFolder = subKey.GetValue("UserSettingsFolder") as string;
        if (string.IsNullOrEmpty(lastFolder) || lastFolder != this.appSettingsFolder) {
          subKey.SetValue("UserSettingsFolder", this.appSettingsFolder);
        }
      } finally {
        if (subKey != null)
          subKey.Close();
      }
    }

    #region overrides

    protected override void SetupVisualStyle() {
      // Reloads the header image before base styling runs, with the same arguments as the
      // constructor.
      this.HeaderImage = XamlImage.Load(ShellImages.ExportImportSettings64, 64, 64, true);
      base.SetupVisualStyle();
    }

    /// <summary>
    /// Dispatches on the property name. Unknown names are ignored, and a value of the wrong type
    /// throws InvalidCastException. The action type goes through SetActionType, which may clear the
    /// file name, and the finish event is added to rather than replaced.
    /// </summary>
    public override void SetProperty(string name, object value) {

      if (name == "WizardPropertyActionType") {
        this.SetActionType((UserSettingsActionType)value);

      } else if (name == "WizardPropertySettingsPath") {
        this.appSettingsFolder = value.ToString();

      } else if (name == "WizardPropertySettingsFileName") {
        this.settingsFileName = value.ToString();

      } else if (name == "WizardPropertySettingsNeedSave") {
        this.needSave = (bool)value;

      } else if (name == "WizardPropertyUserSettings") {
        this.appSettings = (List<SettingsWrapper>)value;

      } else if (name == "WizardPropertyExecutionFinishEvent") {
        this.ExecutionFinishEvent += (EventHandler<StringEventArgs>)value;
      }
    }

    /// <summary>
    /// Returns null for unknown names. The user settings list can be set but not read here, and the
    /// import path can be read but not set.
    /// </summary>
    public override object GetProperty(string name) {
      object result = null;
      if (name == "WizardPropertyActionType") {
        result = this.actionType;
      } else if (name == "WizardPropertySettingsPath") {
        result = this.appSettingsFolder;
      } else if (name == "WizardPropertySettingsFileName") {
        result = this.settingsFileName;
      } else if (name == "WizardPropertyNewSettingsPath") {
        result = this.newAppSettingsFolder;
      } else if (name == "WizardPropertyNewSettingsFileName") {
        result = this.newSettingsFileName;
      } else if (name == "WizardPropertySettingsNeedSave") {
        result = this.needSave;
      } else if (name == "WizardPropertyExecutionFinishEvent") {
        result = this.executionFinishEvent;
      }

      return result;

    }

    public override bool IsPropertySupported(string name) {
      return false;
    }

    /// <summary>
    /// Registers nine pages. SaveSettingsPage, SettingsSelectionPage and FinishPage are each
    /// registered under several ids, so every action path gets its own page with its own help
    /// keyword.
    /// </summary>
    protected override void RegisterPages() {
      this.RegisterPage(
       pageType: typeof(MainSettingsPage),
       pageId: PageMainSettings,
       pageCaption: ShellSR.PageMainSettingsCaption,
       pageDescription: ShellSR.PageMainSettingsDescription,
       helpKeyword: CommonHelpKeywords.StartSettingsPage);

      this.RegisterPage(
        pageType: typeof(SaveSettingsPage),
        pageId: PageSaveSettingsReset,
        pageCaption: ShellSR.PageSaveSettingsCaption,
        pageDescription: ShellSR.PageSaveSettingsDescription,
        helpKeyword: CommonHelpKeywords.SaveSettingsPageReset);

      this.RegisterPage(
        pageType: typeof(SettingsSelectionPage),
        pageId: PageSettingsSelectionExport,
        pageCaption: ShellSR.PageSettingsSelectionCaptionExport,
        pageDescription: ShellSR.PageSettingsSelectionDescriptionExport,
        helpKeyword: CommonHelpKeywords.SettingsSelectionPageExport);

      this.RegisterPage(
       pageType: typeof(SaveSettingsPage),
       pageId: PageSaveSettingsExport,
       pageCaption: ShellSR.PageSaveSettingsCaption,
       pageDescription: ShellSR.PageSaveSettingsDescription,
       helpKeyword: CommonHelpKeywords.SaveSettingsPageExport);

      this.RegisterPage(
       pageType: typeof(SaveSettingsPage),
       pageId: PageSaveSettingsImport,
       pageCaption: ShellSR.PageSaveSettingsCaption,
       pageDescription: ShellSR.PageSaveSettingsDescription,
       helpKeyword: CommonHelpKeywords.SaveSettingsPageImport);

      this.RegisterPage(
       pageType: typeof(SettingsSelectionPage),
       pageId: PageSettingsSelectionImport,
       pageCaption: ShellSR.PageSettingsSelectionCaptionImport,
       pageDescription: ShellSR.PageSettingsSelectionDescriptionImport,
       helpKeyword: CommonHelpKeywords.SettingsSelectionPageImport);

      this.RegisterPage(
        pageType: typeof(FinishPage),
        pageId: PageSettingsImportFinish,
        pageCaption: ShellSR.PageSettingsImportFinish,
        pageDescription: ShellSR.FinishPage_Description,
        helpKeyword: CommonHelpKeywords.SettingsFinishPageImport);

      this.RegisterPage(
        pageType: typeof(FinishPage),
        pageId: PageSettingsExportFinish,
        pageCaption: ShellSR.PageSettingsExportFinish,
        pageDescription: ShellSR.FinishPage_Description,
        helpKeyword: CommonHelpKeywords.SettingsFinishPageExport);

      this.RegisterPage(
        pageType: typeof(FinishPage),
        pageId: PageSettingsResetFinish,
        pageCaption: ShellSR.PageSettingsResetFinish,
        pageDescription: ShellSR.FinishPage_Description,
        helpKeyword: CommonHelpKeywords.SettingsFinishPageReset);
    }

    protected override bool CanShowPage(bool next, string currentPageId, string additionalPageId) {
      if (next)
        return CanShowForward(currentPageId, additionalPageId);
      else
        return CanShowBackward(currentPageId, additionalPageId);
    }

    /// <summary>
    /// An empty or null current id is always allowed. The listed moves onto finish pages pass
    /// whatever the action type is. Every other move depends on the action type, and an action type
    /// outside the three handled allows none.
    /// </summary>
    bool CanShowForward(string currentPageId, string additionalPageId) {

      if (string.IsNullOrEmpty(currentPageId)) {
        return true;
      }

      if (currentPageId == PageSettingsSelectionImport && additionalPageId == PageSettingsImportFinish
        || currentPageId == PageSettingsSelectionExport && additionalPageId == PageSettingsImportFinish
        || currentPageId == PageSaveSettingsImport && additionalPageId == PageSettingsImportFinish
        || currentPageId == PageSaveSettingsExport && additionalPageId == PageSettingsExportFinish
        || currentPageId == PageSaveSettingsReset && additionalPageId == PageSettingsResetFinish) {
        return true;

      } else if (this.actionType == UserSettingsActionType.Export) {
        return CanShowForwardExport(currentPageId, additionalPageId);

      } else if (this.actionType == UserSettingsActionType.Import) {
        return CanShowForwardImport(currentPageId, additionalPageId);

      } else if (this.actionType == UserSettingsActionType.ResetToDefaults) {
        return CanShowForwardReset(currentPageId, additionalPageId);
      } else {
        return false;
      }

    }

    /// <summary>
    /// Export path forward: main, export selection, export save.
    /// </summary>
    static bool CanShowForwardExport(string currentPageId, string additionalPageId) {
      return
        currentPageId == PageMainSettings && additionalPageId == PageSettingsSelectionExport
        || currentPageId == PageSettingsSelectionExport && additionalPageId == PageSaveSettingsExport;
    }

    /// <summary>
    /// Import path forward: main, import save, import selection.
    /// </summary>
    static bool CanShowForwardImport(string currentPageId, string additionalPageId) {

      return currentPageId == PageMainSettings && additionalPageId == PageSaveSettingsImport
        || currentPageId == PageSaveSettingsImport && additionalPageId == PageSettingsSelectionImport;

    }

    static bool CanShowForwardReset(string currentPageId, string additionalPageId) {

      return currentPageId == PageMainSettings && additionalPageId == PageSaveSettingsReset;

    }

    /// <summary>
    /// Backward moves undo the forward paths one step at a time. No backward move out of a finish
    /// page is ever allowed.
    /// </summary>
    bool CanShowBackward(string currentPageId, string additionalPageId) {
      if (this.actionType == UserSettingsActionType.Export) {
        return CanShowBackwardExport(currentPageId, additionalPageId);

      } else if (this.actionType == UserSettingsActionType.Import) {
        return CanShowBackwardImport(currentPageId, additionalPageId);

      } else if (this.actionType == UserSettingsActionType.ResetToDefaults) {
        return CanShowBackwardReset(currentPageId, additionalPageId);
      } else {
        return false;
      }
    }

    static bool CanShowBackwardExport(string currentPageId, string additionalPageId) {
      return currentPageId == PageSettingsSelectionExport && additionalPageId == PageMainSettings
        || currentPageId == PageSaveSettingsExport && additionalPageId == PageSettingsSelectionExport;
    }

    static bool CanShowBackwardImport(string currentPageId, string additionalPageId) {

      return currentPageId == PageSettingsSelectionImport && additionalPageId == PageSaveSettingsImport
        || currentPageId == PageSaveSettingsImport && additionalPageId == PageMainSettings;

    }

    static bool CanShowBackwardReset(string currentPageId, string additionalPageId) {

      return currentPageId == PageSaveSettingsReset && additionalPageId == PageMainSettings;

    }

    /// <summary>
    /// Decides from CurrentPageId rather than from the pageId argument, which is only passed to the
    /// base for other pages. Selection and save pages get Next activated, and finish pages lose
    /// Back and Help.
    /// </summary>
    protected override UISequenceSteps GetUISequenceStep(string pageId) {
      if (this.CurrentPageId == PageSettingsSelectionExport
          || this.CurrentPageId == PageSettingsSelectionImport
          || this.CurrentPageId == PageSaveSettingsExport
          || this.CurrentPageId == PageSaveSettingsReset
          || this.CurrentPageId == PageSaveSettingsImport) {

        return UISequenceSteps.NextActivated;
      } else if (this.CurrentPageId == PageSettingsImportFinish
          || this.CurrentPageId == PageSettingsExportFinish
          || this.CurrentPageId == PageSettingsResetFinish) {

        return UISequenceSteps.BackButtonDeactivated | UISequenceSteps.HelpButtonDeactivated;
      } else {
        return base.GetUISequenceStep(pageId);
      }
    }

    /// <summary>
    /// The folder is saved before the operation runs. An action type outside the three cases runs
    /// nothing.
    /// </summary>
    protected override void DoExecuteInternal() {
      this.SaveFolderForSettingsPath();

      switch (this.actionType) {
        case UserSettingsActionType.Export:
          this.RunExportSettings();
          break;
        case UserSettingsActionType.Import:
          this.RunImport();
          break;
        case UserSettingsActionType.ResetToDefaults:
          this.RunReset();
          break;
      }
    }

    /// <summary>
    /// Only the three save pages get extra checks, and only when base validation passes,
    /// readyForClose is set and needSave holds. With a file name, a passing ValidateFile stores the
    /// normalized folder and name. Without one, GetFullPath only checks that the folder is a usable
    /// path. A name with no extension then gets .settings appended, so backup becomes
    /// backup.settings while backup.xml stays as is.
    /// </summary>
    protected override bool IsPageValid(string pageId) {
      if (!base.IsPageValid(pageId)) {
        return false;
      }

      if (pageId == PageSaveSettingsReset || pageId == PageSaveSettingsExport || pageId == PageSaveSettingsImport) {
        if (!this.readyForClose || !this.needSave) {
          return true;
        }
        Exception pathEx = null;
        try {
          if (!string.IsNullOrWhiteSpace(this.settingsFileName)) {
            string path = ActualPath();
            this.readyForClose = !ValidateFile(ref path, false);
            if (!this.readyForClose) {
              this.appSettingsFolder = Path.GetDirectoryName(path);
              this.settingsFileName = Path.GetFileName(path);
            }
          } else {
            Path.GetFullPath(this.appSettingsFolder); // only for validation path
            this.readyForClose = false;
          }
          if (!Path.HasExtension(this.settingsFileName)) {
            this.settingsFileName += ".settings";
          }
        } catch (ArgumentException argEx) {
          pathEx = argEx;
        } catch (System.Security.SecurityException secEx) {
          pathEx = secEx;
        } catch (NotSupportedException unsEx) {
          pathEx = unsEx;
        } catch (PathTooLongException ptlEx) {
          pathEx = ptlEx;
        }
        // Path errors are shown as a warning; a null folder makes Path.Combine throw
        // ArgumentNullException, which the ArgumentException catch takes. If the throw comes
        // before readyForClose is reassigned, it is still true and the page stays invalid.
        if (pathEx != null) {
          ServiceManager.Messages.ShowWarning(null, pathEx.Message);
        }
        return !this.readyForClose;
      }
      return true;
    }

    /// <summary>
    /// On success the message is rebuilt from the action and path; on failure it is the last
    /// message the completion handler stored.
    /// </summary>
    protected override void SetResultMessages() {
      this.wizardResult.Description = executeResult ? this.GetResultMessage(executeResult, null) : errorMessage;
    }

    /// <summary>
    /// Only a real change clears the file name and reloads the folder from the registry, dropping
    /// any folder chosen for the previous action.
    /// </summary>
    void SetActionType(UserSettingsActionType actionType) {
      if (this.actionType != actionType) {
        this.actionType = actionType;
        this.settingsFileName = null;

        this.CreateFolderForSettingsPath();
      }
    }

    /// <summary>
    /// With needSave, the current settings from the user settings service are first exported to
    /// ActualPath. Then the file at ActualNewPath is imported into appSettings.
    /// </summary>
    void RunImport() {
      if (this.needSave)
        ExportImportSettings.ExportSettings(ActualPath(), (List<SettingsWrapper>)((UserSettingsService)ServiceManager.GetService<IUserSettingsService>()).Settings, completeHandler);
      ExportImportSettings.ImportSettings(ActualNewPath(), appSettings, completeHandler);
    }

    /// <summary>
    /// Export names ActualPath, import names ActualNewPath and reset names no path. An exception
    /// message follows after a blank line. A failed import, for example, gives the fail text, a
    /// newline, the source path, two newlines, then the exception message.
    /// </summary>
    string GetResultMessage(bool success, Exception ex) {
      string message = null;
      if (this.actionType == UserSettingsActionType.Export) {
        message = success ? ShellSR.UserSettingsSuccessExportedTo : ShellSR.UserSettingsFailExportedTo;
        message = message + Environment.NewLine + ActualPath();
      } else if (this.actionType == UserSettingsActionType.Import) {
        message = success ? ShellSR.UserSettingsSuccessImportedFrom : ShellSR.UserSettingsFailImportedFrom;
        message = message + Environment.NewLine + ActualNewPath();
      } else {
        message = success ? ShellSR.UserSettingsSuccessReset : ShellSR.UserSettingsFailReset;
      }
      if (ex != null) {
        message = message + Environment.NewLine + Environment.NewLine + ex.Message;
      }
      return message;
    }

    #endregion

    #region handlers

    #region templates operation with extension

    /// <summary>
    /// The same live settings list is exported to ActualPath when needSave holds and then reset.
    /// </summary>
    void RunReset() {
      List<SettingsWrapper> settings = (List<SettingsWrapper>)((UserSettingsService)ServiceManager.GetService<IUserSettingsService>()).Settings;
      if (this.needSave) {
        ExportImportSettings.ExportSettings(ActualPath(), settings, completeHandler);
      }
      ExportImportSettings.ResetSettings(settings, completeHandler, true);
    }

    /// <summary>
    /// Exports only the list passed in through SetProperty, not the service's full settings.
    /// </summary>
    void RunExportSettings() {
      ExportImportSettings.ExportSettings(ActualPath(), appSettings, completeHandler);
    }

    /// <summary>
    /// A call with neither settings nor an exception clears abort and counts as success. Any other
    /// call marks the run failed and overwrites errorMessage, so the last failure wins, and abort
    /// is left as passed. If the finish page is already showing, it is reloaded to display the
    /// message.
    /// </summary>
    private void Extension_OperationAddingSettingsComplete(SettingsWrapper wrapper, IUserSettings settings, Exception ex, ref bool abort) {
      if (settings == null && ex == null) {
        abort = false;
        return;
      }
      executeResult = false;
      errorMessage = GetResultMessage(false, ex);

      if (this.CurrentPage is FinishPage) {
        ((WizardPage)CurrentPage).NextTimeReload();
        CurrentPage.LoadState();
      }
    }
    #endregion
    #endregion handlers

    #endregion private

    #endregion
  }

  #endregion

}
