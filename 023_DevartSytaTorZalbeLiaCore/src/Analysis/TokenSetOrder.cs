/*
 * Gives each token set kind an ordering taken from the order in which the syntax schema lists that
 * set's tokens, and returns comparers that sort token types by that order. The tables are built
 * once in the constructor for every enum value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal sealed class TokenSetOrder
	{
		private readonly Dictionary<TokenSetKind, SortedList<int, int>> orders;

		public                              TokenSetOrder(IIocContainer container)
		{
			ISyntaxSchema syntaxSchema  = container.Resolve<ISyntaxSchema>();
			Array values  = Enum.GetValues(typeof(TokenSetKind));
			this.orders  = new Dictionary<TokenSetKind, SortedList<int, int>>(values.Length);
			foreach (TokenSetKind tokenSetKind in values.OfType<TokenSetKind>())
			{
				this.orders.Add(tokenSetKind, this.CreateOrder(syntaxSchema.GetTokenSet(tokenSetKind)));
			}
		}

		public IComparer<int>               GetComparer(TokenSetKind kind)
		{
			SortedList<int, int> sortedList;
			if (!this.orders.TryGetValue(kind, out sortedList))
			{
				// Returns null for a kind that has no table.
				return null;
			}
			return new TokenSetOrder.TokenOrderComparer(sortedList);
		}

		private SortedList<int, int>        CreateOrder(IEnumerable<int> tokens)
		{
			SortedList<int, int> order  = new SortedList<int, int>();
			int position  = 0;
			// Positions start at 1. If a token appears more than once, its last listing wins: for
			// [5, 9, 5], 5 maps to 3 and 9 maps to 2.
			tokens.ForEach((int keyword) => order[keyword] = ++position);
			return order;
		}

		private class TokenOrderComparer : IComparer<int>
		{
			private readonly SortedList<int, int> order;

			public TokenOrderComparer(SortedList<int, int> order)
			{
				this.order  = order;
			}

			private int                           GetPosition(int token)
			{
				int result;
				if(!this.order.TryGetValue(token, out result))
				{
					// Tokens not in the set get int.MaxValue, so they sort after all listed tokens
					// and compare equal to each other.
					return int.MaxValue;
				}
				return result;
			}

			public int                            Compare(int x, int y)
			{
				// The subtraction cannot overflow because every position is between 1 and
				// int.MaxValue.
				return this.GetPosition(x) - this.GetPosition(y);
			}
		}
	}
}
