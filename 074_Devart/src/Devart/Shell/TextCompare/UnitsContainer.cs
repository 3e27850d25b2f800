using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	/// <summary>
	/// Contains diff editor components.
	/// </summary>		
	/// <remarks>
	/// Diff editor supports up to four documents.
	/// The <see cref="UnitsContainer.this[UnitIndex]"/> indexer accepts <see cref="UnitIndex"/> enum values.
	/// Don't use the index of collection items.
	/// </remarks>
	public class UnitsContainer: IEnumerable<CompareUnit>
	{
		/// <summary>
		/// Keyed by UnitIndex, not by position, so callers must never rely on the order of
		/// enumeration. Add with an existing key replaces the unit already stored there.
		/// </summary>
		private readonly Dictionary<UnitIndex, CompareUnit> units = new Dictionary<UnitIndex, CompareUnit>();
		
		/// <summary>
		/// Lazy: visibility is re-checked each time the sequence is enumerated, so the result
		/// follows panels that are shown or hidden later.
		/// </summary>
		public IEnumerable<CompareUnit> VisibleUnits
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				foreach (CompareUnit unit in this)
				{
					if (IsVisibleUnit(unit))
						yield return unit;
				}
			}
		}

		public int Count
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return units.Count;
			}
		}

		public int VisibleCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				int count = 0;
				foreach (CompareUnit unit in this)
				{
					if (IsVisibleUnit(unit))
						count++;
				}
				return count;
			}
		}

		/// <summary>
		/// Gets the <see cref="Devart.Shell.TextCompare.CompareUnit"/> by index.
		/// </summary>
		/// <param name="unitIndex">The index of the unit.</param>
		/// <returns>This document's <see cref="Devart.Shell.TextCompare.CompareUnit"/>.</returns>
		public CompareUnit this[UnitIndex unitIndex]
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns null for an index that was never added or was removed, rather than
				// throwing as the dictionary indexer would.
				return units.ContainsKey(unitIndex) ? units[unitIndex] : null;
			}
		}

		/// <summary>
		/// Gets the <see cref="Devart.Shell.TextCompare.CompareUnit"/> by <see cref="Devart.Shell.ITextEditor"/>.
		/// </summary>
		/// <param name="editor">The editor of <see cref="UnitsContainer"/>.</param>
		/// <returns>This editor's <see cref="Devart.Shell.TextCompare.CompareUnit"/>.</returns>
		public CompareUnit this[ITextEditor editor]
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				foreach (KeyValuePair<UnitIndex, CompareUnit> kv in units)
				{
					// Matches by reference identity only, so an editor that merely compares equal
					// to a stored one is not found.
					if (ReferenceEquals(kv.Value.Editor, editor))
						return kv.Value;
				}
				return null;
			}
		}

		/// <summary>
		/// Gets the <see cref="Devart.Shell.TextCompare.CompareUnit"/> by <see cref="Devart.Shell.Compare.HostPanel"/>.
		/// </summary>
		/// <param name="hostPanel">The panel of <see cref="UnitsContainer"/>.</param>
		/// <returns><see cref="Devart.Shell.TextCompare.CompareUnit"/> of this document.</returns>
		public CompareUnit this[HostPanel hostPanel]
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				foreach (KeyValuePair<UnitIndex, CompareUnit> kv in units)
				{
					if (ReferenceEquals(kv.Value.HostPanel, hostPanel))
						return kv.Value;
				}
				return null;
			}
		}

		/// <summary>
		/// A unit with no host panel is treated as hidden.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleUnit(CompareUnit unit)
		{
			return unit.HostPanel != null && unit.HostPanel.Visible;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public UnitIndex GetUnitIndex(CompareUnit unit)
		{
			foreach (KeyValuePair<UnitIndex, CompareUnit> kv in units)
			{
				if (ReferenceEquals(kv.Value, unit))
					return kv.Key;
			}
			// None (0) is the "not found" result, so None must never be used as a real key passed
			// to Add.
			return UnitIndex.None;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Add(UnitIndex unitIndex, CompareUnit unit)
		{
			units[unitIndex] = unit;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Remove(UnitIndex unitIndex)
		{
			units.Remove(unitIndex);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Clear()
		{
			units.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Contains(UnitIndex unitIndex)
		{
			return units.ContainsKey(unitIndex);
		}

		#region IEnumerable<CompareUnit> Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerator<CompareUnit> GetEnumerator()
		{
			return units.Values.GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return units.Values.GetEnumerator();
		}

		#endregion
	}
}
