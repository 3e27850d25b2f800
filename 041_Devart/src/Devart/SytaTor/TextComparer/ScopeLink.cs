/*
 * Pairs a scope with the scope it refers to on the other side; GetReferencedLink returns a new
 * link with the two swapped.
 */
using System;
namespace Devart.SytaTor.TextComparer
{
	public class ScopeLink : IComparable<ScopeLink>
	{
		private readonly BlockScope scope;

		private readonly BlockScope referencedScope;

		public BlockScope Scope => scope;

		public BlockScope ReferencedScope => referencedScope;

		public ScopeLink(BlockScope sourceScope, BlockScope targetScope)
		{
			scope = sourceScope;
			referencedScope = targetScope;
		}

		public ScopeLink GetReferencedLink()
		{
			return new ScopeLink(referencedScope, scope);
		}

		/// <summary>
		/// Orders by start line ascending, then by end line descending, so of (5,10) and (5,8) the
		/// longer scope comes first; null sorts before any link.
		/// </summary>
		public int CompareTo(ScopeLink other)
		{
			if (other == null)
			{
				return 1;
			}
			int num = scope.StartLine.CompareTo(other.scope.StartLine);
			if (num == 0)
			{
				num = other.scope.EndLine.CompareTo(scope.EndLine);
			}
			return num;
		}
	}
}
