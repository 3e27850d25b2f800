/*
 * Registers the ZalbeLia command group, its commands, an "EditCodeCompletionMenu" context menu and
 * the buttons that place those commands on bars. The steps run in a fixed order: the group, then
 * the commands, then the new menu bar, then the bar controls, which refer to commands and bars by
 * their string names. Display text and tooltips come from ZalbeLiaSR. "DatabaseChanged" is
 * registered last, with empty text and no bar control.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;

namespace CommandRegistration
{
    /// <summary>
    /// Registers the code completion commands.
    /// </summary>
    internal sealed class ZalbeLiaCommands
    {
        /// <summary>
        /// packageID is used only when the command group is registered; every later call refers to
        /// the group by the string "ZalbeLia".
        /// </summary>
        public static void RegisterCommands(Guid packageID)
        {
            // Both services are fetched once and reused for every registration below.
            ICommandService cmdService = ServiceManager.Commands;

            ICommandBarService cmdBarService = ServiceManager.CommandBars;

            // The group must be registered before the commands that name "ZalbeLia" as their
            // group.
            cmdService.RegisterCommandGroup("ZalbeLia", packageID);

            // Refresh is Checkable; its text and tooltip come from the RefreshSuggestions resource
            // strings.
            cmdService.AddCommand("Refresh",
              "ZalbeLia", "Edit",
              ZalbeLiaSR.RefreshSuggestionsCmdText, ZalbeLiaSR.RefreshSuggestionsCmdToolTip,
              53, CommandBehaviour.Checkable);

            // ClearSuggestions uses the ResetSuggestions resource strings and
            // CommandBehaviour.Unspecified, so unlike the others it gets no Checkable flag.
            cmdService.AddCommand("ClearSuggestions",
              "ZalbeLia", "Edit",
              ZalbeLiaSR.ResetSuggestionsCmdText, ZalbeLiaSR.ResetSuggestionsToolTip,
              63, CommandBehaviour.Unspecified);

            // The flags are combined with a bitwise OR; this is the only command registered as
            // Global as well as Checkable.
            cmdService.AddCommand("CodeCompletionInDocument",
              "ZalbeLia", "Edit",
              ZalbeLiaSR.DisableCodeCompletionCmdText, ZalbeLiaSR.DisableCodeCompletionCmdToolTip,
              1035, CommandBehaviour.Checkable | CommandBehaviour.Global);

	        // ListMembers, ParameterInfo, QuickInfo and CompleteWord all share the same group,
	        // category and Checkable behaviour, and differ only in name, resources and number.
	        cmdService.AddCommand("ListMembers",
		      "ZalbeLia", "Edit",
		      ZalbeLiaSR.EditListMembersCmdText, ZalbeLiaSR.EditListMembersCmdToolTip,
		      204, CommandBehaviour.Checkable);

	        cmdService.AddCommand("ParameterInfo",
		      "ZalbeLia", "Edit",
		      ZalbeLiaSR.EditParameterInfoCmdText, ZalbeLiaSR.EditParameterInfoCmdToolTip,
		      205, CommandBehaviour.Checkable);

	        cmdService.AddCommand("QuickInfo",
		      "ZalbeLia", "Edit",
		      ZalbeLiaSR.EditQuickInfoCmdText, ZalbeLiaSR.EditQuickInfoCmdToolTip,
		      206, CommandBehaviour.Checkable);

	        cmdService.AddCommand("CompleteWord",
		      "ZalbeLia", "Edit",
		      ZalbeLiaSR.EditCompleteWordCmdText, ZalbeLiaSR.EditCompleteWordCmdToolTip,
		      207, CommandBehaviour.Checkable);

            // Creates the context menu that the second block of buttons targets, naming
            // "CREditMenu" as the other bar argument.
            cmdBarService.AddCommandBar(CommandBarType.ContextMenu, "EditCodeCompletionMenu",
                ZalbeLiaSR.EditCodeCompletionBar_DisplayName, "CREditMenu", 3040, true, null, null, Guid.Empty);

	        // All seven named commands get a button on the "Text" bar, numbered 510 to 570 in the
	        // order listed.
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "ListMembers", "ZalbeLia", "Text", 510, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "ParameterInfo", "ZalbeLia", "Text", 520, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "QuickInfo", "ZalbeLia", "Text", 530, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "CompleteWord", "ZalbeLia", "Text", 540, null);
			cmdBarService.AddBarControl(CommandBarControlType.Button, "Refresh", "ZalbeLia", "Text", 550, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "ClearSuggestions", "ZalbeLia", "Text", 560, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "CodeCompletionInDocument", "ZalbeLia", "Text", 570, null);

	        // The context menu gets six of the seven commands; Refresh and ClearSuggestions use
	        // 1020 and 1030 here instead of 550 and 560.
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "ListMembers", "ZalbeLia", "EditCodeCompletionMenu", 510, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "ParameterInfo", "ZalbeLia", "EditCodeCompletionMenu", 520, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "QuickInfo", "ZalbeLia", "EditCodeCompletionMenu", 530, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "CompleteWord", "ZalbeLia", "EditCodeCompletionMenu", 540, null);
            cmdBarService.AddBarControl(CommandBarControlType.Button, "Refresh", "ZalbeLia", "EditCodeCompletionMenu", 1020, null);
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "ClearSuggestions", "ZalbeLia", "EditCodeCompletionMenu", 1030, null);


	        // CodeCompletionInDocument is left off the context menu and is placed on
	        // "PopupCodeEditor" instead.
	        cmdBarService.AddBarControl(CommandBarControlType.Button, "CodeCompletionInDocument", "ZalbeLia", "PopupCodeEditor", 410, null);

            // DatabaseChanged gets empty text, empty tooltip and -1, and no bar control is added
            // for it, so it only exists as a registered command.
            cmdService.AddCommand("DatabaseChanged",
              "ZalbeLia", "Edit",
              String.Empty, String.Empty,
              -1, CommandBehaviour.Unspecified); 
        }

        /// <summary>
        /// Initialize has an empty body, so calling it has no effect.
        /// </summary>
        public static void Initialize()
        {
        }
    }
}
