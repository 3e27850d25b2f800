/*
 * Exposes a list of TextColor values supplied by the implementing type.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia.Core.ContextDetection
{
	internal interface ITextColorProvider
	{
		List<TextColor> TextColors { get; }
	}
}
