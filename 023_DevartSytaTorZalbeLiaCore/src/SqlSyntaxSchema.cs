/*
 * Builds, for every TokenSetKind, a ranking of the token types the resolved syntax schema lists
 * for it, and hands out comparers that order token types by that ranking.
 */
using Antlr.Runtime;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core
{
	public sealed class SqlSyntaxSchema
	{
		private readonly Dictionary<TokenSetKind, SortedList<int, int>> categoryList;

		public SqlSyntaxSchema(Devart.Shell.IIocContainer container)
		{
			ISyntaxSchema schema = container.Resolve<ISyntaxSchema>();
			Array values = Enum.GetValues(typeof(TokenSetKind));
			categoryList = new Dictionary<TokenSetKind, SortedList<int, int>>(values.Length);
			foreach (var item in values.OfType<TokenSetKind>())
			{
				categoryList.Add(item, CreateList(schema.GetTokenSet(item)));
			}
		}

		/// <summary>
		/// Returns null only for a kind absent from the dictionary, which holds every value
		/// Enum.GetValues returned at construction.
		/// </summary>
		public IComparer<int> TryGetKeywordComparer(TokenSetKind kind)
		{
			SortedList<int, int> list;
			return !categoryList.TryGetValue(kind, out list) 
				? null 
				: new KeywordComparer(list);
		}

		/// <summary>
		/// Weights count from 1 in enumeration order: items 7, 3, 9 give 7→1, 3→2, 9→3. A repeated
		/// item keeps the weight of its last occurrence.
		/// </summary>
		private SortedList<int, int> CreateList(IEnumerable<int> items)
		{
			SortedList<int, int> list = new SortedList<int, int>();
			int weight = 0;
			items.ForEach(i => list[i] = ++weight);
			return list;
		}

		private class KeywordComparer : IComparer<int>
		{
			private readonly SortedList<int, int> list;

			public KeywordComparer(SortedList<int, int> list)
			{
				this.list = list;
			}

			/// <summary>
			/// Types outside the set weigh int.MaxValue and sort after all listed ones, and two
			/// unlisted types compare equal. Weights are at least 1, so the subtraction in Compare
			/// cannot overflow.
			/// </summary>
			private int GetWeight(int type)
			{
				int result;
				return list.TryGetValue(type, out result)
					? result
					: int.MaxValue;
			}

			public int Compare(int x, int y)
			{
				return GetWeight(x) - GetWeight(y);
			}
		}
	}
}
