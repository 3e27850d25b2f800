/*
 * Declares the callback signature for DataGridViewControl events that report an integer index.
 */
namespace Devart.Shell.UI.DataGrid
{
	internal delegate void DataGridViewIndexEventHandler(DataGridViewControl sender, int index);
}
