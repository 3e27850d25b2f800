/*
 * Holds the user-facing settings for text comparison: whitespace, newline, case and comment
 * handling, symbol comparison mode, outlining, scroll synchronization, similar-line search and a
 * quality level. Each setter calls OnOptionChanged only when the value actually differs.
 * AssignTextCompareOptions copies every setting between BeginUpdate and EndUpdate, and
 * AssignInternal uses it when the source is also TextCompareOptions. Scroll synchronization,
 * outlining, quick similar finding and similar-line search default to true. ComparisonQuality
 * defaults to 4 and SymbolComparison to OnlySymbolComparison; the remaining flags are false.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare
{
    public class TextCompareOptions : CompareOptionsBase, ITextCompareOptions, ICloneable
    {
        /// <summary>
        /// Static, so one converter is shared by all instances; it is filled on first use by
        /// GetColorConverter.
        /// </summary>
        private static TypeConverter converter;

        private bool ignoreSpaces;
        private bool ignoreNewLines;
        private bool ignoreCase;
        private bool ignoreComments;

        // Default constructor.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public TextCompareOptions()
        {
        }

        public bool IgnoreSpaces
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ignoreSpaces;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Setting the current value again raises no change notification; every setter
                // below follows this pattern.
                if (ignoreSpaces != value)
                {
                    ignoreSpaces = value;
                    OnOptionChanged();
                }
            }
        }

        public bool IgnoreNewLines
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ignoreNewLines;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (ignoreNewLines != value)
                {
                    ignoreNewLines = value;
                    OnOptionChanged();
                }
            }
        }

        public bool IgnoreCase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ignoreCase;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (ignoreCase != value)
                {
                    ignoreCase = value;
                    OnOptionChanged();
                }
            }
        }

        /// <summary>
        /// Copies every text comparison setting from tco, which must not be null. Each property
        /// setter still notifies separately for each value that differs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AssignTextCompareOptions(TextCompareOptions tco)
        {
            // EndUpdate sits in finally, so it runs even if a setter throws, keeping the two calls
            // paired.
            BeginUpdate();
            try
            {
                ComparisonQuality = tco.ComparisonQuality;
                EnableScrollSynchronization = tco.EnableScrollSynchronization;
                FindSimilarLines = tco.FindSimilarLines;
                IgnoreCase = tco.IgnoreCase;
                IgnoreComments = tco.IgnoreComments;
                IgnoreNewLines = tco.IgnoreNewLines;
                IgnoreSpaces = tco.IgnoreSpaces;
                SmartCollapseAfterOpening = tco.SmartCollapseAfterOpening;
                // SymbolComparison is virtual, so a subclass override's setter runs here.
                SymbolComparison = tco.SymbolComparison;
                UseOutlining = tco.UseOutlining;
                UseQuickSimilarFinding = tco.UseQuickSimilarFinding;
            }
            finally
            {
                EndUpdate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AssignInternal(CompareOptionsBase other)
        {
            // Base settings are copied first. When other is not TextCompareOptions, the
            // text-specific settings are left unchanged.
            base.AssignInternal(other);
            TextCompareOptions tco = other as TextCompareOptions;
            if (tco != null)
            {
                AssignTextCompareOptions(tco);
            }
        }

        /// <summary>
        /// Virtual, so derived options may change how the mode is stored or reported.
        /// </summary>
        public virtual SymbolComparisonType SymbolComparison
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.symbolComparison;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (symbolComparison != value)
                {
                    symbolComparison = value;
                    OnOptionChanged();
                }
            }
        }

        private SymbolComparisonType symbolComparison = SymbolComparisonType.OnlySymbolComparison;

        public bool IgnoreComments
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.ignoreComments;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (ignoreComments != value)
                {
                    ignoreComments = value;
                    OnOptionChanged();
                }
            }
        }

        private bool enableScrollSynchronization = true;
        public bool EnableScrollSynchronization
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.enableScrollSynchronization; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (enableScrollSynchronization != value)
                {
                    enableScrollSynchronization = value;
                    OnOptionChanged();
                }
            }
        }

        private bool useOutlining = true;
        public virtual bool UseOutlining
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.useOutlining; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (useOutlining != value)
                {
                    useOutlining = value;
                    OnOptionChanged();
                }
            }
        }

        private bool smartCollapseAfterOpening;
        public bool SmartCollapseAfterOpening
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return smartCollapseAfterOpening;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (smartCollapseAfterOpening != value)
                {
                    smartCollapseAfterOpening = value;
                    OnOptionChanged();
                }
            }
        }

        private bool useQuickSimilarFinding = true;
        public bool UseQuickSimilarFinding
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return useQuickSimilarFinding;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (useQuickSimilarFinding != value)
                {
                    useQuickSimilarFinding = value;
                    OnOptionChanged();
                }
            }
        }

        /// <summary>
        /// The setter accepts any integer; no range is enforced here.
        /// </summary>
        private int comparisonQuality = 4;
        public int ComparisonQuality
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return comparisonQuality;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (comparisonQuality != value)
                {
                    comparisonQuality = value;
                    OnOptionChanged();
                }
            }
        }

        private bool findSimilarLines = true;
        public bool FindSimilarLines
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return findSimilarLines;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                if (findSimilarLines != value)
                {
                    findSimilarLines = value;
                    OnOptionChanged();
                }
            }
        }

        /// <summary>
        /// Creates the Color type converter on first call and returns the same instance afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static TypeConverter GetColorConverter()
        {
            if (converter == null)
            {
                converter = TypeDescriptor.GetConverter(typeof(Color));
            }
            return converter;
        }
    }
}
