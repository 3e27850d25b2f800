/*
 * Orders comparison pairs for display by object type first and by name second. Each pair is keyed
 * by its source side, or by its target side when the source is null. Type order comes from a
 * priority list the caller supplies; without one, localized type names are compared
 * case-insensitively in the current culture.
 */
using Devart.SytaTor;
using Devart.SytaTor.Data.Interfaces;
using ComparisonStates;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SourceControl.Comparers
{
    /// <summary>
    /// Specifies the sorter helper class for organizing source items.
    /// </summary>
	internal class DatabaseObjectComparer : IComparer<ComparisonPair>
	{
        /// <summary>
        /// Ordered type names where a type's position is its sort rank; when null, types are
        /// ordered alphabetically by their localized names instead.
        /// </summary>
        private IList<string> m_priorities;
        private bool m_descending;

        #region Constructors Methods

        /// <summary>
        /// Specifies the sorter helper constructor with type priorities and sort direction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public DatabaseObjectComparer(IList<string> priorities, bool descending)
        {
            m_priorities = priorities;
            m_descending = descending;
        }

        #endregion Constructors Methods

        #region Compare Method

        /// <summary>
        /// Specifies the method to compares source items.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Compare(ComparisonPair x, ComparisonPair y)
        {
            // A pair with no source falls back to its target, so each pair needs at least one
            // non-null side.
            string type1 = x.GetSource() != null
                ? x.GetSource().ObjectType
                : x.GetTarget().ObjectType;
            string type2 = y.GetSource() != null
                ? y.GetSource().ObjectType
                : y.GetTarget().ObjectType;

            if (m_priorities == null)
            {
                // Localization only happens in the alphabetical mode; priority lookups use the raw
                // type strings, so the list must hold unlocalized type names.
                type1 = SytaTorUtils.GetStringResourceByType(type1, false);
                type2 = SytaTorUtils.GetStringResourceByType(type2, false);
            }

            // A type missing from the list gets index -1 and so sorts before every listed type;
            // e.g. with priorities [Table, View], Table (0) against View (1) gives -1.
            int result = m_priorities != null
                ? m_priorities.IndexOf(type1).CompareTo(m_priorities.IndexOf(type2))
                : string.Compare(type1, type2, System.StringComparison.CurrentCultureIgnoreCase);

            if (result == 0)
            {
                string name1 = x.GetSource() != null ? x.GetSource().Name : x.GetTarget().Name;
                string name2 = y.GetSource() != null ? y.GetSource().Name : y.GetTarget().Name;
                result = string.Compare(name1, name2, System.StringComparison.CurrentCultureIgnoreCase);
                // Descending reverses only the name tie-break; type order stays ascending either
                // way.
                if (m_descending)
                {
                    result = -result;
                }
            }

            return result;
        }

        #endregion Compare Method
	}
}
