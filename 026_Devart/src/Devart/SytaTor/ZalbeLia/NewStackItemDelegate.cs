namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Delegate to implement item tracking.
	/// </summary>
	/// <remarks>
	/// SQL Intellisense takes into account the nested structure of child objects. For example, a list of columns from a "FROM table FOR XML AUTO" clause
	/// won't include columns from the table specified in subqueries.
	/// </remarks>
	public delegate ComplexIdentifierStateBase NewStackItemDelegate();
}
