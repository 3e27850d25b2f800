using System.Windows.Forms;
using Devart.Common.QueryBuilder;

namespace Devart.SytaTor.QueryBuilder
{
	/// <summary>
	/// Whether the group editor edits grouping or ordering.
	/// </summary>
	internal enum GroupEditorStyle
	{
		GroupBy,
		OrderBy
	}
}
