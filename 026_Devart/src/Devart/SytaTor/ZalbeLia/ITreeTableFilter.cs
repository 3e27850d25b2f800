/*
 * A contract for filtering tree tables: hooks run before and after filtering, a check for refining
 * the previous results, and a decision for each item.
 */
namespace Devart.SytaTor.ZalbeLia
{
	internal interface ITreeTableFilter
	{
		void BeforeFiltration( string filter );
		bool AfterFiltration();
		bool CanFilterPrevious( string oldFilter, string newFilter );
		FilterAction GetFilterAction( object item, out bool shouldBeSelected );
	}
}
