/*
 * Supplies fixed strings and one identifier for a pivot grid: a name, a caption, a toolbar name, a
 * key and a Guid, each returned by a parameterless static method.
 */
using System;
using System.Runtime.CompilerServices;
using Debug = System.Diagnostics.Debug;
using Devart.Shell;
using Devart.SytaTor;

namespace App.PivotGrid
{
    // Constants provider
    internal static class PivotGridNames
    {
        /// <summary>
        /// Parsed once during type initialization and returned by GetPivotGridId, so every call
        /// yields an equal Guid.
        /// </summary>
        private static readonly Guid pivotGridId = new Guid("{F17CDC7E-7393-4e84-ACF8-E36FE4DD43E7}");

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public static String GetPivotGridName()
        {
            // Name, caption and key all return the same text, so callers cannot tell them apart by
            // value.
            return "PivotGrid";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public static String GetPivotGridCaption()
        {
            return "PivotGrid";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public static String GetPivotGridToolbarName()
        {
            return "PivotGrid Toolbar";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public static String GetPivotGridKey()
        {
            return "PivotGrid";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public static Guid GetPivotGridId()
        {
            return pivotGridId;
        }
    }
}
