/*
 * A mutable value type that holds the region, span, names, text, depth, line, column and mode of
 * one parse step. Reset puts every field back to its empty state.
 */
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	internal struct ParseState
	{
		/// <summary>
		/// Indexes, depth, line and column become -1, references become null, and both enums return
		/// to their a members. Because this is a struct, Reset must be called on the variable
		/// itself; calling it on a copy leaves the original unchanged.
		/// </summary>
		public void Reset()
		{
			this.currentRegion = Marker.a;
			this.startIndex = -1;
			this.endIndex = -1;
			this.scope = null;
			this.name = null;
			this.label = null;
			this.text = null;
			this.depth = -1;
			this.range = null;
			this.line = -1;
			this.column = -1;
			this.mode = CharFlags.a;
		}

		public Marker currentRegion;

		public int startIndex;

		public int endIndex;

		public Line scope;

		public string name;

		public string label;

		public string text;

		public int depth;

		public VelneNo.Syntax.SyntaxNode range;

		public int line;

		public int column;

		public CharFlags mode;
	}
}
