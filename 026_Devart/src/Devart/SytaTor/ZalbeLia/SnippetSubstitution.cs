/*
 * Holds a snippet placeholder's id, tooltip and a list of positions where it matches. Each Clone
 * builds a new instance of its own class from its values and then calls CopyTo. CopyTo gives the
 * copy its own position list, filled with the same entries.
 */
using System.Collections.Generic;

namespace Devart.SytaTor.ZalbeLia
{
	public class SnippetSubstitution : System.ICloneable
	{
		private string id;
		private string tooltip;
		/// <summary>
		/// Positions returns this list itself, so callers add or remove matches on it directly.
		/// </summary>
		private List<SubstitutionMatch> positions = new List<SubstitutionMatch>();

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public SnippetSubstitution(string id, string tooltip)
		{
			this.id = id;
			this.tooltip = tooltip;
		}

		public string Id
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return id; }
		}

		public List<SubstitutionMatch> Positions
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return positions; }
		}

		/// <summary>
		/// The id length plus two; an id of "table" gives 7.
		/// </summary>
		public int Length
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return id.Length + 2; }
		}

		public string Tooltip
		{
			[System.Runtime.CompilerServices.MethodImpl(
				System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return tooltip; }
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual object Clone()
		{
			SnippetSubstitution obj = new SnippetSubstitution(this.id, this.tooltip);
			CopyTo(obj);
			return obj;
		}

		[System.Runtime.CompilerServices.MethodImpl(
			System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public virtual void CopyTo(SnippetSubstitution substitution)
		{
			// A new List is made, so adding or removing matches on the copy does not change the
			// original's list.
			substitution.positions = new List<SubstitutionMatch>(this.positions);
		}
	}
}
