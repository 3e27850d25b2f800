/*
 * Registers the editor's completion commands with the shell and places them on command bars. A
 * command group is registered under the id passed in and eight commands are added to it. Then a
 * popup bar named "EditCodeCompletionMenu" is created, and buttons for the commands are attached
 * to it and to the "Text" and "PopupCodeEditor" bars. Every call refers to commands, groups and
 * bars by string, so each name used by a button must match a name registered earlier.
 * InitializeResources only hands off to a resource loader.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Runtime.CompilerServices;

namespace CommandRegistration
{
	/// <summary>
	/// Holds only static setup methods and keeps no state of its own.
	/// </summary>
	internal sealed class ZalbeLiaCommands
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RegisterCommands(Guid commandGroupId)
		{
			kmH3cFybI6PBthvdCWg.PackageInitializer.NM9qc2sWKS();
			// Both services are read once and reused for every registration below.
			Devart.Shell.ICommandService service = Devart.Shell.ServiceManager.Commands;
			Devart.Shell.ICommandBarService service2 = Devart.Shell.ServiceManager.CommandBars;
			// The group is registered first because every command and bar control below refers to
			// it by the name "ZalbeLia".
			service.RegisterCommandGroup("ZalbeLia", commandGroupId);
			// Display text and tooltips are read from the ZalbeLiaSR properties at the moment this
			// runs.
			service.AddCommand("Refresh", "ZalbeLia", "Edit", Devart.SytaTor.ZalbeLiaSR.RefreshSuggestionsCmdText, Devart.SytaTor.ZalbeLiaSR.RefreshSuggestionsCmdToolTip, 0x35, Devart.Shell.CommandBehaviour.AllowShortcutChange);
			// default(CommandBehaviour) sets no flags, so unlike Refresh this command does not get
			// AllowShortcutChange.
			service.AddCommand("ClearSuggestions", "ZalbeLia", "Edit", Devart.SytaTor.ZalbeLiaSR.ResetSuggestionsCmdText, Devart.SytaTor.ZalbeLiaSR.ResetSuggestionsToolTip, 0x3f, default(Devart.Shell.CommandBehaviour));
			// Only this command adds CheckStateOnPopup, ORed with AllowShortcutChange. It is also
			// the only command placed on the "PopupCodeEditor" bar, and it is left off the new
			// popup menu.
			service.AddCommand("CodeCompletionInDocument", "ZalbeLia", "Edit", Devart.SytaTor.ZalbeLiaSR.DisableCodeCompletionCmdText, Devart.SytaTor.ZalbeLiaSR.DisableCodeCompletionCmdToolTip, 0x40b, Devart.Shell.CommandBehaviour.CheckStateOnPopup | Devart.Shell.CommandBehaviour.AllowShortcutChange);
			service.AddCommand("ListMembers", "ZalbeLia", "Edit", Devart.SytaTor.ZalbeLiaSR.EditListMembersCmdText, Devart.SytaTor.ZalbeLiaSR.EditListMembersCmdToolTip, 0xcc, Devart.Shell.CommandBehaviour.AllowShortcutChange);
			service.AddCommand("ParameterInfo", "ZalbeLia", "Edit", Devart.SytaTor.ZalbeLiaSR.EditParameterInfoCmdText, Devart.SytaTor.ZalbeLiaSR.EditParameterInfoCmdToolTip, 0xcd, Devart.Shell.CommandBehaviour.AllowShortcutChange);
			service.AddCommand("QuickInfo", "ZalbeLia", "Edit", Devart.SytaTor.ZalbeLiaSR.EditQuickInfoCmdText, Devart.SytaTor.ZalbeLiaSR.EditQuickInfoCmdToolTip, 0xce, Devart.Shell.CommandBehaviour.AllowShortcutChange);
			service.AddCommand("CompleteWord", "ZalbeLia", "Edit", Devart.SytaTor.ZalbeLiaSR.EditCompleteWordCmdText, Devart.SytaTor.ZalbeLiaSR.EditCompleteWordCmdToolTip, 0xcf, Devart.Shell.CommandBehaviour.AllowShortcutChange);
			// This popup bar has to exist before the AddBarControl calls below attach buttons to
			// "EditCodeCompletionMenu", so it is created ahead of all of them.
			service2.AddCommandBar(Devart.Shell.CommandBarType.Popup, "EditCodeCompletionMenu", Devart.SytaTor.ZalbeLiaSR.EditCodeCompletionBar_DisplayName, "CREditMenu", 0xbe0, true, null, null, Guid.Empty);
			// Seven buttons go on the "Text" bar. Six of the same commands are then added again to
			// the popup, so one command can appear on several bars.
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "ListMembers", "ZalbeLia", "Text", 0x1fe, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "ParameterInfo", "ZalbeLia", "Text", 520, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "QuickInfo", "ZalbeLia", "Text", 530, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "CompleteWord", "ZalbeLia", "Text", 540, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "Refresh", "ZalbeLia", "Text", 0x226, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "ClearSuggestions", "ZalbeLia", "Text", 560, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "CodeCompletionInDocument", "ZalbeLia", "Text", 570, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "ListMembers", "ZalbeLia", "EditCodeCompletionMenu", 0x1fe, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "ParameterInfo", "ZalbeLia", "EditCodeCompletionMenu", 520, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "QuickInfo", "ZalbeLia", "EditCodeCompletionMenu", 530, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "CompleteWord", "ZalbeLia", "EditCodeCompletionMenu", 540, null);
			// Refresh and ClearSuggestions use different values here than on the "Text" bar, while
			// the other four commands repeat theirs.
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "Refresh", "ZalbeLia", "EditCodeCompletionMenu", 0x3fc, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "ClearSuggestions", "ZalbeLia", "EditCodeCompletionMenu", 0x406, null);
			service2.AddBarControl(Devart.Shell.CommandBarControlType.Button, "CodeCompletionInDocument", "ZalbeLia", "PopupCodeEditor", 410, null);
			// DatabaseChanged is added last, with empty text and tooltip and no behaviour flags.
			// No bar control is created for it here.
			service.AddCommand("DatabaseChanged", "ZalbeLia", "Edit", string.Empty, string.Empty, -1, default(Devart.Shell.CommandBehaviour));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitializeResources()
		{
			zG3HjAyDUSsXi3s8W5c.ResourceLoader.txtbul9c0H();
		}
	}
}
