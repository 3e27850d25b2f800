/*
 * Adds keyword priority tables for the "QueryOptions" and "SortOrder" contexts to the inherited
 * contextPriorities map when constructed. Each table is built by passing a fixed list of integers
 * to GetPrioritiesFromList.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
	internal class SqlServerKeywordsPriorityManager : KeywordsPriorityManager
	{
		public SqlServerKeywordsPriorityManager() 
		{
			contextPriorities["QueryOptions"] = GetQueryOptionsPriorities();
            contextPriorities["SortOrder"] = GetSortOrderPriorities();
		}

		private SortedList<int, int> GetQueryOptionsPriorities()
		{
			// The entries go to GetPrioritiesFromList in the order written here, so reordering
			// them changes that method's input.
			List<int> result = new List<int>
			                   	{
									848, 952, 966, 996, 1381, 940, 455, 849, 1723, 876, 886, 1201, 1246,
									1679, 1205, 1670, 755, 950
			                   	};
			return GetPrioritiesFromList(result);
		}

		private SortedList<int, int> GetSortOrderPriorities()
		{
			List<int> result = new List<int>()
			                   {
			                   	632, 218
			                   };
			return GetPrioritiesFromList(result);
		}
	}
}
