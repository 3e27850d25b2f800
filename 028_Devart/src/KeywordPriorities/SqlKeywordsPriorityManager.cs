/*
 * Registers keyword priority lists for two member-list contexts, keyed by the strings
 * "QueryOptions" and "SortOrder" in the inherited contextPriorities table.
 */
using System.Collections.Generic;

using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace KeywordPriorities
{
	internal class SqlKeywordsPriorityManager : Devart.SytaTor.ZalbeLia.Core.Features.MemberList.KeywordsPriorityManager
	{
		public SqlKeywordsPriorityManager()
		{
			// Both entries are filled in the constructor, so they are in place before any lookup
			// on this instance. Each comes from a fixed integer list converted by the inherited
			// GetPrioritiesFromList.
			this.contextPriorities["QueryOptions"] = GetQueryOptionsContextPriorities();
            this.contextPriorities["SortOrder"] = GetSortOrderContextPriorities();
		}

		private SortedList<int, int> GetQueryOptionsContextPriorities()
		{
			List<int> priorityContext = new List<int>()
										{
											844,
											947,
											961,
											991,
											1375,
											935,
											452,
											845,
											1715,
											872,
											882,
											1195,
											1240,
											1672,
											1199,
											1664,
											752,
											945
										};

			return GetPrioritiesFromList(priorityContext);
		}

		private SortedList<int, int> GetSortOrderContextPriorities()
        {
			List<int> priorityContext = new List<int>()
										{
											629,
											216
										};

			return GetPrioritiesFromList(priorityContext);
        }
	}
}
