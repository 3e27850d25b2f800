using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace EjVq
{
	/// <summary>
	/// Color of the text of the item depending on its position
	/// </summary>
	internal interface ITextColorProvider
	{
		/// <summary>
		/// Each entry gives the text color for one position in the item text.
		/// </summary>
		List<TextColor> TextColors { get; }
	}
}
