/*
 * Builds two sample colored scripts of a table definition and two lists of highlight settings from
 * the editor's active text styles, and exposes them through read-only properties. A script is a
 * list of Row, and each Row is a list of Token pairing text with a color. The constructor fills
 * the color map first and then builds every token from it, so the map must exist before any row is
 * made. If there is no options service, the constructor stops at once and every property returns
 * null.
 */
using System.Collections.Generic;
using System.Drawing;

namespace Devart.SytaTor.TextComparer
{
	partial class SchemaWizard
	{
		#region VS2010
		/// <summary>
		/// Maps each of the four styles used here (Identifier, Keyword, Number, Operator) to the
		/// foreground color read from the active editor styles; every Token color comes from this
		/// map.
		/// </summary>
		private Dictionary<TypeStyle, Color> _VS2010Colors;
		/// <summary>
		/// First sample script, seven rows; rows at the same index as in the one-column script line
		/// up, with empty rows as padding.
		/// </summary>
		private List<Row> _VS2010SchemaChangeScript;
		/// <summary>
		/// Second sample script, also seven rows, differing from the first at indexes 2, 4 and 6.
		/// </summary>
		private List<Row> _VS2010SchemaChangeScriptOneColumn;
		/// <summary>
		/// The two highlight lists hold equal entries but are separate list instances, so changing
		/// one does not change the other.
		/// </summary>
		private List<SchemaWizard.HighsolraNo> _VS2010HighsolraNos;
		private List<SchemaWizard.HighsolraNo> _VS2010HighsolraNosOneColumn;
		#endregion

		public SchemaWizard(EditorTheme editorTheme)
		{
			// Without an options service there are no styles to read; returning here leaves all
			// fields null, so each property then returns null.
			if (Devart.Shell.ServiceManager.Options == null)
			{
				return;
			}
			// Must run before the rows below are built, since every Token indexes _VS2010Colors
			// and a missing style key would throw KeyNotFoundException.
			GetColorsSchemaWizard();

			List<SchemaWizard.HighsolraNo> HighsolraNoslist = new List<SchemaWizard.HighsolraNo>();
			// Lengths are 2, 4 and 6 for Add, Drop and Alter; Add and Drop leave PointToHighLight
			// at its default (0,0), and only Alter sets one, at (14,4).
			HighsolraNoslist.Add(new SchemaWizard.HighsolraNo() { LineToHighLight = Line.Add, HighlightLength = 2 });
			HighsolraNoslist.Add(new SchemaWizard.HighsolraNo() { LineToHighLight = Line.Drop, HighlightLength = 4 });
			HighsolraNoslist.Add(new SchemaWizard.HighsolraNo() { LineToHighLight = Line.Alter, HighlightLength = 6, PointToHighLight = new System.Drawing.Point(14, 4) });
			_VS2010HighsolraNos = HighsolraNoslist;

			List<SchemaWizard.HighsolraNo> HighsolraNoslistUseOneColumn = new List<SchemaWizard.HighsolraNo>();
			HighsolraNoslistUseOneColumn.Add(new SchemaWizard.HighsolraNo() { LineToHighLight = Line.Add, HighlightLength = 2 });
			HighsolraNoslistUseOneColumn.Add(new SchemaWizard.HighsolraNo() { LineToHighLight = Line.Drop, HighlightLength = 4 });
			HighsolraNoslistUseOneColumn.Add(new SchemaWizard.HighsolraNo() { LineToHighLight = Line.Alter, HighlightLength = 6, PointToHighLight = new System.Drawing.Point(14, 4) });
			_VS2010HighsolraNosOneColumn = HighsolraNoslistUseOneColumn;

			#region Color schemes
			// Seven rows: header, ID, COL_IN_SOURCE, C4, an empty row, C5, and COL_DIFFERENT as
			// DATE.
			var listToInit = new List<Row>();

			listToInit.Add(new Row() {
				new Token("CREATE TABLE ", _VS2010Colors[TypeStyle.Keyword]),
				new Token("T_SORT ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("(", _VS2010Colors[TypeStyle.Operator])
			});
			listToInit.Add(new Row() {
				new Token("ID ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("INT", _VS2010Colors[TypeStyle.Keyword]),
				new Token(",", _VS2010Colors[TypeStyle.Operator])
			});
			listToInit.Add(new Row() {
				new Token("COL_IN_SOURCE ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("CHAR", _VS2010Colors[TypeStyle.Keyword]),
				new Token("(", _VS2010Colors[TypeStyle.Operator]),
				new Token("15", _VS2010Colors[TypeStyle.Number]),
				new Token("),", _VS2010Colors[TypeStyle.Operator])
			});
			listToInit.Add(new Row() {
				new Token("C4 ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("CHAR", _VS2010Colors[TypeStyle.Keyword]),
				new Token("(", _VS2010Colors[TypeStyle.Operator]),
				new Token("15", _VS2010Colors[TypeStyle.Number]),
				new Token("),", _VS2010Colors[TypeStyle.Operator])
			});
			// A single empty-text token keeps this row in place so index 4 lines up with
			// COL_IN_TARGET in the other script; the Token still needs a color.
			listToInit.Add(new Row() { new Token(string.Empty, _VS2010Colors[TypeStyle.Operator]) });
			listToInit.Add(new Row() {
				new Token("C5 ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("CHAR", _VS2010Colors[TypeStyle.Keyword]),
				new Token("(", _VS2010Colors[TypeStyle.Operator]),
				new Token("15", _VS2010Colors[TypeStyle.Number]),
				new Token("),", _VS2010Colors[TypeStyle.Operator])
			});
			listToInit.Add(new Row() {
				new Token("COL_DIFFERENT ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("DATE", _VS2010Colors[TypeStyle.Keyword]),
				new Token(");", _VS2010Colors[TypeStyle.Operator])
			});
			_VS2010SchemaChangeScript = listToInit;
	
			// Same table, with index 2 left empty against COL_IN_SOURCE, index 4 holding
			// COL_IN_TARGET, and COL_DIFFERENT as CHAR(255) instead of DATE.
			var listInIt = new List<Row>();

			listInIt.Add(new Row() {
				new Token("CREATE TABLE ", _VS2010Colors[TypeStyle.Keyword]),
				new Token("T_SORT ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("(", _VS2010Colors[TypeStyle.Operator])
			});
			listInIt.Add(new Row() {
				new Token("ID ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("INT", _VS2010Colors[TypeStyle.Keyword]),
				new Token(",", _VS2010Colors[TypeStyle.Operator])
			});
			listInIt.Add(new Row() { new Token(string.Empty, _VS2010Colors[TypeStyle.Operator]) });
			listInIt.Add(new Row() {
				new Token("C4 ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("CHAR", _VS2010Colors[TypeStyle.Keyword]),
				new Token("(", _VS2010Colors[TypeStyle.Operator]),
				new Token("15", _VS2010Colors[TypeStyle.Number]),
				new Token("),", _VS2010Colors[TypeStyle.Operator])
			});
			listInIt.Add(new Row() {
				new Token("COL_IN_TARGET ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("DATE", _VS2010Colors[TypeStyle.Keyword]),
				new Token(",", _VS2010Colors[TypeStyle.Operator])
			});
			listInIt.Add(new Row() {
				new Token("C5 ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("CHAR", _VS2010Colors[TypeStyle.Keyword]),
				new Token("(", _VS2010Colors[TypeStyle.Operator]),
				new Token("15", _VS2010Colors[TypeStyle.Number]),
				new Token("),", _VS2010Colors[TypeStyle.Operator])
			});
			listInIt.Add(new Row() {
				new Token("COL_DIFFERENT ", _VS2010Colors[TypeStyle.Identifier]),
				new Token("CHAR", _VS2010Colors[TypeStyle.Keyword]),
				new Token("(", _VS2010Colors[TypeStyle.Operator]),
				new Token("255", _VS2010Colors[TypeStyle.Number]),
				new Token(")", _VS2010Colors[TypeStyle.Operator]),
				new Token(");", _VS2010Colors[TypeStyle.Operator])
			});
			_VS2010SchemaChangeScriptOneColumn = listInIt;
			#endregion
		}

		private void GetColorsSchemaWizard()
		{
			_VS2010Colors = new Dictionary<SchemaWizard.TypeStyle, Color>();
			// The explicit cast throws InvalidCastException if the "Text" group is not an
			// IEditorStylesOptionGroup; only the ForeColor of each named style is kept.
			Devart.Shell.IEditorStylesOptionGroup editorStylesOptionGroup = (Devart.Shell.IEditorStylesOptionGroup)Devart.Shell.ServiceManager.Options.GetOptionGroup("Text");
			_VS2010Colors[TypeStyle.Identifier] = editorStylesOptionGroup.ActiveStyles["Identifier"].ForeColor;
			_VS2010Colors[TypeStyle.Keyword] = editorStylesOptionGroup.ActiveStyles["Keyword"].ForeColor;
			_VS2010Colors[TypeStyle.Number] = editorStylesOptionGroup.ActiveStyles["Number"].ForeColor;
			_VS2010Colors[TypeStyle.Operator] = editorStylesOptionGroup.ActiveStyles["Operator"].ForeColor;
		}

		/// <summary>
		/// These return the stored lists themselves, so a caller that changes one changes what
		/// later callers see.
		/// </summary>
		public List<Row> VS2010SchemaChangeScript { get { return _VS2010SchemaChangeScript; } }
		public List<Row> VS2010SchemaChangeScriptOneColumn { get { return _VS2010SchemaChangeScriptOneColumn; } }
		public List<HighsolraNo> VS2010HighsolraNos { get { return _VS2010HighsolraNos; } }
		public List<HighsolraNo> VS2010HighsolraNosOneColumn { get { return _VS2010HighsolraNosOneColumn; } }

		/// <summary>
		/// One highlight setting: which Line to mark, a length, and a point that stays (0,0) unless
		/// set.
		/// </summary>
		public class HighsolraNo
		{
			private Line _LineToHighLight;
			private int _HighlightLength;
			private System.Drawing.Point _PointToHighLight;

			public Line LineToHighLight { get { return _LineToHighLight; } set { _LineToHighLight = value; } }
			public int HighlightLength { get { return _HighlightLength; } set { _HighlightLength = value; } }
			public System.Drawing.Point PointToHighLight { get { return _PointToHighLight; } set { _PointToHighLight = value; } }
		}

		/// <summary>
		/// Immutable pair of text and color; both fields are readonly and set only by the
		/// constructor.
		/// </summary>
		public class Token
		{
			private readonly string _Text;
			private readonly Color _Color;

			public Token(string text, Color color) { _Text = text; _Color = color; }
			public string Text { get { return _Text; } }
			public Color Color { get { return _Color; } }
		}
		
		/// <summary>
		/// Row derives from List&lt;Token&gt;, so the collection initializers above call List.Add
		/// for each Token; the Point is fixed at construction.
		/// </summary>
		public class Row : List<Token>
		{
			private readonly Point _Point;

			/// <summary>
			/// Every row built in this file uses this constructor, so each of their Points is
			/// Point.Empty.
			/// </summary>
			public Row() { _Point = Point.Empty; }
			public Row(Point point) { _Point = point; }

			public Point Point { get { return _Point; } }
		}
	}
}
