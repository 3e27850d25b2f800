/*
 * Maps each UnitIndex to at most one CompareUnit and lets callers find a unit by index, editor or
 * host panel, or list the units whose host panel is visible. Lookups by index use the dictionary.
 * The other lookups scan it and return the first match, so when two units share an editor or
 * panel, which one is returned is not defined.
 */
using System.Collections;
using System.Collections.Generic;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
	public class UnitsContainer : IEnumerable<CompareUnit>
	{
		private readonly Dictionary<UnitIndex, CompareUnit> dictionary = new Dictionary<UnitIndex, CompareUnit>();

		public CompareUnit this[UnitIndex unitIndex]
		{
			get
			{
				// A missing index yields null rather than the exception the dictionary indexer
				// would throw.
				if (!this.dictionary.ContainsKey(unitIndex))
					return null;
				return this.dictionary[unitIndex];
			}
		}

		public CompareUnit this[ITextEditor editor]
		{
			get
			{
				foreach (KeyValuePair<UnitIndex, CompareUnit> pair in this.dictionary)
				{
					if (pair.Value.Editor == editor)
						return pair.Value;
				}
				return null;
			}
		}

		public CompareUnit this[HostPanel hostPanel]
		{
			get
			{
				foreach (KeyValuePair<UnitIndex, CompareUnit> pair in this.dictionary)
				{
					if (pair.Value.HostPanel == hostPanel)
						return pair.Value;
				}
				return null;
			}
		}

		public IEnumerable<CompareUnit> VisibleUnits
		{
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
			get { return this.dictionary.Count; }
		}

		public int VisibleCount
		{
			get
			{
				// Counts by rescanning all units on each read; nothing is cached.
				var result = 0;
				foreach (var item in this)
				{
					if (IsVisibleUnit(item))
						result++;
				}
				return result;
			}
		}

		public bool IsVisibleUnit(CompareUnit unit)
		{
			// A unit with no host panel counts as hidden; a null unit throws.
			return (unit.HostPanel != null) && (unit.HostPanel.Visible);
		}

		public UnitIndex GetUnitIndex(CompareUnit unit)
		{
			foreach (KeyValuePair<UnitIndex, CompareUnit> pair in this.dictionary)
			{
				if (pair.Value == unit)
					return pair.Key;
			}
			// UnitIndex.None is returned for a unit not in the container.
			return UnitIndex.None;
		}

		public void Add(UnitIndex unitIndex, CompareUnit unit)
		{
			// Assigning through the indexer replaces any unit already stored under this index
			// instead of throwing.
			this.dictionary[unitIndex] = unit;
		}

		public void Remove(UnitIndex unitIndex)
		{
			this.dictionary.Remove(unitIndex);
		}

		public void Clear()
		{
			this.dictionary.Clear();
		}

		public bool Contains(UnitIndex unitIndex)
		{
			return this.dictionary.ContainsKey(unitIndex);
		}

		public IEnumerator<CompareUnit> GetEnumerator()
		{
			return this.dictionary.Values.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.dictionary.Values.GetEnumerator();
		}
	}
}
