/*
 * Holds the lines of a LinesArray that share one hash code.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.TextComparer.Internal;

internal sealed class LinesArrayList
{
	public List<LinesArrayInfo> Items;

	public LinesArrayList()
	{
		Items = new List<LinesArrayInfo>();
	}
}
