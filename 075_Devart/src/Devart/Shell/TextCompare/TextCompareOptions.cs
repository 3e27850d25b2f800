/*
 * Holds the user settings for text comparison and its display. Whenever a setter stores a
 * different value, it raises a change notification through OnOptionChanged.
 * AssignTextCompareOptions copies every own setting from another instance inside a
 * BeginUpdate/EndUpdate pair. AssignInternal runs it after the base assignment when the source is
 * also a TextCompareOptions. A shared Color converter is created lazily on first use.
 */
using System.ComponentModel;
using System.Drawing;
using Devart.Shell.Compare;

namespace Devart.Shell.TextCompare {
    /// <summary>
    /// Used in text compare control
    /// </summary>
    public class TextCompareOptions : CompareOptionsBase, ITextCompareOptions {
        static TypeConverter colorTypeConverter;

        /// <summary>
        /// Created on first access and shared by all instances.
        /// </summary>
        static TypeConverter ColorTypeConverter {
            get {
                if (colorTypeConverter == null) {
                    colorTypeConverter = TypeDescriptor.GetConverter(typeof(Color));
                }
                return colorTypeConverter;
            }
        }

        #region Own

        /// <summary>
        /// Defaults: whole-row symbol comparison, quality 4, and scroll synchronization, outlining,
        /// similar-line search and quick similar search switched on; the other flags start false.
        /// </summary>
        private bool ignoreSpaces;
        private bool ignoreNewLines;
        private bool ignoreCase;
        private SymbolComparisonType symbolComparison = SymbolComparisonType.Row;
        private bool ignoreComments;
        private bool enableScrollSyncronization = true;
        private bool useOutlining = true;
        private bool smartCollapseAfterOpening;
        private int comparisonQuality = 4;
        private bool findSimilarLines = true;
        private bool useQuickSimilarFinding = true;
        
        /// <summary>
        /// Every setter follows the same rule: assigning the current value does nothing, and only a
        /// real change calls OnOptionChanged.
        /// </summary>
        public bool IgnoreSpaces {
            get { return ignoreSpaces; }
            set {
                if (ignoreSpaces != value) {
                    ignoreSpaces = value;
                    OnOptionChanged();
                }
            }
        }

        public bool IgnoreNewLines {
            get { return ignoreNewLines; }
            set {
                if (ignoreNewLines != value) {
                    ignoreNewLines = value;
                    OnOptionChanged();
                }
            }
        }

        public bool IgnoreCase {
            get { return ignoreCase; }
            set {
                if (ignoreCase != value) {
                    ignoreCase = value;
                    OnOptionChanged();
                }
            }
        }

        /// <summary>
        /// Virtual, like UseOutlining, so a subclass may change how the value is read or stored.
        /// </summary>
        public virtual SymbolComparisonType SymbolComparison {
            get { return symbolComparison; }
            set {
                if (symbolComparison != value) {
                    symbolComparison = value;
                    OnOptionChanged();
                }
            }
        }

        public bool IgnoreComments {
            get { return ignoreComments; }
            set {
                if (ignoreComments != value) {
                    ignoreComments = value;
                    OnOptionChanged();
                }
            }
        }

        public bool EnableScrollSynchronization {
            get { return enableScrollSyncronization; }
            set {
                if (enableScrollSyncronization != value) {
                    enableScrollSyncronization = value;
                    OnOptionChanged();
                }
            }
        }

        public virtual bool UseOutlining {
            get { return useOutlining; }
            set {
                if (useOutlining != value) {
                    useOutlining = value;
                    OnOptionChanged();
                }
            }
        }

        public bool SmartCollapseAfterOpening {
            get { return smartCollapseAfterOpening; }
            set {
                if (smartCollapseAfterOpening != value) {
                    smartCollapseAfterOpening = value;
                    OnOptionChanged();
                }
            }
        }

        public bool UseQuickSimilarFinding {
            get { return useQuickSimilarFinding; }
            set {
                if (useQuickSimilarFinding != value) {
                    useQuickSimilarFinding = value;
                    OnOptionChanged();
                }
            }
        }

        /// <summary>
        /// Any integer is stored; no range is enforced here.
        /// </summary>
        public int ComparisonQuality {
            get { return comparisonQuality; }
            set {
                if (comparisonQuality != value) {
                    comparisonQuality = value;
                    OnOptionChanged();
                }
            }
        }

        public bool FindSimilarLines {
            get { return findSimilarLines; }
            set {
                if (findSimilarLines != value) {
                    findSimilarLines = value;
                    OnOptionChanged();
                }
            }
        }

        /// <summary>
        /// Copies all eleven own settings through their setters, so only values that differ raise
        /// OnOptionChanged. EndUpdate runs in finally even if a setter throws. Base class settings
        /// are not copied here.
        /// </summary>
        public void AssignTextCompareOptions(TextCompareOptions tco) {
            BeginUpdate();
            try {
                this.ComparisonQuality = tco.ComparisonQuality;
                this.EnableScrollSynchronization = tco.EnableScrollSynchronization;
                this.FindSimilarLines = tco.FindSimilarLines;
                this.IgnoreCase = tco.IgnoreCase;
                this.IgnoreComments = tco.IgnoreComments;
                this.IgnoreNewLines = tco.IgnoreNewLines;
                this.IgnoreSpaces = tco.IgnoreSpaces;
                this.SmartCollapseAfterOpening = tco.SmartCollapseAfterOpening;
                this.SymbolComparison = tco.SymbolComparison;
                this.UseOutlining = tco.UseOutlining;
                this.UseQuickSimilarFinding = tco.UseQuickSimilarFinding;
            } finally {
                EndUpdate();
            }
        }

        /// <summary>
        /// Base settings are assigned first. The text settings follow only when other is a
        /// TextCompareOptions and are left unchanged otherwise.
        /// </summary>
        protected override void AssignInternal(CompareOptionsBase other) {
            base.AssignInternal(other);
            var otherTextOptions = other as TextCompareOptions;
            if (otherTextOptions != null) {
                AssignTextCompareOptions(otherTextOptions);
            }
        }

        #endregion

    }
}
