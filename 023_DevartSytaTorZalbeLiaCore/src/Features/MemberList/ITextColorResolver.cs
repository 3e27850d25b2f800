/*
 * Exposes the list of text colors it resolves.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	internal interface ITextColorResolver
	{
		List<TextColor> TextColors { get; }
	}
}
