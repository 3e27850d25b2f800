/*
 * Builds a fixed two-sided sample of a CREATE TABLE script split into colored fragments, along
 * with the rows each side highlights as removed, added or changed. The constructor first copies
 * four foreground colors from the active editor text styles into styleColors. It then builds both
 * highlight lists and both seven-row line lists from those colors, so the sample follows the
 * user's current syntax colors. A row is drawn by its SampleFragment pieces in order, and a
 * SampleHighlight points at a row by its index in a line list.
 */
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.TextComparer
{
internal partial class CompareSample
{
	/// <summary>
	/// One rendered row: its fragments in drawing order plus a fixed Offset. The rows built below
	/// use the parameterless constructor through collection initializers, so their Offset is
	/// Point.Empty.
	/// </summary>
	public class SampleLine : List<CompareSample.SampleFragment>
	{
		private readonly Point offset;

		public SampleLine()
		{
			this.offset = Point.Empty;
		}

		public SampleLine(Point offset)
		{
			this.offset = offset;
		}

		public Point Offset
		{
			get
			{
				return this.offset;
			}
		}
	}

	/// <summary>
	/// Marks one row for highlighting: Kind picks the difference style and Line is the row
	/// position. Block keeps Point.Empty unless it is set, and it is set only for the Changed
	/// entries below.
	/// </summary>
	public class SampleHighlight
	{
		public CompareSample.DifferenceKind Kind { get; set; }

		public int Line { get; set; }

		public Point Block { get; set; }
	}

	/// <summary>
	/// An immutable piece of text and the color it is drawn in; a row's visible text is its
	/// fragments' Text values joined in order.
	/// </summary>
	public class SampleFragment
	{
		private readonly string text;

		private readonly Color color;

		public string Text
		{
			get
			{
				return this.text;
			}
		}

		public SampleFragment(string text, Color color)
		{
			this.text = text;
			this.color = color;
		}

		public Color Color
		{
			get
			{
				return this.color;
			}
		}
	}

	/// <summary>
	/// Maps each token style to a foreground color and is filled by LoadStyleColors. Every fragment
	/// reads it through the indexer, so a kind missing from the dictionary would throw
	/// KeyNotFoundException.
	/// </summary>
	private Dictionary<CompareSample.StyleKind, Color> styleColors;

	public CompareSample(ComparePreviewControl owner)
	{
		// Without an options service there are no style colors to read, so the constructor stops
		// here and leaves all four lists null.
		if (ServiceManager.Options == null)
		{
			return;
		}
		// Must run before any fragment is built, because each fragment's color comes from
		// styleColors.
		this.LoadStyleColors();
		// Line values match zero-based positions in the line lists. Row 2 is COL_IN_SOURCE in the
		// source and the blank row in the target, row 4 is the blank row in the source and
		// COL_IN_TARGET in the target, and row 6 is COL_DIFFERENT on both sides.
		List<CompareSample.SampleHighlight> list = new List<CompareSample.SampleHighlight>();
		list.Add(new CompareSample.SampleHighlight
		{
			Kind = DifferenceKind.Removed,
			Line = 2
		});
		list.Add(new CompareSample.SampleHighlight
		{
			Kind = DifferenceKind.Added,
			Line = 4
		});
		// Block (14, 4) lines up with the differing type keyword: 14 is the length of
		// "COL_DIFFERENT " with its trailing space, and 4 is the length of both DATE and CHAR.
		list.Add(new CompareSample.SampleHighlight
		{
			Kind = DifferenceKind.Changed,
			Line = 6,
			Block = new Point(14, 4)
		});
		this.SourceHighlights = list;
		// Holds the same three entries as the source list, but as separate objects, so editing one
		// side's highlights leaves the other side unchanged.
		List<CompareSample.SampleHighlight> list2 = new List<CompareSample.SampleHighlight>();
		list2.Add(new CompareSample.SampleHighlight
		{
			Kind = DifferenceKind.Removed,
			Line = 2
		});
		list2.Add(new CompareSample.SampleHighlight
		{
			Kind = DifferenceKind.Added,
			Line = 4
		});
		list2.Add(new CompareSample.SampleHighlight
		{
			Kind = DifferenceKind.Changed,
			Line = 6,
			Block = new Point(14, 4)
		});
		this.TargetHighlights = list2;
		this.SourceLines = new List<CompareSample.SampleLine>();
		this.SourceLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("CREATE TABLE ", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("T_SORT ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator])
		});
		this.SourceLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("ID ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("INT", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment(",", this.styleColors[StyleKind.Operator])
		});
		this.SourceLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("COL_IN_SOURCE ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("CHAR", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator]),
			new CompareSample.SampleFragment("15", this.styleColors[StyleKind.Number]),
			new CompareSample.SampleFragment("),", this.styleColors[StyleKind.Operator])
		});
		this.SourceLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("C4 ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("CHAR", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator]),
			new CompareSample.SampleFragment("15", this.styleColors[StyleKind.Number]),
			new CompareSample.SampleFragment("),", this.styleColors[StyleKind.Operator])
		});
		// A single empty fragment keeps this row present but blank, so the source stays aligned
		// with COL_IN_TARGET at row 4 of the target.
		this.SourceLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment(string.Empty, this.styleColors[StyleKind.Operator])
		});
		this.SourceLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("C5 ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("CHAR", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator]),
			new CompareSample.SampleFragment("15", this.styleColors[StyleKind.Number]),
			new CompareSample.SampleFragment("),", this.styleColors[StyleKind.Operator])
		});
		this.SourceLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("COL_DIFFERENT ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("DATE", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment(");", this.styleColors[StyleKind.Operator])
		});
		this.TargetLines = new List<CompareSample.SampleLine>();
		this.TargetLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("CREATE TABLE ", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("T_SORT ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator])
		});
		this.TargetLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("ID ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("INT", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment(",", this.styleColors[StyleKind.Operator])
		});
		// Blank counterpart of COL_IN_SOURCE at row 2, which keeps every later row aligned with
		// the source.
		this.TargetLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment(string.Empty, this.styleColors[StyleKind.Operator])
		});
		this.TargetLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("C4 ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("CHAR", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator]),
			new CompareSample.SampleFragment("15", this.styleColors[StyleKind.Number]),
			new CompareSample.SampleFragment("),", this.styleColors[StyleKind.Operator])
		});
		this.TargetLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("COL_IN_TARGET ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("DATE", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment(",", this.styleColors[StyleKind.Operator])
		});
		this.TargetLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("C5 ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("CHAR", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator]),
			new CompareSample.SampleFragment("15", this.styleColors[StyleKind.Number]),
			new CompareSample.SampleFragment("),", this.styleColors[StyleKind.Operator])
		});
		// Past "COL_DIFFERENT " this row reads CHAR(255)); where the source reads DATE);, which is
		// the span the Changed highlight's Block starts at.
		this.TargetLines.Add(new CompareSample.SampleLine
		{
			new CompareSample.SampleFragment("COL_DIFFERENT ", this.styleColors[StyleKind.Identifier]),
			new CompareSample.SampleFragment("CHAR", this.styleColors[StyleKind.Keyword]),
			new CompareSample.SampleFragment("(", this.styleColors[StyleKind.Operator]),
			new CompareSample.SampleFragment("255", this.styleColors[StyleKind.Number]),
			new CompareSample.SampleFragment(")", this.styleColors[StyleKind.Operator]),
			new CompareSample.SampleFragment(");", this.styleColors[StyleKind.Operator])
		});
	}

	/// <summary>
	/// All four lists are assigned only by the constructor and stay null when it returns early.
	/// </summary>
	public List<CompareSample.SampleLine> SourceLines { get; private set; }

	public List<CompareSample.SampleLine> TargetLines { get; private set; }

	public List<CompareSample.SampleHighlight> SourceHighlights { get; private set; }

	public List<CompareSample.SampleHighlight> TargetHighlights { get; private set; }

	/// <summary>
	/// Casts the "Text" option group to IEditorStylesOptionGroup, which throws InvalidCastException
	/// if the group is another type. It then stores the foreground color of exactly the four styles
	/// the constructor uses.
	/// </summary>
	private void LoadStyleColors()
	{
		this.styleColors = new Dictionary<StyleKind, Color>();
		IEditorStylesOptionGroup editorStylesOptionGroup = (IEditorStylesOptionGroup)ServiceManager.Options.GetOptionGroup("Text");
		this.styleColors[StyleKind.Identifier] = editorStylesOptionGroup.ActiveStyles["Identifier"].ForeColor;
		this.styleColors[StyleKind.Keyword] = editorStylesOptionGroup.ActiveStyles["Keyword"].ForeColor;
		this.styleColors[StyleKind.Number] = editorStylesOptionGroup.ActiveStyles["Number"].ForeColor;
		this.styleColors[StyleKind.Operator] = editorStylesOptionGroup.ActiveStyles["Operator"].ForeColor;
	}
}
}
