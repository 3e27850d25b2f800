/*
 * Declares a single query for whether a given row index has an error.
 */
namespace DataValidation
{
    internal interface IRowErrorSource
    {
        bool RowHasError(int rowIndex);
    }
}
