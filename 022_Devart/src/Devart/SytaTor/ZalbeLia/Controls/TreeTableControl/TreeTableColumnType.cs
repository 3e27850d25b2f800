/*
 * Column kinds; only Content columns also join the horizontal-scroll list.
 */
namespace Devart.SytaTor.ZalbeLia.Controls.TreeTableControl
{
	internal enum TreeTableColumnType
	{
		Nodes = 0,

		Icon = 1,

		Content = 2
	}
}
