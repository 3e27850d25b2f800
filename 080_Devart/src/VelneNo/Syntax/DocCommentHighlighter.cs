/*
 * Runs the XML highlighter over documentation comment lines that start with "///" or "'''".
 * IndexDocLines strips each marker and its leading whitespace and records, per line index, how
 * many characters were removed. After the base parser has built the tree from the stripped text,
 * ReportUnclosedTags walks the whole tree once and adds each line's recorded shift to every stored
 * X position. That maps positions back onto the unstripped lines. lineShift is cleared on each
 * reparse through ResetLineShifts.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	/// <summary>
	/// XML highlighter for documentation comments inside source code.
	/// </summary>
	[ToolboxItem(false)]
	internal class DocCommentHighlighter : XmlHighlighter
	{
		/// <summary>
		/// Maps a line index (boxed int) to the number of characters cut from the front of that
		/// line. Lines with no entry are left unshifted.
		/// </summary>
		private Hashtable lineShift;
		
		public DocCommentHighlighter() : base() 
		{
			lineShift = new Hashtable();
		}

		/// <summary>
		/// Strips whitespace plus the marker from szLine in place and sets len to the number of
		/// characters removed. For example, "    /// &lt;summary&gt;" (17 chars) becomes "
		/// &lt;summary&gt;" (10 chars), so len is 7. TrimStart with an empty array trims
		/// whitespace. Returns false and leaves szLine untouched when neither marker is present.
		/// </summary>
		private bool GetComments(ref string szLine, out int len) 
		{
			len = 0;
			if (szLine.TrimStart(new char[] { }).StartsWith( "///" ))					
			{
				len = szLine.Length;
				szLine = szLine.TrimStart(new char[]{}).Substring( "///".Length );
				len -= szLine.Length;
				return true;
			}

			if (szLine.TrimStart(new char[] { }).StartsWith( "'''" ))					
			{
				len = szLine.Length;
				szLine = szLine.TrimStart(new char[]{}).Substring( "'''".Length );
				len -= szLine.Length;
				return true;
			}

			return false;
		}

		/// <summary>
		/// Advances from line i until szSource holds a doc-comment line, running the base step for
		/// each line it passes. It records the shift for that line and stops. currentLine is left
		/// at the line it stopped on, so lines without a marker are skipped rather than lexed as
		/// XML.
		/// </summary>
		protected override void IndexDocLines(int i) 
		{
			base.IndexDocLines(i);

			while (szSource != null) 
			{
				int nLen = 0;
				if (GetComments(ref szSource, out nLen)) {lineShift[i] = nLen; break;}
				i ++;
				base.IndexDocLines(i);
			}
			
			currentLine = i;
		}

		protected virtual void ShiftItemOffsets(XmlNode node) 
		{
			object shift = lineShift[node.Location.Y];
			if (shift != null) 
				node.Location = new Point(node.Location.X + (int)shift, node.Location.Y);
		}

		protected virtual void ShiftAttributeOffsets(LineEntry entry) 
		{
			object shift = lineShift[entry.GetStart().Y];
			if (shift != null) 
				entry.SetStart(new Point(entry.GetStart().X + (int)shift, entry.GetStart().Y));
		}

		/// <summary>
		/// Shifts a node's start and end, each by the shift of its own line, so a range spanning
		/// lines gets two different offsets. It then recurses into child nodes, elements and nested
		/// collections. The flags are overwritten with Static2 for every node visited.
		/// </summary>
		protected virtual void ShiftNodeOffsets(HighlightRun collection) 
		{
			collection.Flags = NodeFlags.Static2;

			object shift = lineShift[collection.Range.Start.Y];
			if (shift != null) 
				collection.Range.Start = new Point(collection.Range.Start.X + (int)shift, 
					collection.Range.Start.Y);

			shift = lineShift[collection.Range.End.Y];
			if (shift != null) 
				collection.Range.End = new Point(collection.Range.End.X + (int)shift, 
					collection.Range.End.Y);			
			
			if (collection.IsContainer) 
			{
				foreach (XmlNode node in collection.Nodes)
					ShiftItemOffsets(node);
			}

			if (collection.IsCollapsable) 
			{
				foreach (LineEntry entry in collection.Elements)
					ShiftAttributeOffsets(entry);
			}

			if (collection.IsExpandable) 
			{
				foreach (HighlightRun xmlCol in collection.Collections)
					ShiftNodeOffsets(xmlCol);
			}
		}

		public override void ResetLineShifts() 
		{
			lineShift.Clear();
			base.ResetLineShifts();
		}

		/// <summary>
		/// The shift has to run after the base call: the base call finishes the tree, and only then
		/// is every position final and in stripped-line columns.
		/// </summary>
		protected override bool ReportUnclosedTags() 
		{
			bool bRes = base.ReportUnclosedTags();
			ShiftNodeOffsets(CurrentParserContext.RootNode);
			return bRes;
		}
	}
}
