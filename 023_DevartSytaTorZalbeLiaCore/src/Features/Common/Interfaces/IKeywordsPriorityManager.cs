/*
 * Supplies an integer comparer selected by a keywords context identifier.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;

public interface IKeywordsPriorityManager
{
	IComparer<int> GetComparer(string keywordsContextId);
}
