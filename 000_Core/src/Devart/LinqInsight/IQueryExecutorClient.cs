using System.Collections.Generic;

namespace Devart.LinqInsight
{
	/// <summary>
	/// The side that asks for a query to be analysed (the tool window or a test).
	/// </summary>
	public interface IQueryExecutorClient
	{
		/// <summary>
		/// Asks which of several queries to take; an index outside the list cancels.
		/// </summary>
		int SelectQuery(List<string> queries);
	}
}
