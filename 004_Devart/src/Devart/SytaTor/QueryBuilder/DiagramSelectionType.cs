/*
 * Enumerates the kinds of selection a diagram can hold, including none.
 */
using Devart.Common;
using Devart.Common.QueryBuilder;

using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	internal enum DiagramSelectionType
	{
		Tables,
		Fields,
		JoinLinks,
		Generic,
		GenericWithFields,
		None
	}
}
