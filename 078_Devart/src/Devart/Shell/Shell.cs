/*
 * Builds the generic front end of a DevExpress-based shell and adjusts the thread culture. The
 * constructor swaps the thread culture for a blend of invariant and user settings. SetupUI then
 * brings up core services, registers the Standard command group and calls SetupGenericUI to add
 * menu commands and a text-editor popup. RegisterCommandHandlers binds static handlers, which find
 * their target from the active window each time they run. Feature flags and UI settings from the
 * ShellInitParameters given to the constructor decide which commands exist, and creators
 * registered by GUID supply the message, popup and visual-style services.
 */
using System;
using System.IO;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

using DevExpress.Skins;
using DevExpress.LookAndFeel;

using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.IocService;

namespace Devart.Shell
{
  /// <summary>
  /// Custom shell class port to DevExpress-based shell
  /// </summary>
  [Guid("DC9AE732-CD96-46B6-A75E-3FCB47A3122E")]
  public abstract class Shell : ShellBase, IService
  {
    /// <summary>
    /// Adds standard commands to ICommandBarService and ICommandService.
    /// </summary>
    protected void SetupGenericUI()
    {
      ICommandService cmd = ServiceManager.Commands;
      ICommandBarService bars = ServiceManager.CommandBars;
      // The cast relies on InitParameters holding a ShellInitParameters; its Features and UI
      // flags, read below, decide which commands are added and with what text.
      ShellInitParameters parameters = (ShellInitParameters)InitParameters;

      #region Commands
      #region File
      // Both branches register the same NewFile command name and differ only in display text, so
      // handlers bound to NewFile work with either UI.MenuFileNew setting.
      if (parameters.UI.MenuFileNew)
        cmd.AddCommand("NewFile", "Standard", "File", ShellSR.NewFileCmdText,
          ShellSR.NewFileCmdTooltip, 43, CommandBehaviour.DropDown);
      else
        cmd.AddCommand("NewFile", "Standard", "File", ShellSR.NewFileCmdText2,
          ShellSR.NewFileCmdTooltip, 43, CommandBehaviour.DropDown);
      cmd.AddCommand("Open", "Standard", "File", ShellSR.OpenFileCmdText,
        ShellSR.OpenFileCmdTooltip, 1, CommandBehaviour.PopulateDropDown | CommandBehaviour.DropDown);
      cmd.AddCommand("Close", "Standard", "File", ShellSR.FileCloseCmdText,
        ShellSR.FileCloseCmdTooltip, -1, CommandBehaviour.UpdateFromOuterThread | CommandBehaviour.EditCommand);
      cmd.AddCommand("Save", "Standard", "File", ShellSR.SaveFileCmdText, null,
        2, CommandBehaviour.UpdateFromOuterThread | CommandBehaviour.EditCommand);
      cmd.AddCommand("SaveAs", "Standard", "File", ShellSR.FileSaveAsCmdText,
        ShellSR.FileSaveAsCmdTooltip, -1, CommandBehaviour.UpdateFromOuterThread | CommandBehaviour.EditCommand);
      cmd.AddCommand("SaveAll", "Standard", "File", ShellSR.SaveAllCmdText,
        ShellSR.SaveAllCmdTooltip, 3, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("PageSetup", "Standard", "File", ShellSR.FilePageSetupCmdText,
        ShellSR.FilePageSetupCmdTooltip, 4, CommandBehaviour.Indicator);
      cmd.AddCommand("PrintSetup", "Standard", "File", ShellSR.PrintSetupCmdText,
        ShellSR.PrintSetupCmdTolTip, -1, CommandBehaviour.Indicator);
      cmd.AddCommand("Print", "Standard", "File", ShellSR.FilePrintCmdText,
        ShellSR.FilePrintCmdTooltip, 5, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("Exit", "Standard", "File", ShellSR.ExitCmdText,
        ShellSR.ExitCmdTooltip, -1, CommandBehaviour.DropDown);
      #endregion

      #region Edit
      cmd.AddCommand("Cut", "Standard", "Edit", ShellSR.CutCmdText,
        ShellSR.CutCmdTooltip, 6, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("Copy", "Standard", "Edit", ShellSR.CopyCmdText,
        ShellSR.CopyCmdTooltip, 7, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("Paste", "Standard", "Edit", ShellSR.PasteCmdText,
        ShellSR.PasteCmdTooltip, 8, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("Delete", "Standard", "Edit", ShellSR.EditDeleteCmdText,
        ShellSR.EditDeleteCmdTooltip, 9, CommandBehaviour.UpdateFromOuterThread | CommandBehaviour.EditCommand);
      cmd.AddCommand("Rename", "Standard", "Edit", ShellSR.RenameCmdText,
        ShellSR.RenameCmdTooltip, -1, CommandBehaviour.SystemCommand2);
      cmd.AddCommand("Undo", "Standard", "Edit", ShellSR.UndoCmdText,
        ShellSR.UndoCmdTooltip, 10, CommandBehaviour.UpdateFromOuterThread | CommandBehaviour.EditCommand);
      cmd.AddCommand("Redo", "Standard", "Edit", ShellSR.RedoCmdText,
        ShellSR.RedoCmdTooltip, 11, CommandBehaviour.UpdateFromOuterThread | CommandBehaviour.EditCommand);
      cmd.AddCommand("SelectAll", "Standard", "Edit", ShellSR.SelectAllCmdText,
        ShellSR.SelectAllCmdTooltip, -1, CommandBehaviour.Indicator);
      cmd.AddCommand("ClearAll", "Standard", "Edit", ShellSR.ClearAllCmdText,
        ShellSR.ClearAllCmdTooltip, -1, CommandBehaviour.Indicator);
      cmd.AddCommand("GoToError", "Standard", "Edit", ShellSR.GoToErrorCmdText,
        ShellSR.GoToErrorCmdTooltip, -1, CommandBehaviour.Indicator);
      // The Find family is added only with the FindReplace feature, and
      // RegisterGenericCommandHandlers tests the same flag before binding the Find handler.
      // ShowFindResults is filed under View but lives in this block, so it disappears with the
      // flag too.
      if (parameters.Features.FindReplace)
      {
        cmd.AddCommand("Find", "Standard", "Edit", ShellSR.EditFindCmdText,
          ShellSR.EditFindCmdTooltip, 12, CommandBehaviour.PopulateDropDown | CommandBehaviour.DropDown);
        cmd.AddCommand("FindNext", "Standard", "Edit", ShellSR.EditFindNextCmdText,
          ShellSR.EditFindNextCmdTooltip, -1, CommandBehaviour.UpdateFromOuterThread);
        cmd.AddCommand("FindNextSelected", "Standard", "Edit", null, null,
          -1, CommandBehaviour.UpdateFromOuterThread);
        cmd.AddCommand("FindPrevious", "Standard", "Edit", ShellSR.EditFindPreviousCmdText,
          ShellSR.EditFindPreviousCmdTooltip, -1, CommandBehaviour.UpdateFromOuterThread);
        cmd.AddCommand("FindPreviousSelected", "Standard", "Edit", null, null,
          -1, CommandBehaviour.UpdateFromOuterThread);
        cmd.AddCommand("IncSearch", "Standard", "Edit", ShellSR.EditIncSearchCmdText,
          ShellSR.EditIncSearchCmdTooltip, -1, CommandBehaviour.UpdateFromOuterThread);
        cmd.AddCommand("IncSearchReverse", "Standard", "Edit", ShellSR.EditReverseIncSearchCmdText,
          ShellSR.EditReverseIncSearchCmdTooltip, -1, CommandBehaviour.UpdateFromOuterThread);
        cmd.AddCommand("IncSearchFromBegin", "Standard", "Edit", ShellSR.EditIncSearchFromBeginCmdText,
          ShellSR.EditIncSearchFromBeginCmdTooltip, -1, CommandBehaviour.UpdateFromOuterThread);
        cmd.AddCommand("Replace", "Standard", "Edit", ShellSR.EditFindReplaceCmdText,
          ShellSR.EditFindReplaceCmdTooltip, 13, CommandBehaviour.DropDown);
        cmd.AddCommand("FindInFiles", "Standard", "Edit", ShellSR.EditFindInFilesCmdText,
          ShellSR.EditFindInFilesCmdTooltip, 14, CommandBehaviour.DropDown);
        cmd.AddCommand("ReplaceInFiles", "Standard", "Edit", ShellSR.EditReplaceInFilesCmdText,
          ShellSR.EditReplaceInFilesCmdTooltip, 15, CommandBehaviour.DropDown);
        cmd.AddCommand("ShowFindResults", "Standard", "View", ShellSR.ViewFindTextResultsCmdText,
          ShellSR.ViewFindTextResultsCmdTooltip, 30, CommandBehaviour.DropDown);
      }
      cmd.AddCommand("AddFolder", "Standard", "Edit", ShellSR.AddFolderCmdText, 
        ShellSR.AddFolderCmdTooltip, 41, CommandBehaviour.UpdateFromOuterThread);
      #endregion

      #region View
      cmd.AddCommand("SyncDocOutline", "Standard", "View", ShellSR.SyncDocOutlineCmdText,
        ShellSR.SyncDocOutlineCmdTooltip, -1, CommandBehaviour.Indicator);
      cmd.AddCommand("Refresh", "Standard", "View", ShellSR.RefreshCmdText,
        ShellSR.RefreshCmdTooltip, 53, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("StopRefresh", "Standard", "View", ShellSR.StopRefreshCmdText,
        ShellSR.StopRefreshCmdTooltip, 54, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("HierarchyNavigationBackward", "Standard", "View", ShellSR.HierarchyNavigationBackwardCmdText,
        ShellSR.HierarchyNavigationBackwardCmdToolTip, 64, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("HierarchyNavigationForward", "Standard", "View", ShellSR.HierarchyNavigationForwardCmdText,
        ShellSR.HierarchyNavigationForwardCmdToolTip, 65, CommandBehaviour.UpdateFromOuterThread);
      cmd.AddCommand("ShowStartPage", "Standard", "View", ShellSR.ViewStartPageCmdText,
        ShellSR.ViewStartPageCmdTooltip, 25, CommandBehaviour.DropDown);
      // Each tool-window command below exists only when its matching feature flag is on; with the
      // flag off no command by that name is registered at all.
      if (parameters.Features.DocumentOutline)
        cmd.AddCommand("ShowDocOutline", "Standard", "View", ShellSR.ViewDocOutlineCmdText,
          ShellSR.ViewDocOutlineCmdTooltip, 32, CommandBehaviour.DropDown);
      if (parameters.Features.OutputWindow)
        cmd.AddCommand("ShowOutput", "Standard", "View", ShellSR.ViewOutputCmdText,
          ShellSR.ViewOutputCmdTooltip, 27, CommandBehaviour.DropDown);
      if (parameters.Features.ErrorList)
        cmd.AddCommand("ShowErrorList", "Standard", "View", ShellSR.ViewErrorListCmdText,
          ShellSR.ViewErrorListCmdTooltip, 28, CommandBehaviour.DropDown);
      if (parameters.Features.PropertyBrowser)
        cmd.AddCommand("ShowProperties", "Standard", "View", ShellSR.PropertiesCmdText,
          ShellSR.PropertiesCmdTooltip, 26, CommandBehaviour.DropDown | CommandBehaviour.PopulateDropDown);
      #endregion

      #region Tools
      cmd.AddCommand("CustomizeUI", "Standard", "Tools", ShellSR.ViewCustomizeCmdText,
        ShellSR.ViewCustomizeCmdTooltip, -1, CommandBehaviour.DropDown);
      cmd.AddCommand("ResetToolbars", "Standard", "Tools", ShellSR.ToolsResetToolbarsCmdText,
        ShellSR.ToolsResetToolbarsCmdTooltip, -1, CommandBehaviour.DropDown);
      if (parameters.Features.SettingsManagment)
        cmd.AddCommand("SettingsWizard", "Standard", "Tools", ShellSR.ManageSettingCmdText,
          ShellSR.ManageSettingCmdTooltip, -1, CommandBehaviour.DropDown);
      if(parameters.Features.OptionsWindow)
        cmd.AddCommand("Options", "Standard", "Tools", ShellSR.ViewOptionsCmdText,
          ShellSR.ViewOptionsCmdTooltip, 20, CommandBehaviour.DropDown);
      #endregion

      #region Help
      cmd.AddCommand("F1Help", "Standard", "Help", ShellSR.HelpCmdText,
        ShellSR.HelpCmdTooltip, 33, CommandBehaviour.DropDown);
      cmd.AddCommand("Feedback", "Standard", "Help", ShellSR.FeedbackCmdText,
        ShellSR.FeedbackCmdTooltip, -1, CommandBehaviour.DropDown);
      cmd.AddCommand("SuggestFeature", "Standard", "Help", ShellSR.SuggestFeatureCmdText,
        ShellSR.SuggestFeatureCmdTooltip, -1, CommandBehaviour.DropDown);
      cmd.AddCommand("CheckUpdates", "Standard", "Help", ShellSR.CheckUpdatesCmdText,
        String.Empty, -1, CommandBehaviour.SystemCommand);
      cmd.AddCommand("About", "Standard", "Help", ShellSR.AboutCmdText,
        ShellSR.AboutCmdTooltip, -1, CommandBehaviour.PopulateDropDown | CommandBehaviour.DropDown);
      #endregion

      #region Other
			cmd.AddCommand("NoCommands", "Standard", null, ShellSR.NoCommandsCmdText,
				ShellSR.NoCommandsCmdText, -1, CommandBehaviour.UpdateFromOuterThread);
			// DocView_Invoke steps forward only for the exact name NextDocView and backward for
			// any other name, so these two names carry the direction.
			cmd.AddCommand("NextDocView", "Standard", "Window", null, null, -1, CommandBehaviour.SystemCommand);
			cmd.AddCommand("PrevDocView", "Standard", "Window", null, null, -1, CommandBehaviour.SystemCommand);
			#endregion
      #endregion

      #region Bars
			// The popup bar is created before its buttons, which attach to it by the name
			// PopupPlainTextEditor and each name a command added above in the Standard group.
			bars.AddCommandBar(CommandBarType.Popup, "PopupPlainTextEditor", null, null, 
        -1, false, null, null, Guid.Empty);

      bars.AddBarControl(CommandBarControlType.Button, "Cut", "Standard", "PopupPlainTextEditor", 1010, null);
      bars.AddBarControl(CommandBarControlType.Button, "Copy", "Standard", "PopupPlainTextEditor", 1020, null);
      bars.AddBarControl(CommandBarControlType.Button, "Paste", "Standard", "PopupPlainTextEditor", 1030, null);
      bars.AddBarControl(CommandBarControlType.Button, "SelectAll", "Standard", "PopupPlainTextEditor", 1510, null);
      bars.AddBarControl(CommandBarControlType.Button, "ClearAll", "Standard", "PopupPlainTextEditor", 1520, null);
      bars.AddBarControl(CommandBarControlType.Button, "GoToError", "Standard", "PopupPlainTextEditor", 2010, null);
      #endregion
    }

    /// <summary>
    /// Registers command handlers in ICommandTarget.
    /// </summary>
    protected void RegisterGenericCommandHandlers()
    {
      // The shell itself is the command target.
      ICommandTarget ct = this;
      if (((ShellInitParameters)InitParameters).Features.FindReplace)
        ct.RegisterCommandHandlers("Find", "Standard", new CommandHandler(FindReplace_Invoke), null);
      RegisterStandardHandlers(ct);
    }

    /// <summary>
    /// Static, with the target passed in, so the clipboard, Save and document-view handlers can be
    /// bound to any ICommandTarget and not only to this shell.
    /// </summary>
    internal static void RegisterStandardHandlers(ICommandTarget commandTarget)
    {
      commandTarget.RegisterCommandHandlers("Cut", "Standard", new CommandHandler(ClipboardCommands_Invoke), new CommandHandler(ClipboardCommands_Update));
      commandTarget.RegisterCommandHandlers("Copy", "Standard", new CommandHandler(ClipboardCommands_Invoke), new CommandHandler(ClipboardCommands_Update));
			commandTarget.RegisterCommandHandlers("Paste", "Standard", new CommandHandler(ClipboardCommands_Invoke), new CommandHandler(ClipboardCommands_Update));		
			commandTarget.RegisterCommandHandlers("Save", "Standard", new CommandHandler(Save_Invoke), new CommandHandler(Save_Update));
			commandTarget.RegisterCommandHandlers("NextDocView", "Standard", new CommandHandler(DocView_Invoke), null);
			commandTarget.RegisterCommandHandlers("PrevDocView", "Standard", new CommandHandler(DocView_Invoke), null);
    }

    #region Command Handlers
    /// <summary>
    /// Ignores the command and its arguments, starts the search through the static
    /// VsCoreEditorPane.RunSearch and leaves the status as it came in.
    /// </summary>
    static void FindReplace_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      Devart.Shell.Vs.VsCoreEditorPane.RunSearch();
    }

    /// <summary>
    /// The clipboard target is the active view's control for a document window, or the hosted
    /// control for a tool window. A document window with no active view falls through to the
    /// tool-window test. Any target found makes the status Handled, even if the command name is
    /// none of Paste, Copy or Cut.
    /// </summary>
    static void ClipboardCommands_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IClipboardUser clipUser = null;
      IWindow window = ServiceManager.Windows.ActiveWindow;
      if (window is IDocumentWindow && ((IDocumentWindow)window).ActiveView != null)
        clipUser = ((IDocumentWindow)window).ActiveView.Control as IClipboardUser;
      else if (window is IToolWindow)
        clipUser = ((IToolWindow)window).HostedControl as IClipboardUser;

      if (clipUser != null)
      {
        string cmdName = command.Name;
        if (cmdName == "Paste")
          clipUser.Paste();
        else if (cmdName == "Copy")
          clipUser.Copy();
        else if (cmdName == "Cut")
          clipUser.Cut();

        status = CommandStatus.Handled;
      }
      else
        status = CommandStatus.Unhandled;
    }

    /// <summary>
    /// Uses the same target lookup as ClipboardCommands_Invoke. When no target qualifies, the
    /// status is Unhandled and Visible and Enabled are left untouched.
    /// </summary>
    static void ClipboardCommands_Update(ICommand command, ref CommandStatus status, object instance)
    {
      bool isActiveWindowTextControl = false;
      IClipboardUser clipUser = null;
      IWindow window = ServiceManager.Windows.ActiveWindow;
      if (window is IDocumentWindow && ((IDocumentWindow)window).ActiveView != null)
        clipUser = ((IDocumentWindow)window).ActiveView.Control as IClipboardUser;
      else if (window is IToolWindow)
        clipUser = ((IToolWindow)window).HostedControl as IClipboardUser;

      bool Enabled = false;

      // Starting from false, this leaves the flag true exactly when the target implements
      // ITextEditor.
      isActiveWindowTextControl |= clipUser is ITextEditor;

      if (clipUser != null)
      {
          // An ITextEditor short-circuits past the cast. Any other target is cast to Control to
          // read ContainsFocus, so such a target has to be a Windows Forms control.
          if (isActiveWindowTextControl || ((Control)clipUser).ContainsFocus)
          {
              string cmdName = command.Name;
              if (cmdName == "Paste")
                  Enabled = clipUser.CanPaste;
              else if (cmdName == "Copy")
                  Enabled = clipUser.CanCopy;
              else if (cmdName == "Cut")
                  Enabled = clipUser.CanCut;

              command.Visible = true;
              command.Enabled = Enabled;
              status = CommandStatus.Handled;
              return;
          }
      }

      status = CommandStatus.Unhandled;
    }

		/// <summary>
		/// Rewrites the Save caption from the active document; without a document window the status
		/// is Unhandled and the command is left as it was.
		/// </summary>
		static void Save_Update(ICommand command, ref CommandStatus status, object instance)
		{
			IDocumentWindow win = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (win == null)
      {
        status = CommandStatus.Unhandled;
        return;
      }
			IDocument doc = win.Document;

			bool Enabled = false;
			bool Visible = true;
			string path = "";
			if (doc != null)
			{
				// && binds before ||, so this is Modified || (IsNew && IsFileDocument): a changed
				// document, or an unsaved new one the document service treats as a file. A new,
				// unmodified non-file document leaves Save disabled.
				Enabled = doc != null && (doc.Modified || doc.IsNew && ServiceManager.Documents.IsFileDocument(doc.Moniker));

				if (Enabled)
				{
					// A new document shows its name and a saved one its moniker, both shortened by
					// FileUtils.GetShortPath; when that result is empty the name is tried instead.
					path = FileUtils.GetShortPath(doc.IsNew ? doc.Name : doc.Moniker, 40);
					if (doc != null && string.IsNullOrEmpty(path))
						path = FileUtils.GetShortPath(doc.Name, 40);
				}
			}
			// A disabled Save, or one whose paths all came back empty, reads as the Save text
			// followed by "Selected Items".
			if (string.IsNullOrEmpty(path))
				path = "Selected Items";

			command.Text = ShellSR.SaveFileCmdText + " " + path;
			command.Enabled = Enabled;
			// Visible is never false here, so Save stays visible whenever a document window is
			// active.
			command.Visible = Visible;
		}

		static void Save_Invoke(Devart.Shell.ICommand command, ref CommandStatus status, object instance)
		{
			status = CommandStatus.Unhandled;
			return;
		}


		/// <summary>
		/// Moves to the next or previous visible view of the active document, wrapping at both
		/// ends. It tries at most Count - 1 other views, or every view when the active one is not found.
		/// </summary>
		static void DocView_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDocumentWindow win = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
			if (win == null)
			{
        status = CommandStatus.Unhandled;
        return;
			}
			IDocumentViewCollection views = win.Document.Views;
			// Example: three views with the second active (index 1) and NextDocView. The loop
			// below runs for i = 1 and 2, trying index 2 and then wrapping to 0, and stops at the
			// first visible view. PrevDocView from index 0 wraps to 2.
			int len = views.Count;
			int index = -1;
			for (int i = 0; i < len; i++)
				if (win.ActiveView == views[i])
				{
					index = i;
					break;
				}
			int delta = command.Name == "NextDocView" ? 1 : -1;
			// If the active view was not found, index starts at -1 and the loop runs len times.
			// NextDocView then tries 0, 1, 2 in turn, and PrevDocView first wraps to len - 1.
			for (int i = index < 0 ? 0 : 1; i < len; i++)
			{
				index += delta;
				if (index >= len)
					index = 0;
				else if (index < 0)
					index = len - 1;
				if (views[index].Visible)
					break;
			}
			// With no views the active view is not changed.
			if (len > 0)
				win.ActiveView = views[Math.Max(index, 0)];
		}

    #endregion
    #region ctor
    /// <summary>
    /// Constructor
    /// </summary>
    public Shell(ShellInitParameters parameters)
      : base(parameters)
    {
      // Defines Thread.CurrentThread.CurrentCulture
      CultureInfo invariantCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
      // The user's current culture stays in cultureInfo. ci serves only to build the RegionInfo,
      // falling back to the UI culture and then the installed UI culture when the earlier choice
      // fails CultureInfoIsValid.
      CultureInfo cultureInfo = Thread.CurrentThread.CurrentCulture;
      CultureInfo ci = null;

      if (CultureInfoIsValid(cultureInfo))
        ci = cultureInfo;
      else if (CultureInfoIsValid(CultureInfo.CurrentUICulture))
        ci = CultureInfo.CurrentUICulture;
      else
        ci = CultureInfo.InstalledUICulture;

      RegionInfo region = new RegionInfo(ci.LCID);

      // The formats copied in come from the original current culture, not from ci. Dates, numbers
      // and the list separator therefore follow the user, while the clone's other settings stay
      // those of the invariant culture.
      invariantCulture.DateTimeFormat = cultureInfo.DateTimeFormat;
      invariantCulture.NumberFormat = cultureInfo.NumberFormat;
      invariantCulture.TextInfo.ListSeparator = cultureInfo.TextInfo.ListSeparator;

      // Only the current thread's culture is replaced. ServiceManager receives the blended
      // culture, the untouched original culture and the region built from ci.
      Thread.CurrentThread.CurrentCulture = invariantCulture;

      ServiceManager.CultureInfo = invariantCulture;
      ServiceManager.OriginalCulture = cultureInfo;
      ServiceManager.OriginalRegionInfo = region;
    }

    /// <summary>
    /// Accepts only specific, non-custom cultures other than the invariant one, whose LCID is 127.
    /// RegionInfo cannot be built from neutral or invariant cultures, which is what the
    /// constructor's fallback chain steers around.
    /// </summary>
    private static bool CultureInfoIsValid(CultureInfo cultureInfo)
    {
      return (cultureInfo.CultureTypes & CultureTypes.NeutralCultures) == 0
        && (cultureInfo.CultureTypes & CultureTypes.UserCustomCulture) == 0
        && (cultureInfo.LCID != 127);
    }
    #endregion
    #region Initialization
    /// <summary>
    /// The name open file dialog caption
    /// </summary>
    protected virtual string OpenFileDialogCaption
    {
      // Returns null unless a derived class overrides it.
      get { return null; }
    }

    /// <summary>
    /// Shell starts initializing here
    /// </summary>
    public override void InitializeCore()
    {
      // Tracing starts before base initialization, and the CheckIntegrity hook runs only after
      // base.InitializeCore returns.
      Devart.Shell.Utils.Tracer.WriteStartLine();
      base.InitializeCore();

      CheckIntegrity();
    }

    /// <summary>
    /// Add IUIShell (Shell) to services
    /// </summary>
    protected override void RegisterCoreServices()
    {
      // Once the base services are registered, the shell adds itself as the IUIShell service under
      // that interface's GUID.
      base.RegisterCoreServices ();
      ServiceManager.AddService(typeof(IUIShell).GUID, this);

    }

    /// <summary>
    /// Empty hook called at the end of InitializeCore; a derived shell can override it.
    /// </summary>
    protected virtual void CheckIntegrity()
    {
    }

    /// <summary>
    /// Register factory for getting services
    /// </summary>
    protected override void RegisterObjectsWithGuid()
    {
      base.RegisterObjectsWithGuid();
      // Each registration pairs a service GUID with a creator delegate rather than with a ready
      // object.
      RegisterObjectWithGuid(typeof(IMessageService).GUID, new ObjectCreator(MessageServiceObjectCreator));
      RegisterObjectWithGuid(typeof(IPopupService).GUID, new ObjectCreator(PopupServiceObjectCreator));
      RegisterObjectWithGuid(typeof(IVisualStyleService).GUID, new ObjectCreator(VisualStyleServiceObjectCreator));
    }

    private object MessageServiceObjectCreator()
    {
      return new MessageService();
    }

    private object PopupServiceObjectCreator()
    {
      // The popup service is whatever GetService returns for ICommandBarService, so one object
      // answers both interfaces.
      return ServiceManager.GetService(typeof(ICommandBarService));
    }

    private object VisualStyleServiceObjectCreator()
    {
      return new VisualStyleService();
    }

    /// <summary>
    /// Not implemented
    /// </summary>
    public void Unload()
    {

    }

    /// <summary>
    /// Shell starts creates UI here
    /// </summary>
    public override void SetupUI()
    {
      // Base setup runs first. The GetService calls that follow are made for their side effect of
      // bringing the services up, before the Standard group is registered and SetupGenericUI adds
      // its commands into that group.
      base.SetupUI();

      ServiceManager.GetService(typeof(IOptionService)); // Ensure option service is up and running
      ServiceManager.GetService(typeof(IWindowService));
			ServiceManager.GetService(typeof(IOutputService));

			ServiceManager.GetService(typeof(IDocumentService));
			ServiceManager.Commands.RegisterCommandGroup("Standard", typeof(ShellBase).GUID);
      SetupGenericUI();
    }
    #endregion
    #region Command Support
    /// <summary>
    /// Registers default commands to the shell
    /// </summary>
    protected virtual void RegisterCommandHandlers()
    {
      // An override that skips this call leaves Cut, Copy, Paste, Save and the document-view
      // commands without their generic handlers.
      RegisterGenericCommandHandlers();
    }
    #endregion

    /// <summary>
    /// Enable images in popups
    /// </summary>
    protected override void OnServiceCreated(Guid serviceId, object service)
    {
      base.OnServiceCreated (serviceId, service);
      // Images are wired only when the created service is the image repository and a BarManager
      // global exists at that moment.
      if (serviceId == typeof(IImageRepository).GUID && ServiceManager.Globals.GetVariableExists("BarManager"))
        SetupImagesForBarManager(service as IImageRepository);
    }

    /// <summary>
    /// The global is cast to DevExpress.XtraBars.BarManager, whose image list is replaced by the
    /// repository's ImageList.
    /// </summary>
    protected virtual void SetupImagesForBarManager(IImageRepository service)
    {
      ((DevExpress.XtraBars.BarManager)ServiceManager.Globals["BarManager"]).Images = service.ImageList;
    }
  }
}
