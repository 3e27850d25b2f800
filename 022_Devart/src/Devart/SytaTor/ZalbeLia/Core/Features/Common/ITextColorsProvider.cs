/*
 * Contract that exposes a list of MemberList TextColor entries.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal interface ITextColorsProvider
	{
		List<Devart.SytaTor.ZalbeLia.Core.Features.MemberList.TextColor> TextColors { get; }
	}
	
}
