/*
 * Completion item for a join suggestion, with kind Ksk.JoinSuggestion, no overlay and a list of
 * text colors returned by HqC. It always counts as a code item.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Windows.Forms.Drawing;

namespace gp;

internal class JoinSuggestionItem : TextCompletionItem, Tgo
{
	private readonly List<TextColor> textColors;

	public override bool IsCodeItem => true;

	public JoinSuggestionItem(string text, string[] filterParts, List<TextColor> textColors, ImageResource image)
		: base(text, filterParts, Ksk.JoinSuggestion, image, null)
	{
		this.textColors = textColors;
	}

	public List<TextColor> HqC()
	{
		return textColors;
	}
}
