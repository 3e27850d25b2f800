/*
 * Supplies fixed display strings and one fixed Guid for a pivot grid through static accessors that
 * share no mutable state and need no call order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PivotGridSupport
{
    internal static class PivotGridIdentifiers
    {
        /// <summary>
        /// NoInlining keeps each accessor a separate call at runtime rather than having its body
        /// copied into callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public static string GetPivotGridName()
        {
            return "PivotGrid";
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public static string GetPivotGridTitle()
        {
            return "PivotGrid";
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public static string GetPivotGridToolbarName()
        {
            return "PivotGrid Toolbar";
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public static string GetPivotGridCaption()
        {
            return "PivotGrid";
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public static Guid GetPivotGridId()
        {
            // Guid is a value type, so each caller receives its own copy of the stored field.
            return PivotGridGuid;
        }

        /// <summary>
        /// Parsed once when the class is initialized, before the first use of any of its members.
        /// </summary>
        private static readonly Guid PivotGridGuid = new Guid("{F17CDC7E-7393-4e84-ACF8-E36FE4DD43E7}");
    }
}
