/*
 * Chooses whether the group editor works as GROUP BY or ORDER BY.
 */
using System.Windows.Forms;

namespace Devart.SytaTor.QueryBuilder
{
	internal enum GroupEditorStyle
	{
		GroupBy,
		OrderBy
	}
}
