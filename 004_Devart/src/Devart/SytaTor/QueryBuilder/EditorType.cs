/*
 * The query builder's editor kinds; Filter is another name for Where.
 */
namespace Devart.SytaTor.QueryBuilder
{
	public enum EditorType
	{
		Selection,
		Join,
		Where,
		Having,
		OrderBy,
		GroupBy,
		Insert,
		InsertResults,
		Update,
		Filter = Where
	} ;
}
