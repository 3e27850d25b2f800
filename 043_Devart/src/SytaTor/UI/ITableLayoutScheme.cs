/*
 * Contract for objects that add their content to one table panel cell.
 */
using System.Windows.Forms;

namespace SytaTor.UI
{
	internal interface ITableLayoutScheme
	{
		void AddToLayout(TableLayoutPanel panel, int column, int row);
	}
}
