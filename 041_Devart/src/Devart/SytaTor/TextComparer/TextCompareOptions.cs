/*
 * Text comparison settings layered on CompareOptionsBase. Each public setter stores a value and
 * calls OnOptionChanged only when the value differs, so assigning the current value raises
 * nothing. AssignInternal lets the base copy its own settings first, then copies the text-specific
 * ones when the source is also a TextCompareOptions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Compare;

namespace Devart.SytaTor.TextComparer
{
	public class TextCompareOptions : CompareOptionsBase, ITextCompareOptions, ICloneable
	{
		private static TypeConverter _colorConverter;

		// Fields...
		private SymbolComparisonType _symbolComparison = SymbolComparisonType.CaseInsensitiveStrict;
		private bool _ignoreSpaces;
		private bool _ignoreNewLines;
		private bool _ignoreCase;
		private bool _enableScrollSynchronization = true;
		private bool _useOutlining = true;
		private bool _ignoreComments;
		private bool _smartCollapseAfterOpening;
		/// <summary>
		/// The setter enforces no range; any int is stored as given.
		/// </summary>
		private int _comparisonQuality = 4;
		private bool _findSimilarLines = true;
		private bool _useQuickSimilarFinding = true;

		// Properties
		public bool IgnoreSpaces
		{
			get
			{
				return _ignoreSpaces;
			}
			set
			{
				if (_ignoreSpaces != value)
				{
					_ignoreSpaces = value;
					OnOptionChanged();
				}
			}
		}

		public bool IgnoreNewLines
		{
			get
			{
				return _ignoreNewLines;
			}
			set
			{
				if (_ignoreNewLines != value)
				{
					_ignoreNewLines = value;
					OnOptionChanged();
				}
			}
		}

		public bool IgnoreCase
		{
			get
			{
				return _ignoreCase;
			}
			set
			{
				if (_ignoreCase != value)
				{
					_ignoreCase = value;
					OnOptionChanged();
				}
			}
		}

		/// <summary>
		/// Virtual, like UseOutlining, so a derived class may override how these two are stored or
		/// reported.
		/// </summary>
		public virtual SymbolComparisonType SymbolComparison
		{
			get
			{
				return _symbolComparison;
			}
			set
			{
				if (_symbolComparison != value)
				{
					_symbolComparison = value;
					OnOptionChanged();
				}
			}
		}

		public bool IgnoreComments
		{
			get
			{
				return _ignoreComments;
			}
			set
			{
				if (_ignoreComments != value)
				{
					_ignoreComments = value;
					OnOptionChanged();
				}
			}
		}

		public bool EnableScrollSynchronization
		{
			get
			{
				return _enableScrollSynchronization;
			}
			set
			{
				if (_enableScrollSynchronization != value)
				{
					_enableScrollSynchronization = value;
					OnOptionChanged();
				}
			}
		}

		public virtual bool UseOutlining
		{
			get
			{
				return _useOutlining;
			}
			set
			{
				if (_useOutlining != value)
				{
					_useOutlining = value;
					OnOptionChanged();
				}
			}
		}

		public bool SmartCollapseAfterOpening
		{
			get
			{
				return _smartCollapseAfterOpening;
			}
			set
			{
				if (_smartCollapseAfterOpening != value)
				{
					_smartCollapseAfterOpening = value;
					OnOptionChanged();
				}
			}
		}

		public bool UseQuickSimilarFinding
		{
			get
			{
				return _useQuickSimilarFinding;
			}
			set
			{
				if (_useQuickSimilarFinding != value)
				{
					_useQuickSimilarFinding = value;
					OnOptionChanged();
				}
			}
		}

		public int ComparisonQuality
		{
			get
			{
				return _comparisonQuality;
			}
			set
			{
				if (_comparisonQuality != value)
				{
					_comparisonQuality = value;
					OnOptionChanged();
				}
			}
		}

		public bool FindSimilarLines
		{
			get
			{
				return _findSimilarLines;
			}
			set
			{
				if (_findSimilarLines != value)
				{
					_findSimilarLines = value;
					OnOptionChanged();
				}
			}
		}

		private static TypeConverter ColorConverter
		{
			get
			{
				return (_colorConverter ?? (_colorConverter = TypeDescriptor.GetConverter(typeof(Color))));
			}
		}

		// Methods...
		public void AssignTextCompareOptions(TextCompareOptions tco)
		{
			// All eleven properties are copied through their setters inside BeginUpdate/EndUpdate,
			// so each value that differs calls OnOptionChanged. The finally makes EndUpdate run
			// even if a setter throws. A null tco throws NullReferenceException at the first read.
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
				SymbolComparison = tco.SymbolComparison;
				UseOutlining = tco.UseOutlining;
				UseQuickSimilarFinding = tco.UseQuickSimilarFinding;
			}
			finally
			{
				EndUpdate();
			}
		}

		protected override void AssignInternal(CompareOptionsBase other)
		{
			base.AssignInternal(other);
			// Any other CompareOptionsBase type receives only the base-class settings, and the
			// text options here stay unchanged.
			if (other is TextCompareOptions)
			{
				AssignTextCompareOptions((TextCompareOptions)other);
			}
		}
	}
}
