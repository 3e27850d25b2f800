/*
 * Registers the text compare feature with the shell. It maps ITextCompareService to
 * TextCompareService and adds a "TextCompare" command group. That group holds view toggles, font
 * sizes, switches for what the comparison ignores, and next and previous difference navigation.
 * Both overrides call the base implementation first.
 */
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor.TextComparer
{
[global::System.Runtime.InteropServices.Guid("ADF05D94-B3F2-4672-9FE6-E37FE9A0A0AF")]
[Module("ADF05D94-B3F2-4672-9FE6-E37FE9A0A0AF", false)]
public class TextComparerModule : ModuleBase
{
	/// <summary>
	/// Behaviour given to every view, font and ignore command below; the value is cast from a plain
	/// integer.
	/// </summary>
	private const CommandBehaviour LocalCommandBehaviour = (CommandBehaviour)3;

	/// <summary>
	/// Used only by the two navigation commands.
	/// </summary>
	private const CommandBehaviour NavigationCommandBehaviour = (CommandBehaviour)0;

	public override void RegisterServices(IServicesIntegration services)
	{
		base.RegisterServices(services);
		services.RegisterService<ITextCompareService, TextCompareService>();
	}

	public override void RegisterCommands(ICommandsIntegration commands)
	{
		base.RegisterCommands(commands);
		// The group is added before any of the commands that name it.
		commands.AddGroup("TextCompare");
		commands.Add("ShowLineNumbersLocal", "TextCompare", string.Empty, TextCompareSR.ShowLineNumbersCmdText, TextCompareSR.ShowLineNumbersCmdTooltip, 218, LocalCommandBehaviour);
		commands.Add("WordWrapLocal", "TextCompare", string.Empty, TextCompareSR.WordWrapCmdText, TextCompareSR.WordWrapCmdTooltip, 212, LocalCommandBehaviour);
		// The three font commands pass -1 where the toggles pass a number, as do the four ignore
		// commands below.
		commands.Add("SmallFontLocal", "TextCompare", string.Empty, TextCompareSR.SmallFontCmdText, TextCompareSR.SmallFontCmdTooltip, -1, LocalCommandBehaviour);
		commands.Add("MediumFontLocal", "TextCompare", string.Empty, TextCompareSR.MediumFontCmdText, TextCompareSR.MediumFontCmdTooltip, -1, LocalCommandBehaviour);
		commands.Add("LargeFontLocal", "TextCompare", string.Empty, TextCompareSR.LargeFontCmdText, TextCompareSR.LargeFontCmdTooltip, -1, LocalCommandBehaviour);
		commands.Add("ViewWhiteSpaceLocal", "TextCompare", string.Empty, TextCompareSR.ViewWhiteSpaceText, TextCompareSR.ViewWhiteSpaceText, 213, LocalCommandBehaviour);
		// Only the two navigation commands pass "Compare" as the third argument, and they take
		// NavigationCommandBehaviour instead of LocalCommandBehaviour.
		commands.Add("NavigateNextDifference", "TextCompare", "Compare", CompareSR.NextDifference, CompareSR.NavigateNextDifferenceToolTip, 54, NavigationCommandBehaviour);
		commands.Add("NavigatePreviousDifference", "TextCompare", "Compare", CompareSR.PreviousDifference, CompareSR.NavigatePreviousDifferenceToolTip, 55, NavigationCommandBehaviour);
		commands.Add("IgnoreSpacesLocal", "TextCompare", string.Empty, TextCompareSR.IgnoreSpacesCmdText, TextCompareSR.IgnoreSpacesCmdTooltip, -1, LocalCommandBehaviour);
		commands.Add("IgnoreCommentsLocal", "TextCompare", string.Empty, TextCompareSR.IgnoreCommentsCmdText, TextCompareSR.IgnoreCommentsCmdTooltip, -1, LocalCommandBehaviour);
		commands.Add("IgnoreLineBreaksLocal", "TextCompare", string.Empty, TextCompareSR.IgnoreLineBreaksCmdText, TextCompareSR.IgnoreLineBreaksCmdTooltip, -1, LocalCommandBehaviour);
		commands.Add("IgnoreCaseLocal", "TextCompare", string.Empty, TextCompareSR.IgnoreCaseCmdText, TextCompareSR.IgnoreCaseCmdTooltip, -1, LocalCommandBehaviour);
	}
}
}
