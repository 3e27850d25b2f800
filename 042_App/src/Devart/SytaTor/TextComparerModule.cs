/*
 * Shell module that adds text comparison. It registers the TextCompare command group and its
 * commands, hands out the text comparison service and creates the matching option group. Attach,
 * Detach, CreateToolWindowControl and CreateOptionPage do nothing or return null, so the module
 * offers no tool windows or option pages. The string TextCompare names both the command group and
 * the option group id.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using Devart.Shell.TextCompare;

namespace Devart.SytaTor
{
	/// <summary>
	/// typeof(TextComparerModule).GUID returns this attribute's value, so it also serves as the
	/// command group's identity.
	/// </summary>
	[Guid("ADF05D94-B3F2-4672-9FE6-E37FE9A0A0AF")]
	public class TextComparerModule : IModule, IOptionProvider
	{

		public void Attach()
		{
		}

		public void Detach()
		{
		}

		/// <summary>
		/// Every command joins the TextCompare group registered first and carries DefaultInvisible
		/// and DefaultDisabled, so it starts hidden and disabled.
		/// </summary>
		public void SetupUI()
		{
			ICommandService commands = ServiceManager.Commands;

            commands.RegisterCommandGroup("TextCompare", typeof(TextComparerModule).GUID);

			commands.AddCommand("ShowLineNumbersLocal", "TextCompare", string.Empty, 
                TextCompareSR.ShowLineNumbersCmdText, TextCompareSR.ShowLineNumbersCmdTooltip, 219, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
            commands.AddCommand("WordWrapLocal", "TextCompare", string.Empty,
                TextCompareSR.WordWrapCmdText, TextCompareSR.WordWrapCmdTooltip, 212, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
            commands.AddCommand("SmallFontLocal", "TextCompare", string.Empty,
                TextCompareSR.SmallFontCmdText, TextCompareSR.SmallFontCmdTooltip, 3200, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
            commands.AddCommand("MediumFontLocal", "TextCompare", string.Empty,
                TextCompareSR.MediumFontCmdText, TextCompareSR.MediumFontCmdTooltip, 3201, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
            commands.AddCommand("LargeFontLocal", "TextCompare", string.Empty,
                TextCompareSR.LargeFontCmdText, TextCompareSR.LargeFontCmdTooltip, 3202, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);

            commands.AddCommand("SortColumnsAlphabetical", "TextCompare", string.Empty,
                TextCompareSR.SortColumnsAndConstraintsText, TextCompareSR.SortColumnsAndConstraintsTooltip, 400, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
            commands.AddCommand("ViewWhiteSpaceLocal", "TextCompare", string.Empty,
                TextCompareSR.ViewWhiteSpaceText, TextCompareSR.ViewWhiteSpaceText, 213, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);

            commands.AddCommand("IgnoreSpacesLocal", "TextCompare", string.Empty,
                TextCompareSR.IgnoreSpacesCmdText,
                TextCompareSR.IgnoreSpacesCmdTooltip, -1, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
			commands.AddCommand("IgnoreCommentsLocal", "TextCompare", string.Empty,
                TextCompareSR.IgnoreCommentsCmdText,
                TextCompareSR.IgnoreCommentsCmdTooltip, -1, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
			
            commands.AddCommand("IgnoreLineBreaksLocal", "TextCompare", string.Empty,
                TextCompareSR.IgnoreLineBreaksCmdText,
                TextCompareSR.IgnoreLineBreaksCmdTooltip, -1, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
            commands.AddCommand("IgnoreCaseLocal", "TextCompare", string.Empty,
                TextCompareSR.IgnoreCaseCmdText,
                TextCompareSR.IgnoreCaseCmdTooltip, -1, CommandBehaviour.DefaultInvisible | CommandBehaviour.DefaultDisabled);
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public IToolWindowControl CreateToolWindowControl(Guid windowId)
		{
			return null;
		}

		public object GetService(Guid serviceId)
		{ 
			// Each request for the compare service builds a new CompareService. Each caller
			// therefore gets its own providers, whose constructors probe for Merge installations
			// again.
			if (serviceId == typeof(ITextCompareService).GUID)
			    return new CompareServices.CompareService();
            return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IOptionGroup CreateOptionGroup(string id)
		{
			// Any id other than TextCompare yields null.
			if (id == "TextCompare")
				return new TextCompareOptionGroup();
			return null;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public IOptionPage CreateOptionPage(string id)
		{
			return null;
		}
	}
}
