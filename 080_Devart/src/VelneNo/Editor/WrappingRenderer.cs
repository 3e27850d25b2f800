using System.Windows.Forms;
using System.Drawing;

namespace VelneNo.Editor
{
	internal class WrappingRenderer: SyntaxRenderer
	{
		private VelneNo.Syntax.IItemCollection source;
		
		private SyntaxHighlighter highlighter;
		
		public WrappingRenderer(VelneNo.Common.Canvas A_0, Control A_1): base(A_0, A_1)
		{
			highlighter = new SyntaxHighlighter();
		}
		
		/// <summary>
		/// Any control or whitespace character (code at or below space) counts as a break point;
		/// above space, only characters listed in Defaults.PunctuationChars do.
		/// </summary>
		protected bool IsBreakChar(string A_0, int A_1)
		{
			char ch = A_0[A_1];
			if (ch > ' ') return Defaults.PunctuationChars.IndexOf(ch) >= 0;
			return true;
		}
		
		/// <summary>
		/// A_1 is the colorer state carried from line to line, and A_2 turns coloring on. Each
		/// resulting line reaches AppendSegment together with one color entry per character.
		/// </summary>
		protected void AppendLines(string A_0, int A_1, bool A_2)
		{
			// Tabs are expanded before coloring so that the color array and the text keep the same
			// length.
			A_0 = A_0.Replace("\t", new string(' ', Defaults.BorderWidth));
			short[] pa = null;
			// When the highlighter colors the whole text in one pass, the text and colors are
			// split on line breaks afterwards. Otherwise each line is colored on its own.
			if (A_2 && Colorize(A_1, FontStyle.Regular, ref A_0, ref pa))
			{
				SplitLines(A_0, pa);
				return;
			}
			int num = 0;
			foreach (string str in Line.a(A_0))
			{
				pa = new short[str.Length];
				if (A_2 && Definition != null)
				{
					// The state returned for one line is passed into the next, so a construct
					// spanning lines keeps its coloring.
					A_1 = Definition.b0(A_1, num, str, ref pa);
				}
				num = num + 1;
				AppendSegment(str, pa);
			}
		}
		
		/// <summary>
		/// Splits on CR, LF or CRLF, with a CRLF pair counting as one break. A trailing break still
		/// yields a final empty segment, for example "a\r\nb\n" gives "a", "b" and "".
		/// </summary>
		protected void SplitLines(string A_0, short[] A_1)
		{
			int num = 0;
			int length = A_0.Length;
			for (int i = 0; i < length; i = i + 1)
			{
				if (A_0[i] == '\r' || A_0[i] == '\n')
				{
					AppendRange(A_0, A_1, num, i - num);
					// Skips the LF of a CRLF pair so the pair does not produce an extra empty
					// line.
					if (A_0[i] == '\r' && i < length - 1 && A_0[i + 1] == '\n') i = i + 1;
					num = i + 1;
				}
			}
			AppendRange(A_0, A_1, num, length - num);
		}
		
		/// <summary>
		/// A_2 is the start index and A_3 the length. The color slice is copied so each segment
		/// owns its own array.
		/// </summary>
		protected void AppendRange(string A_0, short[] A_1, int A_2, int A_3)
		{
			short[] pa = new short[A_3];
			System.Array.Copy(A_1, A_2, pa, 0, A_3);
			AppendSegment(A_0.Substring(A_2, A_3), pa);
		}
		
		protected virtual void AppendSegment(string A_0, short[] A_1)
		{
		}
		
		/// <summary>
		/// Returns true only when the current definition is a SyntaxHighlighter. Otherwise the
		/// colors come back as all zero, one per character.
		/// </summary>
		protected internal bool Colorize(int A_0, FontStyle A_1, ref string A_2, ref short[] A_3)
		{
			if (Definition is SyntaxHighlighter) ((SyntaxHighlighter)Definition).Colorize(A_0, A_1, ref A_2, ref A_3);
			else A_3 = new short[A_2.Length];
			return Definition is SyntaxHighlighter;
		}
		
		public VelneNo.Syntax.IItemCollection Source()
		{
			return source;
		}
		
		/// <summary>
		/// An editable source installs the built-in highlighter only if no definition is set yet. A
		/// null or non-editable source removes the definition only if it is that built-in
		/// highlighter.
		/// </summary>
		public void SetSource(VelneNo.Syntax.IItemCollection A_0)
		{
			if (source != A_0)
			{
				source = A_0;
				if (source != null && source.IsEditable())
				{
					if (Definition != null)
					{
						return;
					}
					Definition = highlighter;
				}
				else
				{
					if (Definition == highlighter) Definition = null;
				}
			}
		}
	}
}
