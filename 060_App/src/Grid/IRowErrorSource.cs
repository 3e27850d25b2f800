/*
 * Declares a query telling whether a given row index has an error.
 */
namespace Grid
{
	internal interface IRowErrorSource
	{
		bool RowHasError(int row);
	}
}
