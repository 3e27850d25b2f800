using System.Collections.Generic;

namespace Devart.Shell
{
	/// <summary>The blocks that a compare of two texts gives, in the order of their lines.</summary>
	public interface ITextCompareResults : IList<ITextBlock>
	{
	}
}
