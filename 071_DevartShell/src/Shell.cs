/*
 * Sets up the application shell: the constructor swaps the thread culture for an invariant clone
 * that carries the user's date, number and list-separator formats, and saves the original culture
 * and region in ServiceManager for code that needs them. SetupUI loads several core services,
 * registers the standard command group, then SetupGenericUI declares the standard menu commands,
 * one command per visual style and the plain text editor popup menu. The overridable
 * RegisterCommandHandlers attaches Invoke and Update handlers, gated by the same Features flags as
 * the commands they serve. The handlers are static and find their target at call time from
 * ServiceManager's active document, editor and window. The IUIShell members open files either as
 * projects or as editors, save and close projects and documents through the document service's
 * SaveItems, and drive the open-file dialog.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Resources;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Configuration;
using System.Collections.Generic;

using DevExpress.XtraBars.Docking2010.Views.Tabbed;

using Devart.Common;
using Devart.Shell.Interfaces;
using Devart.Shell.Interfaces.TextEditor;
using Devart.Shell.Interfaces.TextEditor.Highlighting;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Controls.Extensions;


namespace Devart.Shell
{
  /// <summary>
  /// Abstract base for concrete shells; RegisterCoreServices publishes this instance under the
  /// IUIShell GUID, and derived classes can adjust behaviour through the virtual CheckIntegrity,
  /// RegisterCommandHandlers, UpdateNewItemDialogInitParams and OpenFileDialogCaption members.
  /// </summary>
  [Guid("DC9AE732-CD96-46B6-A75E-3FCB47A3122E")]
  public abstract class Shell : ShellBase, IService, IUIShell
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <c>Shell</c> class.
    /// </summary>
    /// <param name="parameters">Initial shell parameters.</param>
    public Shell(ShellInitParameters parameters)
      : base(parameters)
    {
      // CultureInfo.InvariantCulture is read-only, so a clone is needed before its DateTimeFormat,
      // NumberFormat and ListSeparator can be assigned; comparison and casing stay invariant while
      // formatting follows the user's settings.
      CultureInfo invariantCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();

      // Captured before the thread culture is replaced further down, so OriginalCulture records
      // the user's real culture rather than the adjusted clone.
      var currentCulture = CultureInfo.CurrentCulture;
      CultureInfo regionalCulture = null;

      // RegionInfo cannot be built from neutral, user-custom or invariant cultures. This tries the
      // current culture first, then the UI culture, and finally the installed UI culture as the
      // last resort; where none of them has a region (the C locale), the current region is taken.
      if (IsCultureValidForRegionInfo(currentCulture))
        regionalCulture = currentCulture;
      else if (IsCultureValidForRegionInfo(CultureInfo.CurrentUICulture))
        regionalCulture = CultureInfo.CurrentUICulture;
      else
        regionalCulture = CultureInfo.InstalledUICulture;

      // The check is repeated because the installed UI culture, the last candidate, is taken
      // without testing; if it is also neutral, custom or invariant, the machine's current region
      // is used instead.
      var regionInfo = IsCultureValidForRegionInfo(regionalCulture) ? new RegionInfo(regionalCulture.LCID) : RegionInfo.CurrentRegion;

      // Only these three pieces come from the user's culture. Under de-DE, for example, 1.5 is
      // then shown as "1,5" and lists use the German list separator, while string comparison keeps
      // invariant rules.
      invariantCulture.DateTimeFormat = currentCulture.DateTimeFormat;
      invariantCulture.NumberFormat = currentCulture.NumberFormat;
      invariantCulture.TextInfo.ListSeparator = currentCulture.TextInfo.ListSeparator;


      // This changes only the calling thread; InitializeUICulture runs next and may change the UI
      // culture from configuration, independently of the formatting culture set here.
      Thread.CurrentThread.CurrentCulture = invariantCulture;
      InitializeUICulture();

      // ServiceManager keeps the adjusted culture for general formatting plus the untouched
      // culture and region for code that must present values the user's way.
      ServiceManager.CultureInfo = invariantCulture;
      ServiceManager.OriginalCulture = currentCulture;
      ServiceManager.OriginalRegionInfo = regionInfo;
    }

    /// <summary>
    /// Returns true only for a specific culture that is neither user-custom nor invariant. For
    /// example "en" is neutral and gives false, while "en-US" gives true.
    /// </summary>
    private static bool IsCultureValidForRegionInfo(CultureInfo culture)
    {
      return (culture.CultureTypes & CultureTypes.NeutralCultures) == 0 &&
        (culture.CultureTypes & CultureTypes.UserCustomCulture) == 0 &&
        culture.LCID != 127 /* Invariant culture */;
    }
    #endregion Constructors

    #region Methods

    /// <summary>
    /// Initialies and sets up generic UI.
    /// </summary>
    protected void SetupGenericUI()
    {
      // Declares every standard command. Each AddCommand passes name, group, menu, caption,
      // tooltip, bitmap and behaviour flags. Commands wrapped in Features checks here are wrapped
      // in the same checks in RegisterGenericCommandHandlers, so a disabled feature gets neither
      // its command nor its handler.
      ICommandService commands = ServiceManager.Commands;
      ICommandBarService commandBars = ServiceManager.CommandBars;
      ShellInitParameters initParams = (ShellInitParameters)InitParameters;

      // The two branches differ only in caption: NewFileCmdText when MenuFileNew is set,
      // NewFileCmdText2 otherwise. Name, menu, bitmap and behaviour are identical.
      if (initParams.UI.MenuFileNew)
      {
        commands.AddCommand(
          UICommands.NewFile,
          UICommandGroups.Standard,
          UIMenus.File,
          ShellSR.NewFileCmdText,
          ShellSR.NewFileCmdTooltip,
          StandardBitmaps.NewFile,
          CommandBehaviour.ExecuteHandlerFirst);
      }
      else
      {
        commands.AddCommand(
          UICommands.NewFile,
          UICommandGroups.Standard,
          UIMenus.File,
          ShellSR.NewFileCmdText2,
          ShellSR.NewFileCmdTooltip,
          StandardBitmaps.NewFile,
          CommandBehaviour.ExecuteHandlerFirst);
      }

      commands.AddCommand(
        UICommands.Open,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.OpenFileCmdText,
        ShellSR.OpenFileCmdTooltip,
        StandardBitmaps.Open,
        CommandBehaviour.ShowCommandWithoutDelay);

      commands.AddCommand(
        UICommands.Close,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.FileCloseCmdText,
        ShellSR.FileCloseCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.UpdateByTimer | CommandBehaviour.ItemPreferred);

      // Save has a null tooltip, and its caption here is only the initial one: Save_Update
      // rebuilds command.Text on each update from the document or project name.
      commands.AddCommand(
        UICommands.Save,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.SaveFileCmdText,
        null,
        StandardBitmaps.Save,
        CommandBehaviour.UpdateByTimer | CommandBehaviour.ItemPreferred);

      // The caption given here is replaced by SaveAs_Update, which formats SaveAsCmdText with a
      // shortened item name.
      commands.AddCommand(
        UICommands.SaveAs,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.FileSaveAsCmdText,
        ShellSR.FileSaveAsCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.UpdateByTimer | CommandBehaviour.ItemPreferred);

      commands.AddCommand(
        UICommands.SaveAll,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.SaveAllCmdText,
        ShellSR.SaveAllCmdTooltip,
        StandardBitmaps.SaveAll,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.PageSetup,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.FilePageSetupCmdText,
        ShellSR.FilePageSetupCmdTooltip,
        StandardBitmaps.PageSetup,
        CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.PrintSetup,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.PrintSetupCmdText,
        ShellSR.PrintSetupCmdTolTip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.Print,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.FilePrintCmdText,
        ShellSR.FilePrintCmdTooltip,
        StandardBitmaps.Print,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.Exit,
        UICommandGroups.Standard,
        UIMenus.File,
        ShellSR.ExitCmdText,
        ShellSR.ExitCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerFirst);

      commands.AddCommand(
        UICommands.Cut,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.CutCmdText,
        ShellSR.CutCmdTooltip,
        StandardBitmaps.Cut,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.Copy,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.CopyCmdText,
        ShellSR.CopyCmdTooltip,
        StandardBitmaps.Copy,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.CopyCell,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.CopyCellCmdText,
        ShellSR.CopyCellCmdTooltip,
        StandardBitmaps.CopyCell,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.Paste,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.PasteCmdText,
        ShellSR.PasteCmdTooltip,
        StandardBitmaps.Paste,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.Delete,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.EditDeleteCmdText,
        ShellSR.EditDeleteCmdTooltip,
        StandardBitmaps.Delete,
        CommandBehaviour.UpdateByTimer | CommandBehaviour.ItemPreferred);

      commands.AddCommand(
        UICommands.Rename,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.RenameCmdText,
        ShellSR.RenameCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.UpdateByTimer | CommandBehaviour.RetainItemImage);

      commands.AddCommand(
        UICommands.Undo,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.UndoCmdText,
        ShellSR.UndoCmdTooltip,
        StandardBitmaps.Undo,
        CommandBehaviour.UpdateByTimer | CommandBehaviour.ItemPreferred);

      commands.AddCommand(
        UICommands.Redo,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.RedoCmdText,
        ShellSR.RedoCmdTooltip,
        StandardBitmaps.Redo,
        CommandBehaviour.UpdateByTimer | CommandBehaviour.ItemPreferred);

      commands.AddCommand(
        UICommands.SelectAll,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.SelectAllCmdText,
        ShellSR.SelectAllCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.ClearAll,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.ClearAllCmdText,
        ShellSR.ClearAllCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.GoToError,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.GoToErrorCmdText,
        ShellSR.GoToErrorCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);


      // The whole find/replace family, including Show Find Results in the View menu, exists only
      // with the FindReplace feature; its handlers come from FindReplaceController.
      if (initParams.Features.FindReplace)
      {
        commands.AddCommand(
          UICommands.Find,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditFindCmdText,
          ShellSR.EditFindCmdTooltip,
          StandardBitmaps.Find,
          CommandBehaviour.ShowCommandWithoutDelay);

        commands.AddCommand(
          UICommands.FindNext,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditFindNextCmdText,
          ShellSR.EditFindNextCmdTooltip,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.UpdateByTimer);

        // FindNextSelected and FindPreviousSelected, below, are registered with null caption and
        // tooltip, unlike the other find commands.
        commands.AddCommand(
          UICommands.FindNextSelected,
          UICommandGroups.Standard,
          UIMenus.Edit,
          null,
          null,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.UpdateByTimer);

        commands.AddCommand(
          UICommands.FindPrevious,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditFindPreviousCmdText,
          ShellSR.EditFindPreviousCmdTooltip,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.UpdateByTimer);

        commands.AddCommand(
          UICommands.FindPreviousSelected,
          UICommandGroups.Standard,
          UIMenus.Edit,
          null,
          null,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.UpdateByTimer);

        commands.AddCommand(
          UICommands.IncSearch,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditIncSearchCmdText,
          ShellSR.EditIncSearchCmdTooltip,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.UpdateByTimer);

        commands.AddCommand(
          UICommands.IncSearchReverse,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditReverseIncSearchCmdText,
          ShellSR.EditReverseIncSearchCmdTooltip,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.UpdateByTimer);

        commands.AddCommand(
          UICommands.IncSearchFromBegin,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditIncSearchFromBeginCmdText,
          ShellSR.EditIncSearchFromBeginCmdTooltip,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.UpdateByTimer);

        commands.AddCommand(
          UICommands.Replace,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditFindReplaceCmdText,
          ShellSR.EditFindReplaceCmdTooltip,
          StandardBitmaps.Replace,
          CommandBehaviour.ExecuteHandlerFirst);

        commands.AddCommand(
          UICommands.FindInFiles,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditFindInFilesCmdText,
          ShellSR.EditFindInFilesCmdTooltip,
          StandardBitmaps.FindInFiles,
          CommandBehaviour.ExecuteHandlerFirst);

        commands.AddCommand(
          UICommands.ReplaceInFiles,
          UICommandGroups.Standard,
          UIMenus.Edit,
          ShellSR.EditReplaceInFilesCmdText,
          ShellSR.EditReplaceInFilesCmdTooltip,
          StandardBitmaps.ReplaceInFiles,
          CommandBehaviour.ExecuteHandlerFirst);

        commands.AddCommand(
          UICommands.ShowFindResults,
          UICommandGroups.Standard,
          UIMenus.View,
          ShellSR.ViewFindTextResultsCmdText,
          ShellSR.ViewFindTextResultsCmdTooltip,
          StandardBitmaps.ShowFindResults,
          CommandBehaviour.ExecuteHandlerFirst);
      }

      commands.AddCommand(
        UICommands.NewFolder,
        UICommandGroups.Standard,
        UIMenus.Edit,
        ShellSR.NewFolderCmdText,
        ShellSR.NewFolderCmdTooltip,
        StandardBitmaps.NewFolder,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.SyncDocOutline,
        UICommandGroups.Standard,
        UIMenus.View,
        ShellSR.SyncDocOutlineCmdText,
        ShellSR.SyncDocOutlineCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.Refresh,
        UICommandGroups.Standard,
        UIMenus.View,
        ShellSR.RefreshCmdText,
        ShellSR.RefreshCmdTooltip,
        StandardBitmaps.Refresh,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.StopRefresh,
        UICommandGroups.Standard,
        UIMenus.View,
        ShellSR.StopRefreshCmdText,
        ShellSR.StopRefreshCmdTooltip,
        StandardBitmaps.Stop,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.HierarchyNavigationBackward,
        UICommandGroups.Standard,
        UIMenus.View,
        ShellSR.HierarchyNavigationBackwardCmdText,
        ShellSR.HierarchyNavigationBackwardCmdToolTip,
        StandardBitmaps.HierarchyNavigationBack,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.HierarchyNavigationForward,
        UICommandGroups.Standard,
        UIMenus.View,
        ShellSR.HierarchyNavigationForwardCmdText,
        ShellSR.HierarchyNavigationForwardCmdToolTip,
        StandardBitmaps.HierarchyNavigationForward,
        CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.ShowStartPage,
        UICommandGroups.Standard,
        UIMenus.View,
        ShellSR.ViewStartPageCmdText,
        ShellSR.ViewStartPageCmdTooltip,
        StandardBitmaps.StartPage,
        CommandBehaviour.ExecuteHandlerFirst);

      // Each optional View and Tools command below is gated by its own Features flag, and
      // RegisterGenericCommandHandlers checks the same flag before attaching the matching handler.
      if (initParams.Features.DocumentOutline)
      {
        commands.AddCommand(
          UICommands.ShowDocOutline,
          UICommandGroups.Standard,
          UIMenus.View,
          ShellSR.ViewDocOutlineCmdText,
          ShellSR.ViewDocOutlineCmdTooltip,
          StandardBitmaps.DocOutline,
          CommandBehaviour.ExecuteHandlerFirst);
      }
      if (initParams.Features.OutputWindow)
      {
        commands.AddCommand(
          UICommands.ShowOutput,
          UICommandGroups.Standard,
          UIMenus.View,
          ShellSR.ViewOutputCmdText,
          ShellSR.ViewOutputCmdTooltip,
          StandardBitmaps.Output,
          CommandBehaviour.ExecuteHandlerFirst);

      }

      if (initParams.Features.ErrorList)
      {
        commands.AddCommand(
          UICommands.ShowErrorList,
          UICommandGroups.Standard,
          UIMenus.View,
          ShellSR.ViewErrorListCmdText,
          ShellSR.ViewErrorListCmdTooltip,
          StandardBitmaps.ErrorList,
          CommandBehaviour.ExecuteHandlerFirst);
      }

      if (initParams.Features.PropertyBrowser)
      {
        commands.AddCommand(
          UICommands.ShowProperties,
          UICommandGroups.Standard,
          UIMenus.View,
          ShellSR.PropertiesCmdText,
          ShellSR.PropertiesCmdTooltip,
          StandardBitmaps.Properties,
          CommandBehaviour.ShowCommandWithoutDelay);
      }

      commands.AddCommand(
          UICommands.CustomizeUI,
          UICommandGroups.Standard,
          UIMenus.Tools,
          ShellSR.ViewCustomizeCmdText,
          ShellSR.ViewCustomizeCmdTooltip,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.ExecuteHandlerFirst);

      commands.AddCommand(
        UICommands.ResetToolbars,
        UICommandGroups.Standard,
        UIMenus.Tools,
        ShellSR.ToolsResetToolbarsCmdText,
        ShellSR.ToolsResetToolbarsCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerFirst);

      if (initParams.Features.SettingsManagment)
      {
        // This command passes a literal bitmap value where the others use StandardBitmaps members.
        commands.AddCommand(
          UICommands.SettingsWizard,
          UICommandGroups.Standard,
          UIMenus.Tools,
          ShellSR.ManageSettingCmdText,
          ShellSR.ManageSettingCmdTooltip,
          73,
          CommandBehaviour.ExecuteHandlerFirst);
      }

      if (initParams.Features.OptionsWindow)
      {
        commands.AddCommand(
          UICommands.Options,
          UICommandGroups.Standard,
          UIMenus.Tools,
          ShellSR.ViewOptionsCmdText,
          ShellSR.ViewOptionsCmdTooltip,
          StandardBitmaps.Settings,
          CommandBehaviour.ExecuteHandlerFirst);
      }

      commands.AddCommand(
        UICommands.F1Help,
        UICommandGroups.Standard,
        UIMenus.Help,
        ShellSR.HelpCmdText,
        ShellSR.HelpCmdTooltip,
        StandardBitmaps.Help,
        CommandBehaviour.ExecuteHandlerFirst);

      commands.AddCommand(
        UICommands.Feedback,
        UICommandGroups.Standard,
        UIMenus.Help,
        ShellSR.FeedbackCmdText,
        ShellSR.FeedbackCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerFirst);

      commands.AddCommand(
        UICommands.SuggestFeature,
        UICommandGroups.Standard,
        UIMenus.Help,
        ShellSR.SuggestFeatureCmdText,
        ShellSR.SuggestFeatureCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerFirst);

      // Check Updates has an empty tooltip and uses ExecuteHandlerLast, unlike most of the Help
      // commands around it.
      commands.AddCommand(
        UICommands.CheckUpdates,
        UICommandGroups.Standard,
        UIMenus.Help,
        ShellSR.CheckUpdatesCmdText,
        String.Empty,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerLast);

      commands.AddCommand(
        UICommands.About,
        UICommandGroups.Standard,
        UIMenus.Help,
        ShellSR.AboutCmdText,
        ShellSR.AboutCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowCommandWithoutDelay);

      // NoCommands is not placed in any menu, and it uses the same string for caption and tooltip.
      commands.AddCommand(
        UICommands.NoCommands,
        UICommandGroups.Standard,
        null,
        ShellSR.NoCommandsCmdText,
        ShellSR.NoCommandsCmdText,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.UpdateByTimer);

      // NextDocView and PrevDocView have no caption and share SwitchDocView_Invoke, which picks
      // the direction from command.Name.
      commands.AddCommand(
        UICommands.NextDocView,
        UICommandGroups.Standard,
        UIMenus.Window,
        null,
        null,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerLast);

      commands.AddCommand(
        UICommands.PrevDocView,
        UICommandGroups.Standard,
        UIMenus.Window,
        null,
        null,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerLast);

      // The undo and redo list popups have no menu, caption or tooltip; UndoList_Update refills
      // their items on every update, and UndoList_Invoke reads the selected index.
      commands.AddCommand(
        UICommands.UndoListPopup,
        UICommandGroups.Standard,
        null,
        null,
        null,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.RetainChildItems | CommandBehaviour.UpdateHandlerFirst);

      commands.AddCommand(
        UICommands.RedoListPopup,
        UICommandGroups.Standard,
        null,
        null,
        null,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.RetainChildItems | CommandBehaviour.UpdateHandlerFirst);

      commands.AddCommand(
          UICommands.CloseAllWindows,
          UICommandGroups.Standard,
          UIMenus.Window,
          ShellSR.WindowCloseAllCmdText,
          ShellSR.WindowCloseAllCmdTooltip,
          StandardBitmaps.CloseAll,
          CommandBehaviour.ExecuteHandlerFirst);

      commands.AddCommand(
          UICommands.ResetWindowsLayout,
          UICommandGroups.Standard,
          UIMenus.Window,
          ShellSR.WindowResetLayoutCmdText,
          ShellSR.WindowResetLayoutCmdTooltip,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.ExecuteHandlerFirst);

      commands.AddCommand(
        UICommands.Windows,
        UICommandGroups.Standard,
        UIMenus.Window,
        ShellSR.WindowWindowsCmdText,
        ShellSR.WindowWindowsCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerFirst);

      // CloseAllButThis, CopyFullPath and OpenContaningFolder pass a null menu, so this
      // registration places them in no main menu.
      commands.AddCommand(
        UICommands.CloseAllButThis,
        UICommandGroups.Standard,
        null,
        ShellSR.CloseAllButThis,
        ShellSR.CloseAllButThisTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowCommandWithoutDelay);

      commands.AddCommand(
        UICommands.CopyFullPath,
        UICommandGroups.Standard,
        null,
        ShellSR.CopyFullPathCmdText,
        ShellSR.CopyFullPathCmdTooltip,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
       UICommands.OpenContaningFolder,
       UICommandGroups.Standard,
       null,
       ShellSR.OpenContainingFolderCmdText,
       ShellSR.OpenContainingFolderCmdTooltip,
       StandardBitmaps.NoBitmap,
       CommandBehaviour.ShowAsCheckMark | CommandBehaviour.UpdateByTimer);

      commands.AddCommand(
        UICommands.ShowHideAdditionalViews,
        UICommandGroups.Standard,
        UIMenus.View,
        null,
        ShellSR.ShowAdditionalViewsText,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.UpdateByTimer);


      // The skin menu is followed by thirteen visual style commands, each named after its
      // VisualStyle member by AddVisualStyleCommand.
      commands.AddCommand(
        UICommands.SkinMenu,
        UICommandGroups.Standard,
        UIMenus.Tools,
        ShellSR.SkinMenu_DisplayName,
        null,
        StandardBitmaps.NoBitmap,
        CommandBehaviour.ExecuteHandlerLast);

      AddVisualStyleCommand(commands, VisualStyle.VS2005);
      AddVisualStyleCommand(commands, VisualStyle.VS2008);
      AddVisualStyleCommand(commands, VisualStyle.Office2010Blue);
      AddVisualStyleCommand(commands, VisualStyle.Office2010Silver);
      AddVisualStyleCommand(commands, VisualStyle.Office2010Black);
      AddVisualStyleCommand(commands, VisualStyle.Office2013);
      AddVisualStyleCommand(commands, VisualStyle.Office2013White);
      AddVisualStyleCommand(commands, VisualStyle.Office2013DarkGray);
      AddVisualStyleCommand(commands, VisualStyle.Office2013LightGray);
      AddVisualStyleCommand(commands, VisualStyle.VisualStudio2013Light);
      AddVisualStyleCommand(commands, VisualStyle.DarkSide);
      AddVisualStyleCommand(commands, VisualStyle.WhiteSmoke);
      AddVisualStyleCommand(commands, VisualStyle.VisualStudio2013Dark);      


      // Creates the plain text editor context menu and fills it with existing commands. The
      // numeric arguments grow in the order the items appear: Cut, Copy and Paste at 1010 to 1030,
      // SelectAll and ClearAll at 1510 and 1520, GoToError at 2010.
      commandBars.AddCommandBar(
        CommandBarType.PopupMenu,
        UICommandBars.PopupPlainTextEditor,
        null, null, -1, false, null, null, Guid.Empty);
      commandBars.AddBarControl(
        CommandBarControlType.Command,
        UICommands.Cut,
        UICommandGroups.Standard,
        UICommandBars.PopupPlainTextEditor,
        1010, null);
      commandBars.AddBarControl(
        CommandBarControlType.Command,
        UICommands.Copy,
        UICommandGroups.Standard,
        UICommandBars.PopupPlainTextEditor,
        1020, null);
      commandBars.AddBarControl(
        CommandBarControlType.Command,
        UICommands.Paste,
        UICommandGroups.Standard,
        UICommandBars.PopupPlainTextEditor,
        1030, null);
      commandBars.AddBarControl(
        CommandBarControlType.Command,
        UICommands.SelectAll,
        UICommandGroups.Standard,
        UICommandBars.PopupPlainTextEditor,
        1510, null);
      commandBars.AddBarControl(
        CommandBarControlType.Command,
        UICommands.ClearAll,
        UICommandGroups.Standard,
        UICommandBars.PopupPlainTextEditor,
        1520, null);
      commandBars.AddBarControl(
        CommandBarControlType.Command,
        UICommands.GoToError,
        UICommandGroups.Standard,
        UICommandBars.PopupPlainTextEditor,
        2010, null);



    }

    /// <summary>
    /// Attaches handlers to the shell's own command target. The third argument is the Invoke
    /// handler and the fourth the Update handler, null where the command has none. The cast makes
    /// this method require that the concrete shell is an ICommandTarget.
    /// </summary>
    protected void RegisterGenericCommandHandlers()
    {
      ICommandTarget target = (ICommandTarget)this;
      ShellInitParameters initParams = (ShellInitParameters)InitParameters;
      target.RegisterCommandHandlers(UICommands.Open, UICommandGroups.Standard, new CommandHandler(Open_Invoke), null);
      target.RegisterCommandHandlers(UICommands.NewFile, UICommandGroups.Standard, new CommandHandler(NewFile_Invoke), null);
      target.RegisterCommandHandlers(UICommands.SaveAs, UICommandGroups.Standard, new CommandHandler(SaveAs_Invoke), new CommandHandler(SaveAs_Update));
      target.RegisterCommandHandlers(UICommands.SaveAll, UICommandGroups.Standard, new CommandHandler(SaveAll_Invoke), new CommandHandler(SaveAll_Update));


      if (initParams.Features.FindReplace)
      {
        // Find and replace handlers are registered by FindReplaceController itself, under the same
        // FindReplace flag that SetupGenericUI uses for the commands.
        FindReplaceController.RegisterCommandHandlers();
      }

      target.RegisterCommandHandlers(UICommands.ShowStartPage, UICommandGroups.Standard, new CommandHandler(ShowStartPage_Invoke), null);

      if (initParams.Features.PropertyBrowser)
      {
        target.RegisterCommandHandlers(UICommands.ShowProperties, UICommandGroups.Standard, new CommandHandler(ShowProperties_Invoke), null);
      }
      if (initParams.Features.OutputWindow)
      {
        target.RegisterCommandHandlers(UICommands.ShowOutput, UICommandGroups.Standard, new CommandHandler(ShowOutput_Invoke), null);
      }
      if (initParams.Features.ErrorList)
      {
        target.RegisterCommandHandlers(UICommands.ShowErrorList, UICommandGroups.Standard, new CommandHandler(ShowErrorList_Invoke), null);
      }


      if (initParams.Features.DocumentOutline)
      {
        target.RegisterCommandHandlers(UICommands.ShowDocOutline, UICommandGroups.Standard, new CommandHandler(ShowDocOutline_Invoke), null);
      }
      if (initParams.Features.SettingsManagment)
      {
        target.RegisterCommandHandlers(UICommands.SettingsWizard, UICommandGroups.Standard, new CommandHandler(SettingsWizard_Invoke), null);
      }

      if (initParams.Features.OptionsWindow)
      {
        target.RegisterCommandHandlers(UICommands.Options, UICommandGroups.Standard, new CommandHandler(ToolsOptions_Invoke), null);
      }

      // Both list popups share one Invoke and one Update handler, which tell undo from redo by
      // comparing command.Name with UICommands.UndoListPopup.
      target.RegisterCommandHandlers(UICommands.UndoListPopup, UICommandGroups.Standard, new CommandHandler(UndoList_Invoke), new CommandHandler(UndoList_Update));
      target.RegisterCommandHandlers(UICommands.RedoListPopup, UICommandGroups.Standard, new CommandHandler(UndoList_Invoke), new CommandHandler(UndoList_Update));

      // The document-level handlers are registered last through a static helper that any other
      // command target can call to get the same undo, redo, clipboard, save and view-switch
      // behaviour.
      RegisterDocumentCommandHandlers(target);
    }

    /// <summary>
    /// Registers handlers that act on whatever is active when they run, so they can be attached to
    /// several command targets. Cut, Copy and Paste share one handler pair that switches on
    /// command.Name.
    /// </summary>
    internal static void RegisterDocumentCommandHandlers(ICommandTarget commandTarget)
    {
      commandTarget.RegisterCommandHandlers(UICommands.Undo, UICommandGroups.Standard, new CommandHandler(Undo_Invoke), new CommandHandler(Undo_Update));
      commandTarget.RegisterCommandHandlers(UICommands.Redo, UICommandGroups.Standard, new CommandHandler(Redo_Invoke), new CommandHandler(Redo_Update));

      commandTarget.RegisterCommandHandlers(UICommands.Cut, UICommandGroups.Standard, new CommandHandler(ClipboardCmd_Invoke), new CommandHandler(ClipboardCmd_Update));
      commandTarget.RegisterCommandHandlers(UICommands.Copy, UICommandGroups.Standard, new CommandHandler(ClipboardCmd_Invoke), new CommandHandler(ClipboardCmd_Update));
      commandTarget.RegisterCommandHandlers(UICommands.Paste, UICommandGroups.Standard, new CommandHandler(ClipboardCmd_Invoke), new CommandHandler(ClipboardCmd_Update));

      commandTarget.RegisterCommandHandlers(UICommands.Save, UICommandGroups.Standard, new CommandHandler(Save_Invoke), new CommandHandler(Save_Update));
      commandTarget.RegisterCommandHandlers(UICommands.NextDocView, UICommandGroups.Standard, new CommandHandler(SwitchDocView_Invoke), null);
      commandTarget.RegisterCommandHandlers(UICommands.PrevDocView, UICommandGroups.Standard, new CommandHandler(SwitchDocView_Invoke), null);
    }

    /// <summary>
    /// Walks up the Parent chain from child and returns true once parent is reached, including when
    /// child is parent. For a textbox in a panel on a form, Contains(form, textbox) checks textbox,
    /// panel, form and returns true. A null child returns false.
    /// </summary>
    private static bool Contains(Control parent, Control child)
    {
      while (child != null)
      {
        if (child == parent)
          return true;
        child = child.Parent;
      }
      return false;
    }

    /// <summary>
    /// Public and static so the settings wizard can be run without a shell instance; a new wizard
    /// object is created for each call.
    /// </summary>
    public static void ExecuteSettingsWizard()
    {
      Devart.Shell.Wizards.UserSettingsWizard wizard = new Devart.Shell.Wizards.UserSettingsWizard();
      wizard.Execute();
    }

    /// <summary>
    /// Callers first check IsUndoRedoSupported, so an active document exists. A text editor with no
    /// Document supplies its own undo manager; otherwise the active document's is used. Without an
    /// OLE manager the document's CanUndo decides. Otherwise undo is possible when
    /// GetLastUndoDescription returns zero, the COM success code.
    /// </summary>
    private static bool ManagerCanUndo()
    {
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      Ole.UndoManager.IOleUndoManager manager = null;
      ITextEditor edit = ServiceManager.TextEditors.ActiveEditor;
      if (edit != null && edit.Document == null)
        manager = edit.UndoManager as Ole.UndoManager.IOleUndoManager;
      if (manager == null)
        manager = doc.UndoManager as Ole.UndoManager.IOleUndoManager;
      if (manager == null)
        return doc.CanUndo;
      string unit;
      int result = manager.GetLastUndoDescription(out unit);
      return result == 0;
    }

    /// <summary>
    /// Mirror of ManagerCanUndo for redo: same choice of undo manager, falling back to doc.CanRedo,
    /// with GetLastRedoDescription returning zero meaning a redo unit exists.
    /// </summary>
    private static bool ManagerCanRedo()
    {
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      Ole.UndoManager.IOleUndoManager manager = null;
      ITextEditor edit = ServiceManager.TextEditors.ActiveEditor;
      if (edit != null && edit.Document == null)
        manager = edit.UndoManager as Ole.UndoManager.IOleUndoManager;
      if (manager == null)
        manager = doc.UndoManager as Ole.UndoManager.IOleUndoManager;
      if (manager == null)
        return doc.CanRedo;
      string unit;
      int result = manager.GetLastRedoDescription(out unit);
      return result == 0;
    }

    // Standard commands Update and Invoke

    private static void Open_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // The chosen encoding is returned through the out parameter and discarded here. A null
      // initial directory makes the dialog start in RegUtils.DefaultFileDirectory, and a null
      // filter keeps the first filter selected.
      System.Text.Encoding encoding;
      ServiceManager.UIShell.OpenFilesViaOpenDialog(null, out encoding, null);
    }

    private static void NewFile_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // With no groups, project or folder, UpdateNewItemDialogInitParams chooses the new-file
      // caption, the Create button and a visible category list.
      ServiceManager.UIShell.ShowNewItemDialog(null, null, null);
    }

    private static void SaveAs_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // The command is enabled for an active document that implements IPersistFileFormat, or for
      // the current project while the project window is active. The project name takes priority
      // over the document. When disabled, the generic SelectedItem string is used, and whichever
      // name is chosen is shortened to 40 characters before being formatted into SaveAsCmdText.
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
      // Requires the project service to be loaded (TryGetService avoids creating it), the project
      // window to be the active window, and a current project.
      bool saveProjectEnabled = projectService != null && ServiceManager.Windows.ActiveWindow == projectService.Window && projectService.CurrentProject != null;
      command.Enabled =
        (doc != null && doc is IPersistFileFormat) ||
        saveProjectEnabled;
      string name = "";
      if (command.Enabled)
      {
        if (saveProjectEnabled)
        {
          name = ServiceManager.Projects.CurrentProject.Name;
        }
        else
        {
          name = FileUtils.GetShortPath(doc.Moniker);
        }
      }
      else
      {
        name = ShellSR.SelectedItem;
      }

      name = FileUtils.GetShortPath(name, 40);
      command.Text = string.Format(CultureInfo.CurrentCulture, ShellSR.SaveAsCmdText, name);
    }

    private static void SaveAs_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
      IDocumentService srv = ServiceManager.Documents;
      IDocument doc = srv.ActiveDocument;
      // The project is saved as a new file when a current project exists and either no document is
      // active or the project window is active; in all other cases the active document, if any,
      // gets a forced Save As.
      if (projectService != null && (doc == null || ServiceManager.Windows.ActiveWindow == projectService.Window) && projectService.CurrentProject != null)
      {
        ServiceManager.UIShell.SaveProject(projectService.CurrentProject, SaveOptions.ForcedSaveAs);
        return;
      }

      if (doc != null)
        srv.SaveDocument(doc, SaveOptions.ForcedSaveAs, null);
    }

    private static void SaveAll_Update(ICommand command, ref CommandStatus status, object instance)
    {
      IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
      IDocumentService docService = ServiceManager.TryGetService<IDocumentService>();

      // Either service may be absent. The command is enabled as soon as at least one document is
      // open or at least one project is loaded.
      command.Enabled =
        (docService != null && docService.Count > 0) ||
        (projectService != null && projectService.Projects.Count > 0);
    }

    private static void SaveAll_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // A null project makes SaveProject save every loaded project (when project support is on)
      // together with every open document, in one SaveItems call.
      ServiceManager.UIShell.SaveProject(null, SaveOptions.None);
    }

    private static void Undo_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // When the active window is neither the active document's window nor its parent document's
      // window, the status becomes Ignored and Enabled is left unchanged.
      if (IsUndoRedoSupported())
      {
        command.Enabled = ManagerCanUndo();
      }
      else
        status = CommandStatus.Ignored;
    }

    private static void Undo_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      if (IsUndoRedoSupported())
      {
        Ole.UndoManager.IOleUndoManager manager = null;
        ITextEditor edit = ServiceManager.TextEditors.ActiveEditor;
        if (edit != null && edit.Document == null)
          manager = edit.UndoManager as Ole.UndoManager.IOleUndoManager;
        // This is an "as" cast, like the one in ManagerCanUndo, so a document whose UndoManager is
        // not an OLE undo manager falls back to doc.Undo.
        if (manager == null)
          manager = doc.UndoManager as Ole.UndoManager.IOleUndoManager;
        // With no OLE undo manager the document undoes itself; otherwise UndoTo is given null
        // rather than a specific unit, while UndoList_Invoke passes a unit to undo several steps
        // at once.
        if (manager == null)
        {
          doc.Undo();
          return;
        }
        manager.UndoTo(null);
      }
      else
      {
        status = CommandStatus.Ignored;
      }
    }

    private static void Redo_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // Same rule as Undo_Update: Ignored when undo and redo do not apply to the active window,
      // otherwise enabled according to ManagerCanRedo.
      if (IsUndoRedoSupported())
      {
        command.Enabled = ManagerCanRedo();
      }
      else
      {
        status = CommandStatus.Ignored;
      }
    }

    private static void Redo_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      // Chooses the undo manager exactly as Undo_Invoke does, with doc.Redo as fallback and
      // RedoTo(null) otherwise.
      if (IsUndoRedoSupported())
      {
        Ole.UndoManager.IOleUndoManager manager = null;
        ITextEditor edit = ServiceManager.TextEditors.ActiveEditor;
        if (edit != null && edit.Document == null)
          manager = edit.UndoManager as Ole.UndoManager.IOleUndoManager;
        if (manager == null)
          manager = doc.UndoManager as Ole.UndoManager.IOleUndoManager;
        if (manager == null)
        {
          doc.Redo();
          return;
        }
        manager.RedoTo(null);
      }
      else
      {
        status = CommandStatus.Ignored;
      }
    }

    private static void ShowStartPage_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // FindToolWindow can return null, in which case the command does nothing.
      IToolWindow win = ServiceManager.Windows.FindToolWindow(ShellToolWindows.StartPage);
      if (win != null)
        win.Activate();
    }

    private static void ShowProperties_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // Properties, Output and Error List activate their service's window directly; their handlers
      // exist only when the matching feature flag is set.
      ServiceManager.PropertyBrowser.Window.Activate();
    }

    private static void ShowOutput_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      ServiceManager.Output.Window.Activate();
    }

    private static void ShowErrorList_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      ServiceManager.ErrorList.Window.Activate();
    }

    private static void ShowDocOutline_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IToolWindow win = ServiceManager.Windows.FindToolWindow(ShellToolWindows.Outline);
      if (win != null)
        win.Activate();
    }

    private static void SettingsWizard_Invoke(ICommand command, ref CommandStatus status,
      object instance)
    {
      ExecuteSettingsWizard();
    }

    private static void ToolsOptions_Invoke(ICommand command, ref CommandStatus status,
     object instance)
    {
      // The command instance is passed on as an options page key when it is a string; any other
      // instance becomes null through the as-cast.
      ServiceManager.Options.EditOptions(instance as string);
    }

    private static void UndoList_Update(ICommand command, ref CommandStatus status,
      object instance)
    {
      // Rebuilds the popup list on every update: it clears the items, enumerates undoable or
      // redoable units depending on command.Name, and adds each description that GetDescription
      // returns successfully. Only the document's undo manager is used here, not a standalone
      // editor's. The asserts act only in debug builds; in release a missing manager or list
      // command simply leaves the popup disabled and hidden.
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      if (IsUndoRedoSupported())
      {
        bool addItems = false;
        System.Diagnostics.Debug.Assert(doc.UndoManager is Ole.UndoManager.IOleUndoManager);
        Ole.UndoManager.IOleUndoManager mngr = doc.UndoManager as Ole.UndoManager.IOleUndoManager;
        if (mngr != null)
        {
          IListCommand listCommand = command as IListCommand;
          System.Diagnostics.Debug.Assert(listCommand != null);
          if (listCommand != null)
          {
            listCommand.Clear();

            Ole.UndoManager.IEnumOleUndoUnits units;
            int result;
            if (command.Name == UICommands.UndoListPopup)
              result = mngr.EnumUndoable(out units);
            else
              result = mngr.EnumRedoable(out units);
            if (result == 0)
            {
              Ole.UndoManager.IOleUndoUnit[] unit = new Ole.UndoManager.IOleUndoUnit[1];
              int actual;
              // Fetches one unit per Next call and stops when Next returns nonzero or delivers no
              // unit. With three undoable units the list gets three entries, in enumeration order;
              // a unit whose description fails is left out.
              while (units.Next(1, unit, out actual) == 0 && actual > 0)
              {
                string description;
                int unitResult = unit[0].GetDescription(out description);
                if (unitResult == 0)
                  listCommand.AddItem(description, -1);
              }
            }
            addItems = listCommand.Items.Length > 0;
          }
        }
        // Enabled and Visible are both set from whether any entry was added, so an empty history
        // hides the popup.
        command.Enabled = command.Visible = addItems;
      }
      else
      {
        status = CommandStatus.Ignored;
      }
    }

    private static void UndoList_Invoke(ICommand command, ref CommandStatus status,
      object instance)
    {
      // Undoes or redoes down to the selected entry. The control of the document's active view is
      // sent message 11 with wParam 0 before the steps and 1 after them, then it and its children
      // are invalidated.
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      Ole.UndoManager.IOleUndoManager mngr = doc.UndoManager as Ole.UndoManager.IOleUndoManager;
      if (mngr != null)
      {
        IListCommand listCommand = command as IListCommand;

        Ole.UndoManager.IEnumOleUndoUnits units;
        int result;
        bool undo = command.Name == UICommands.UndoListPopup;
        if (undo)
          result = mngr.EnumUndoable(out units);
        else
          result = mngr.EnumRedoable(out units);

        if (result == 0)
        {
          Control ctl = doc.Window.ActiveView.Control as Control;
          if (ctl != null)
            UnsafeNativeMethods.SendMessage(ctl.Handle, 11, 0, 0);

          // Selecting index 2 creates a three-element array, asks the enumerator for three units
          // and passes the third to UndoTo or RedoTo, so three steps are applied at once.
          Ole.UndoManager.IOleUndoUnit[] unit = new Ole.UndoManager.IOleUndoUnit[listCommand.SelectedIndex + 1];
          int actual;
          if (units.Next(unit.Length, unit, out actual) == 0 && actual > 0)
          {
            if (undo)
              mngr.UndoTo(unit[unit.Length - 1]);
            else
              mngr.RedoTo(unit[unit.Length - 1]);
          }

          if (ctl != null)
          {
            UnsafeNativeMethods.SendMessage(ctl.Handle, 11, 1, 0);
            ctl.Invalidate(true);
          }
        }
      }
    }

    private static void ClipboardCmd_Update(ICommand command, ref CommandStatus status, object instance)
    {
      // A focused text editor is preferred as the target, and it is only looked up when the text
      // editor service is already loaded, so an update never creates that service. Otherwise the
      // active document window's view control or the active tool window's hosted control is used
      // if it is an IClipboardUser.
      bool textEditor = false;
      IClipboardUser target = null;
      ITextEditor editor = null;
      if (ServiceManager.IsServiceLoaded(typeof(ITextEditorService)))
        editor = ServiceManager.TextEditors.ActiveEditor;
      if (editor != null && ((Control)(object)editor).Focused)
      {
        target = (IClipboardUser)(object)editor;
        textEditor = true;
      }
      else
      {
        IWindow activeWindow = ServiceManager.Windows.ActiveWindow;
        if (activeWindow is IDocumentWindow && ((IDocumentWindow)activeWindow).ActiveView != null)
        {
          target = ((IDocumentWindow)activeWindow).ActiveView.Control as IClipboardUser;
        }
        else if (activeWindow is IToolWindow)
        {
          target = ((IToolWindow)activeWindow).HostedControl as IClipboardUser;
        }
      }
      bool enabled = false;
      // A target that is itself a text editor counts as an editor even when found through a
      // window, which exempts it from the ContainsFocus requirement.
      textEditor |= target is ITextEditor;
      // Only a target that has focus handles the command: it is made visible, enabled from
      // CanPaste, CanCopy or CanCut, and marked Handled. In every other case the status is Ignored
      // and the command is left as it was.
      if (target != null &&
        (textEditor || (target as Control).ContainsFocus))
      {
        switch (command.Name)
        {
          case UICommands.Paste:
            enabled = target.CanPaste;
            break;
          case UICommands.Copy:
            enabled = target.CanCopy;
            break;
          case UICommands.Cut:
            enabled = target.CanCut;
            break;
        }
        command.Visible = true;
        command.Enabled = enabled;
        status = CommandStatus.Handled;
      }
      else
      {
        status = CommandStatus.Ignored;
      }
    }

    private static void ClipboardCmd_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      IClipboardUser target = null;
      // Resolves the target like ClipboardCmd_Update but without the loaded-service and focus
      // checks. With no target the status is Ignored; otherwise it is Handled and the call is
      // dispatched on command.Name.
      ITextEditor editor = ServiceManager.TextEditors.ActiveEditor;
      if (editor != null && ((Control)(object)editor).Focused)
      {
        target = (IClipboardUser)(object)editor;
      }
      else
      {
        IWindow activeWindow = ServiceManager.Windows.ActiveWindow;
        if (activeWindow is IDocumentWindow && ((IDocumentWindow)activeWindow).ActiveView != null)
        {
          target = ((IDocumentWindow)activeWindow).ActiveView.Control as IClipboardUser;
        }
        else if (activeWindow is IToolWindow)
        {
          target = ((IToolWindow)activeWindow).HostedControl as IClipboardUser;
        }
      }

      string name = command.Name;
      status = CommandStatus.Handled;
      if (target == null)
      {
        status = CommandStatus.Ignored;
        return;
      }
      if (name == UICommands.Paste)
      {
        target.Paste();
      }
      else if (name == UICommands.Copy)
      {
        target.Copy();
      }
      else if (name == UICommands.Cut)
      {
        target.Cut();
      }
    }

    private static void Save_Update(ICommand command, ref CommandStatus status,
      object instance)
    {
      // The document comes from the tab when the instance is a tabbed-view Document whose Tag
      // holds a document window; otherwise it is the active document, unless a tabbed tool window
      // is active, which makes the status Ignored.
      IDocument doc = ServiceManager.Documents.ActiveDocument;

      Document viewTab = instance as Document;
      if (viewTab != null)
      {
        IDocumentWindow window = viewTab.Tag as IDocumentWindow;
        if (window != null)
        {
          doc = window.Document;
        }
      }
      else
      {
        IToolWindow toolWin = ServiceManager.Windows.ActiveWindow as IToolWindow;
        if (toolWin != null && toolWin.Tabbed)
        {
          status = CommandStatus.Ignored;
          return;
        }
      }

      IProject prj = null;
      IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
      if (projectService != null)
      {

        prj = projectService.CurrentProject;

        // While the project window is active the document is dropped, so the command applies to
        // the current project instead.
        if ((ServiceManager.Windows.ActiveWindow == projectService.Window))
        {
          doc = null;
        }
      }

      bool enabled = false;
      bool visible = true;
      string name = "";
      if (doc != null)
      {

        // A document can be saved when it is modified, or when it is new and its moniker names a
        // file document.
        enabled =
          (doc != null) &&
          (doc.Modified || (doc.IsNew && ServiceManager.Documents.IsFileDocument(doc.Moniker)));
        if (enabled)
        {
          // New documents are labelled by Name and saved ones by Moniker, shortened to 40
          // characters; an empty result falls back to the shortened Name.
          name = FileUtils.GetShortPath(doc.IsNew ? doc.Name : doc.Moniker, 40);
          if ((doc != null) && string.IsNullOrEmpty(name))
          {
            name = FileUtils.GetShortPath(doc.Name, 40);
          }
        }
      }
      else if (prj != null)
      {
        name = FileUtils.GetShortPath(prj.Name, 40);
        enabled = prj.IsNew || prj.Modified;
        // For a project the command is visible only when there is no instance or the instance is a
        // project item.
        visible = instance == null || instance is IProjectItem;
      }

      // The caption is SaveFileCmdText, a space and the name; with neither a document nor a
      // project the name is empty and the command is disabled.
      command.Text = ShellSR.SaveFileCmdText + " " + name;

      command.Enabled = enabled;
      command.Visible = visible;
    }

    private static void Save_Invoke(ICommand command, ref CommandStatus status,
      object instance)
    {
      // Picks the document or project exactly as Save_Update does, except that a tabbed tool
      // window does not make it ignore the command; the Modified and IsNew state is not checked
      // again here.
      IDocument doc = ServiceManager.Documents.ActiveDocument;

      Document viewTab = instance as Document;
      if (viewTab != null)
      {
        IDocumentWindow window = viewTab.Tag as IDocumentWindow;
        if (window != null)
        {
          doc = window.Document;
        }
      }

      IProject prj = null;
      IProjectService projectService = ServiceManager.TryGetService<IProjectService>();
      if (projectService != null)
      {

        prj = projectService.CurrentProject;

        if ((ServiceManager.Windows.ActiveWindow == projectService.Window))
        {
          doc = null;
        }
      }



      if (doc != null)
      {
        ServiceManager.Documents.SaveDocument(doc, SaveOptions.None, null);
      }
      else if (prj != null)
      {
        ServiceManager.UIShell.SaveProject(prj, SaveOptions.None);
      }
    }

    private static void SwitchDocView_Invoke(ICommand command, ref CommandStatus status,
      object instance)
    {
      IDocumentWindow curWin = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
      if (curWin == null)
      {
        status = CommandStatus.Ignored;
        return;
      }

      IDocumentViewCollection views = curWin.Document.Views;
      int cnt = views.Count;

      // If the active view is not in the collection, the index starts at -1. Stepping forward then
      // starts at 0 and stepping backward at cnt-1, and every view may be tried.
      int curIndex = -1;
      for (int i = 0; i < cnt; i++)
        if (curWin.ActiveView == views[i])
        {
          curIndex = i;
          break;
        }

      // NextDocView steps forward through the views and PrevDocView backward, wrapping around at
      // either end.
      int dir = command.Name == UICommands.NextDocView ? 1 : -1;

      // When the active view was found, the loop runs cnt-1 times, so the current view itself is
      // never tried. With three views and view 1 active, Next tries view 2, then view 0, stopping
      // at the first visible one.
      for (int i = curIndex < 0 ? 0 : 1; i < cnt; i++)
      {
        curIndex += dir;
        if (curIndex >= cnt)
          curIndex = 0;
        else if (curIndex < 0)
          curIndex = cnt - 1;
        if (views[curIndex].Visible)
          break;
      }
      // The index where the loop stopped becomes the active view.
      curWin.ActiveView = views[curIndex];
    }


    /// <summary>
    /// True when there is an active document and window and the window belongs either to the
    /// document or, for an IDependedDocument, to its parent document. Undo, redo and their list
    /// popups all use this check, and those paths rely on it for a non-null active document.
    /// </summary>
    private static bool IsUndoRedoSupported()
    {
      IDocument doc = ServiceManager.Documents.ActiveDocument;
      IWindow win = ServiceManager.Windows.ActiveWindow;
      if (doc == null || win == null)
        return false;
      if (doc.Window == win)
        return true;
      IDependedDocument dependedDoc = doc as IDependedDocument;
      if (dependedDoc == null)
        return false;
      return (dependedDoc.ParentDocument != null && dependedDoc.ParentDocument.Window == win);
    }

    /// <summary>
    /// The command name is the enum member's name, so a member renamed in VisualStyle renames its
    /// command. The value of the member's StringResourceAttribute is passed in the caption position
    /// and the tooltip is empty; a member without that attribute makes the [0] index throw.
    /// </summary>
    private static void AddVisualStyleCommand(ICommandService commands, VisualStyle styleIndex)
    {
      string name = styleIndex.ToString();
      string tooltip = ((StringResourceAttribute)typeof(VisualStyle).GetMember(name)[0].GetCustomAttributes(typeof(StringResourceAttribute), false)[0]).GetValue();
      commands.AddCommand(
          name,
          UICommandGroups.Standard,
          UIMenus.Tools,
          tooltip,
          string.Empty,
          StandardBitmaps.NoBitmap,
          CommandBehaviour.ExecuteHandlerFirst);
    }

    #endregion Methods

    #region Properties

    /// <summary>
    /// A null or empty value makes SelectDocumentFilesViaOpenDialog fall back to
    /// ShellSR.OpenFileDialogCaption; derived shells override this to supply their own title.
    /// </summary>
    protected virtual string OpenFileDialogCaption
    {
      get
      {
        return null;
      }
    }

    #endregion Properties

    #region Overriden methods

    public override void InitializeCore()
    {
      // CheckIntegrity runs only after base initialization has completed.
      Tracer.WriteStartLine();

      base.InitializeCore();

      CheckIntegrity();
    }

    protected override void RegisterCoreServices()
    {
      base.RegisterCoreServices();
      // Base core services are registered first; then this shell is added under IUIShell's GUID,
      // which is the object ServiceManager.UIShell later returns.
      ServiceManager.AddService(typeof(IUIShell).GUID, this);
    }

    /// <summary>
    /// Empty hook called at the end of InitializeCore.
    /// </summary>
    protected virtual void CheckIntegrity()
    {
    }

    #endregion Overriden methods

    #region UICulture

    private void InitializeUICulture()
    {
      // Reads the "culture" application setting. A missing or empty value, or a name that throws
      // CultureNotFoundException, leaves the UI culture unchanged. A name such as "de-DE" becomes
      // the UI culture of this thread and the default for threads created afterwards. Only the UI
      // culture changes; the formatting culture set in the constructor stays.
      string cult = ConfigurationManager.AppSettings["culture"];
      if (string.IsNullOrEmpty(cult))
        return;

      CultureInfo newCult = null;
      try
      {
        newCult = new CultureInfo(cult);
      }
      catch (CultureNotFoundException)
      {
        return;
      }

      if (newCult != null)
      {
        Thread.CurrentThread.CurrentUICulture = newCult;
        CultureInfo.DefaultThreadCurrentUICulture = newCult;
      }
    }

    #endregion UICulture

    #region IService implementaion

    protected override void RegisterObjectsWithGuid()
    {
      base.RegisterObjectsWithGuid();

      // Registers factory methods by GUID for the message, popup and visual style services. The
      // popup service is whatever ServiceManager returns for ICommandBarService, so both
      // interfaces resolve to the same object.
      RegisterObjectWithGuid(typeof(IMessageService).GUID, new ObjectCreator(this.CreateMessageService));
      RegisterObjectWithGuid(typeof(IPopupService).GUID, new ObjectCreator(this.CreatePopupService));
      RegisterObjectWithGuid(typeof(IVisualStyleService).GUID, new ObjectCreator(this.CreateVisualStyleService));
    }


    private object CreateMessageService()
    {
      return new MessageService();
    }
    private object CreatePopupService()
    {
      return ServiceManager.GetService(typeof(ICommandBarService));
    }
    private object CreateVisualStyleService()
    {
      return new VisualStyleService();
    }

    #endregion IService: Members

    #region IService: Members

    /// <summary>
    /// Nothing is released here.
    /// </summary>
    public void Unload()
    {

    }

    #endregion IService: Members

    #region IShellUI implementation

    public override void SetupUI()
    {
      // The results of these GetService calls are discarded; the calls only make sure the options,
      // window, output and document services are obtained before the commands are set up.
      base.SetupUI();

      ServiceManager.GetService(typeof(IOptionService));

      ServiceManager.GetService(typeof(IWindowService));
      ServiceManager.GetService(typeof(IOutputService));

      ServiceManager.GetService(typeof(IDocumentService));

      // Register build-in commands.
      ServiceManager.Commands.RegisterCommandGroup(UICommandGroups.Standard, typeof(ShellBase).GUID);
      // The standard group is registered first, and every command added by SetupGenericUI names
      // it.
      SetupGenericUI();
    }
    /// <summary>
    /// An override that does not call this base method leaves out every generic handler, including
    /// the document ones.
    /// </summary>
    protected virtual void RegisterCommandHandlers()
    {
      RegisterGenericCommandHandlers();
    }

    #endregion IShellUI: Members

    #region IUIShell implementation

    /// <summary>
    /// Set only while OpenProject(IProject) runs AddProject; CloseProject refuses to run while it
    /// is true.
    /// </summary>
    public bool IsProjectOpening { get; set; }

    public bool OpenFile(string filePath, System.Text.Encoding encoding)
    {
      // With project support, the path is first offered to the workspace as a project; if that
      // fails it is opened in an editor. Returns true when a project opened or a document window
      // was created.
      if (((ShellInitParameters)(InitParameters)).Features.ProjectSupport)
      {
        IProjectWorkspace workspace = (IProjectWorkspace)ServiceManager.Projects;
        if (workspace != null)
        {
          if (workspace.OpenProject(filePath))
          {
            return true;
          }
        }
      }

      return OpenEditor(filePath, null, Guid.Empty, encoding, null, null) != null;
    }

    /// <summary>
    /// Returns false when project support is off, the path is empty or no project service exists. A
    /// project already loaded from this path that is not new counts as open. Otherwise open
    /// projects are closed first, and a failed close stops here. A path that cannot be created as a
    /// project shows an error and returns false.
    /// </summary>
    public bool OpenProject(string projectFilePath)
    {
      if (!((ShellInitParameters)(InitParameters)).Features.ProjectSupport)
      {
        return false;
      }
      if (string.IsNullOrEmpty(projectFilePath))
      {
        return false;
      }
      IProjectService projectService = ServiceManager.Projects;
      if (projectService == null)
      {
        return false;
      }
      IProject project = projectService.Projects[projectFilePath];
      if (project != null && !project.IsNew)
      {
        return true;
      }
      if (!CloseProject(null, SaveOptions.None))
      {
        return false;
      }
      project = projectService.CreateProject(Guid.Empty, projectFilePath, false);
      if (project == null)
      {
        ServiceManager.Messages.ShowError(null, string.Format(CultureInfo.CurrentCulture, ShellSR.FileCouldNotBeOpenedAsProject, projectFilePath));
        return false;
      }
      return OpenProject(project);
    }

    public bool OpenProject(IProject project)
    {
      if (!((ShellInitParameters)(InitParameters)).Features.ProjectSupport)
      {
        return false;
      }
      if (project == null)
      {
        return false;
      }
      IProjectWorkspace projectWorkspace = (IProjectWorkspace)ServiceManager.Projects;
      if (projectWorkspace == null)
      {
        return false;
      }
      // An already opened project returns true before anything is closed.
      if (projectWorkspace.IsProjectOpened(project))
      {
        return true;
      }
      if (!CloseProject(null, SaveOptions.None))
      {
        return false;
      }

      // The flag stays set for the whole AddProject call, and the finally block clears it even
      // when AddProject throws.
      IsProjectOpening = true;
      bool result = false;
      try
      {
        result = projectWorkspace.AddProject(project);
      }
      finally
      {
        IsProjectOpening = false;
      }
      return result;
    }

    /// <summary>
    /// Returns null when the document service is not an AbstractDocumentService, when the moniker
    /// is the path of a loaded project (after showing a message with a single OK button), or when
    /// no document or window could be made. A document that already has a window is switched to the
    /// requested view, if one is named.
    /// </summary>
    public IDocumentWindow OpenEditor(string moniker, string viewName, Guid factoryId, Encoding encoding, IHierarchy hierarchy,
      INode node, bool activate = true)
    {
      var documentService = ServiceManager.Documents as AbstractDocumentService;
      if (documentService == null)
      {
        return null;
      }
      var projectService = ServiceManager.Projects;
      if (projectService != null && projectService.Projects[moniker] != null)
      {
        ServiceManager.Messages.ShowCustomMessage(null, string.Format(CultureInfo.CurrentCulture, ShellSR.FileOpenedAsProject, moniker),
          null, new[] { GlossaryRes.OkButton }, 0, 0, MessageBoxIcon.Asterisk);
        return null;
      }

      // viewName is passed by reference, so CreateDocument can replace it; the replaced value is
      // the one mapped to a view below.
      IDocument doc = documentService.CreateDocument(moniker, ref viewName, factoryId, false, encoding, hierarchy, node, false);
      if (doc == null)
      {
        return null;
      }
      IDocumentWindow win = doc.Window;
      if (win == null)
      {
        win = ServiceManager.Windows.CreateDocumentWindow(doc);
        if (win == null)
        {
          return null;
        }
      }
      else if (!string.IsNullOrEmpty(viewName))
      {
        IDocumentView view = doc.Views[doc.MapLogicalView(viewName)];
        if (view != null)
        {
          win.ActiveView = view;
        }
      }

      // With activate false the window is shown without taking focus.
      if (activate)
        win.Activate();
      else
        win.ShowNoActivate();

      return win;
    }

    /// <summary>
    /// Builds one save list for a single SaveItems call: the given project, or every loaded project
    /// when none is given and project support is on; then every open document when no project is
    /// given, or only documents that have an Item and belong to that project. For two projects and
    /// three open documents, SaveAll passes five entries.
    /// </summary>
    public bool SaveProject(IProject project, SaveOptions saveOptions)
    {
      var docService = ((DocumentService)ServiceManager.Documents);
      List<ItemSaveInfo> itemSavesInfo = new List<ItemSaveInfo>();

      IProjectService projectService = ((ShellInitParameters)(InitParameters)).Features.ProjectSupport ? ServiceManager.Projects : null;

      if (project != null)
      {
        itemSavesInfo.Add(new ItemSaveInfo(project, saveOptions, null));
      }
      else if (projectService != null)
      {
        foreach (IProject p in projectService.Projects)
        {
          itemSavesInfo.Add(new ItemSaveInfo(p, saveOptions, null));
        }
      }
      foreach (IDocument doc in docService)
      {
        if ((project == null) || (doc.Item != null && doc.Hierarchy == project))
        {
          itemSavesInfo.Add(new ItemSaveInfo(doc, saveOptions, null));
        }
      }
      return docService.SaveItems(itemSavesInfo, saveOptions, false, false, null);
    }

    public bool CloseProject(IProject project, SaveOptions saveOptions)
    {
      // The warning stops a close while a project is being added.
      if (this.IsProjectOpening)
      {
        ServiceManager.Messages.ShowWarning(null, StringsRes.CloseProjectWarning);
        return false;
      }
      project = null;
      DocumentService docService = (DocumentService)(ServiceManager.TryGetService<IDocumentService>());
      List<ItemSaveInfo> itemSavesInfo = new List<ItemSaveInfo>();

      // Without a document service there is nothing to save or close.
      if (docService == null)
      {
        if (project != null)
          throw new InvalidOperationException("Document service is not initialized.");

        return true;
      }

      IProjectWorkspace workspace = null;
      if (((ShellInitParameters)(InitParameters)).Features.ProjectSupport && ServiceManager.IsServiceLoaded(typeof(IProjectService)))
        workspace = (IProjectWorkspace)ServiceManager.Projects;


      if (workspace != null)
      {
        // The workspace removes its projects first; a false result stops the close before anything
        // is saved.
        if (!workspace.RemoveProject(null))
        {
          return false;
        }

        if (project != null)
        {
          itemSavesInfo.Add(new ItemSaveInfo(project, saveOptions, null));
        }
        else
        {
          // Each loaded project is added to the save list, and the loop leaves project set to the
          // last one enumerated, whose documents are then added below.
          foreach (IProject p in ((IProjectService)workspace).Projects)
          {
            itemSavesInfo.Add(new ItemSaveInfo(p, saveOptions, null));
            project = p;
          }
        }
      }

      foreach (IDocument doc in docService)
      {
        if (project != null && doc.Item != null && doc.Hierarchy == project)
        {
          itemSavesInfo.Add(new ItemSaveInfo(doc, saveOptions, null));
        }
      }

      // Unlike SaveProject, this SaveItems call passes true for both flags.
      return docService.SaveItems(itemSavesInfo, saveOptions, true, true, null);
    }

    /// <summary>
    /// Collects open documents for closing. When restoring is enabled, a new restorable document
    /// whose extension is in the RestorableFileTypes list is left out so it can be restored later,
    /// and the document cache is saved and closed at the end.
    /// </summary>
    internal bool CloseNonProjectDocuments(SaveOptions saveOptions)
    {
      DocumentService docService = (DocumentService)(ServiceManager.TryGetService<IDocumentService>());
      if (docService == null)
      {
        return true;
      }

      List<ItemSaveInfo> itemSavesInfo = new List<ItemSaveInfo>();
      bool restoreEnabled = (bool)ServiceManager.Options.GetValue("RestoreDocuments", "RestoreOpenDocuments");
      string[] restorableTypes = new string[] { };
      if (restoreEnabled)
      {
        // The option value is split on '|', so "sql|txt" yields the extensions "sql" and "txt",
        // without dots.
        restorableTypes = ServiceManager.Options.GetValue("RestoreDocuments", "RestorableFileTypes").ToString().Split('|');
      }
      foreach (IDocument doc in docService)
      {
        if (restoreEnabled && doc is IRestorableDocument)
        {
          string ext = string.Empty;
          if (!string.IsNullOrEmpty(doc.FileName))
          {
            // The extension comes from FileName, or from Moniker when FileName gives none, with
            // the leading dot removed.
            ext = Path.GetExtension(doc.FileName).TrimStart('.');
          }
          if (string.IsNullOrEmpty(ext) && !string.IsNullOrEmpty(doc.Moniker))
          {
            ext = Path.GetExtension(doc.Moniker).TrimStart('.');
          }

          // A document is kept out of the list only when it is new and its extension is in the
          // list. With types "sql|txt", a new "SQL1.sql" is kept out while a saved "a.sql" is
          // added. Array.IndexOf compares case-sensitively, so "SQL" would not match "sql".
          if (!doc.IsNew || (Array.IndexOf(restorableTypes, ext) < 0))
          {
            itemSavesInfo.Add(new ItemSaveInfo(doc, saveOptions, null));
          }
        }
        else
        {
          itemSavesInfo.Add(new ItemSaveInfo(doc, saveOptions, null));
        }
      }

      // The cache manager is saved and closed only when restoring is enabled; the action runs
      // directly when there is nothing to save, and otherwise SaveItems receives it.
      Action closeAction = () =>
      {
        if (restoreEnabled)
        {
          DocumentsCacheManager.Instance.Save();
          DocumentsCacheManager.Instance.Close();
        }
      };

      if (itemSavesInfo.Count == 0)
      {
        closeAction.Invoke();
        return true;
      }
      return docService.SaveItems(itemSavesInfo, saveOptions, true, true, closeAction);
    }

    /// <summary>
    /// The parameters are filled from the arguments, adjusted by the virtual
    /// UpdateNewItemDialogInitParams, and passed to NewItemForm, whose result is returned.
    /// </summary>
    public bool ShowNewItemDialog(string[] groups, IProject project, INode folder)
    {
      NewItemFormInitParams initParams = new NewItemFormInitParams();
      initParams.Groups = groups;
      initParams.Project = project;
      initParams.Node = folder;
      UpdateNewItemDialogInitParams(ref initParams);
      return NewItemForm.Show(ref initParams);
    }

    protected virtual void UpdateNewItemDialogInitParams(ref NewItemFormInitParams initParams)
    {
      // With a project the dialog adds a file to that project, with an Add button and no category
      // list; without one it creates a new file, with a Create button and categories shown.
      if (initParams.Project != null)
      {
        initParams.DialogCaption =
          string.Format(CultureInfo.CurrentCulture, ShellSR.NewItemForm_TextProject, initParams.Project.Name);
        initParams.ButtonNewText = GlossaryRes.AddButton;
        initParams.ShowCategories = false;
        initParams.HelpKeyword = CommonHelpKeywords.AddNewFileForm;
      }
      else
      {
        initParams.DialogCaption = ShellSR.NewFileForm_Text;
        initParams.ButtonNewText = GlossaryRes.CreateButton;
        initParams.ShowCategories = true;
        initParams.HelpKeyword = CommonHelpKeywords.NewItemForm;
      }

    }

    /// <summary>
    /// Returns null, with encoding null, when the document service is not a DocumentService or the
    /// dialog is not confirmed with OK. Otherwise it returns the chosen paths, each possibly
    /// completed with an extension, and the encoding picked in the dialog.
    /// </summary>
    public string[] SelectDocumentFilesViaOpenDialog(string initialDirectory, out System.Text.Encoding encoding, string defaultFileFilter)
    {
      string[] files = null;
      encoding = null;

      DocumentService srv = ServiceManager.Documents as DocumentService;
      if (srv != null)
      {
        FileDialogWithEncoding dlg = new FileDialogWithEncoding();

        dlg.FileDialogType = FileDialogType.Open;
        dlg.Filter = srv.GetOpenDialogFilter(FilterUsages.OpenDocuments);

        // The filter string alternates description and pattern, so patterns sit at odd indexes.
        // defaultFileFilter uses the same "description|pattern" form and is matched on its
        // pattern, ignoring case. For "SQL files|*.sql|All files|*.*" and default "x|*.*", the
        // match is at index 3, giving FilterIndex 3/2+1 = 2, since FilterIndex is one-based.
        int fIndex = 1;
        string[] filters = dlg.Filter.Split('|');
        if (!string.IsNullOrEmpty(defaultFileFilter))
        {
          string[] pair = defaultFileFilter.Split('|');
          if (pair.Length > 1)
          {
            for (int i = 1; i < filters.Length; i += 2)
            {
              if (0 == string.Compare(filters[i], pair[1], true, CultureInfo.InvariantCulture))
              {
                fIndex = (i / 2) + 1;
                break;
              }
            }
          }
        }

        dlg.AddExtension = false;
        dlg.FilterIndex = fIndex;
        dlg.Multiselect = true;
        dlg.RestoreDirectory = true;
        dlg.InitialDirectory = initialDirectory ?? RegUtils.DefaultFileDirectory;

        string caption = OpenFileDialogCaption;
        if (string.IsNullOrEmpty(caption))
        {
          caption = ShellSR.OpenFileDialogCaption;
        }
        dlg.Title = caption;

        IWindowService winService = ServiceManager.TryGetService<IWindowService>();

        // The window service is put into modal mode for the dialog, and the finally block leaves
        // it even if ShowDialog throws.
        if (winService != null)
          winService.EnterModalMode(IntPtr.Zero);

        DialogResult result;

        try
        {
          result = dlg.ShowDialog(winService != null ? winService.DialogOwner : ServiceManager.MainWindow);
        }
        finally
        {
          if (winService != null)
            winService.LeaveModalMode();
        }

        if (result == DialogResult.OK)
        {
          encoding = dlg.Encoding;

          // Turns the one-based FilterIndex into the index of its pattern: index 2 gives 3, the
          // "*.*" part in the example above.
          int patternIndex = dlg.FilterIndex * 2 - 1;
          int count = dlg.FileNames.Length;
          files = new string[count];
          for (int i = 0; i < count; i++)
          {
            files[i] = this.TryToAddExtension(dlg.FileNames[i].Trim(), filters != null && patternIndex >= 0 && filters.Length > patternIndex ? filters[patternIndex] : null);
          }

          // The folder of the first chosen file becomes the starting folder for the next dialog.
          RegUtils.DefaultFileDirectory = Path.GetDirectoryName(files[0]);
        }
      }
      return files;
    }

    /// <summary>
    /// UI context changes are suspended while the files open and resumed in the finally block.
    /// Opening stops at the first file that fails, and the remaining files are not opened.
    /// </summary>
    public void OpenFilesViaOpenDialog(string initialDirectory, out System.Text.Encoding encoding, string defaultFileFilter)
    {
      string[] files = this.SelectDocumentFilesViaOpenDialog(initialDirectory, out encoding, defaultFileFilter);

      if (files != null)
      {
        ServiceManager.UIContexts.SetUIContextChangesSuspense(true);
        try
        {
          foreach (string file in files)
          {
            if (!this.OpenFile(file, encoding))
            {
              return;
            }
          }
        }
        finally
        {
          ServiceManager.UIContexts.SetUIContextChangesSuspense(false);
        }
      }
    }

    private string TryToAddExtension(string fileName, string filterString)
    {
      // The name is returned unchanged when the file exists, when it already has an extension, or
      // when there is no pattern.
      if (File.Exists(fileName) || !string.IsNullOrEmpty(Path.GetExtension(fileName)) || string.IsNullOrEmpty(filterString))
      {
        return fileName;
      }

      // Each ';'-separated pattern has its leading spaces and asterisks removed and is appended to
      // the name. For "report" and "*.sql;*.txt", "report.sql" is tried and then "report.txt"; the
      // first that exists is returned, otherwise the name is returned unchanged.
      string[] filters = filterString.Split(';');
      foreach (string filter in filters)
      {
        string tempName = fileName + filter.TrimStart(' ', '*');

        if (File.Exists(tempName))
        {
          return tempName;
        }
      }

      return fileName;
    }

    #endregion IUIShell: Members

  }
}
