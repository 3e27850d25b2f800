/*
 * Stores compare units keyed by UnitIndex in a dictionary, at most one unit per index. Units can
 * be found by index, editor or host panel; editor and host panel lookups scan every entry and
 * return the first match or null. Visibility comes from the host panel, and VisibleUnits and
 * VisibleCount work it out again on every access.
 */
using System.Collections.Generic;
using Devart.Shell;
using Devart.SytaTor.TextComparer;
using Devart.Shell.Compare;
using Devart.Shell.UI;
using System.Windows.Forms;

namespace Devart.SytaTor.TextComparer
{
    public class UnitsContainer : IEnumerable<CompareUnit>
    {
        public IEnumerable<CompareUnit> VisibleUnits
        {
            get
            {
                foreach( var unit in this )
                {
                    if( IsVisibleUnit( unit ) )
                        yield return unit;
                }
            }
        }

        public int Count
        {
            get
            {
                return units.Count;
            }
        }

        public int VisibleCount
        {
            get
            {
                var visibleCount = 0;
                foreach( var unit in this )
                {
                    if( IsVisibleUnit( unit ) )
                        visibleCount++;
                }
                return visibleCount;
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an index that holds no unit.
        /// </summary>
        public CompareUnit this[ UnitIndex unitIndex ]
        {
            get
            {
                return units.ContainsKey( unitIndex ) ? units[unitIndex] : null;
            }
        }

        /// <summary>
        /// Compares each stored unit's Editor with the given one.
        /// </summary>
        public CompareUnit this[ ITextEditor editor ]
        {
            get
            {
                foreach( var kvp in units )
                {
                    if( kvp.Value.Editor == editor )
                        return kvp.Value;
                }

                return null;
            }
        }

        public CompareUnit this[ HostPanel hostPanel ]
        {
            get
            {
                foreach( var kvp in units )
                {
                    if( kvp.Value.HostPanel == hostPanel )
                        return kvp.Value;
                }

                return null;
            }
        }

        public UnitsContainer()
        {
        }

        /// <summary>
        /// Visible only when the unit has a host panel and that panel's Visible is true.
        /// </summary>
        public bool IsVisibleUnit( CompareUnit unit )
        {
            return unit.HostPanel != null && unit.HostPanel.Visible;
        }

        /// <summary>
        /// Reverse lookup by scanning the entries; None when the unit is not stored.
        /// </summary>
        public UnitIndex GetUnitIndex( CompareUnit unit )
        {
            foreach( var kvp in units )
            {
                if( kvp.Value == unit )
                    return kvp.Key;
            }

            return UnitIndex.None;
        }

        /// <summary>
        /// Assigning through the dictionary indexer replaces a unit already stored at that index
        /// instead of throwing.
        /// </summary>
        public void Add( UnitIndex unitIndex, CompareUnit unit )
        {
            units[unitIndex] = unit;
        }

        /// <summary>
        /// Dictionary.Remove ignores an index that is not present.
        /// </summary>
        public void Remove( UnitIndex unitIndex )
        {
            units.Remove( unitIndex );
        }

        public void Clear()
        {
            units.Clear();
        }

        public bool Contains( UnitIndex unitIndex )
        {
            return units.ContainsKey( unitIndex );
        }

        /// <summary>
        /// Yields units in the dictionary's enumeration order, which is not sorted by UnitIndex.
        /// </summary>
        public IEnumerator<CompareUnit> GetEnumerator()
        {
            return units.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return units.Values.GetEnumerator();
        }

        private readonly Dictionary<UnitIndex, CompareUnit> units = new Dictionary<UnitIndex, CompareUnit>();
    }
}
