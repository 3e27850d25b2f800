/*
 * Splits text into lines and passes each line with its color array to AppendSegment, which
 * subclasses override. AppendLines expands tabs first. It then either colors the whole text at
 * once through a SyntaxHighlighter definition and splits it at line breaks, or splits first and
 * lets the Definition color each line while carrying the state along. SetSource installs the
 * built-in highlighter for editable sources when no Definition is set, and removes it for others.
 */
using System.Windows.Forms;
using System.Drawing;

namespace VelneNo.Editor
{
	internal class WrappingRenderer: SyntaxRenderer
	{
		private VelneNo.Syntax.IItemCollection source;
		
		private SyntaxHighlighter highlighter;
		
		public WrappingRenderer(VelneNo.Common.Canvas canvas, Control control): base(canvas, control)
		{
			highlighter = new SyntaxHighlighter();
		}
		
		protected bool IsBreakChar(string text, int index)
		{
			char ch = text[index];
			// Every char at or below space is a break; above space, only those in PunctuationChars
			// are.
			if (ch > ' ') return Defaults.PunctuationChars.IndexOf(ch) >= 0;
			return true;
		}
		
		/// <summary>
		/// state is the colorer state carried from line to line, and colorize turns coloring on. Each
		/// resulting line reaches AppendSegment together with one color entry per character.
		/// </summary>
		protected void AppendLines(string text, int state, bool colorize)
		{
			text = text.Replace("\t", new string(' ', Defaults.BorderWidth));
			short[] pa = null;
			// Colorize returns true only for a SyntaxHighlighter definition, which colors the
			// whole text in one pass.
			if (colorize && Colorize(state, FontStyle.Regular, ref text, ref pa))
			{
				SplitLines(text, pa);
				return;
			}
			int num = 0;
			foreach (string str in Line.a(text))
			{
				pa = new short[str.Length];
				if (colorize && Definition != null)
				{
					// The state returned for one line becomes the input for the next, and num
					// counts the lines from 0.
					state = Definition.b0(state, num, str, ref pa);
				}
				num = num + 1;
				AppendSegment(str, pa);
			}
		}
		
		protected void SplitLines(string text, short[] colors)
		{
			int num = 0;
			int length = text.Length;
			for (int i = 0; i < length; i = i + 1)
			{
				if (text[i] == '\r' || text[i] == '\n')
				{
					AppendRange(text, colors, num, i - num);
					// "\r\n" counts as one break and a lone '\r' or '\n' as one each, so "a\r\nb"
					// gives "a" and "b", and a trailing break adds an empty last segment.
					if (text[i] == '\r' && i < length - 1 && text[i + 1] == '\n') i = i + 1;
					num = i + 1;
				}
			}
			AppendRange(text, colors, num, length - num);
		}
		
		/// <summary>
		/// start is the start index and length the length. The color slice is copied so each segment
		/// owns its own array.
		/// </summary>
		protected void AppendRange(string text, short[] colors, int start, int length)
		{
			short[] pa = new short[length];
			System.Array.Copy(colors, start, pa, 0, length);
			AppendSegment(text.Substring(start, length), pa);
		}
		
		protected virtual void AppendSegment(string text, short[] colors)
		{
		}
		
		protected internal bool Colorize(int state, FontStyle fontStyle, ref string text, ref short[] colors)
		{
			if (Definition is SyntaxHighlighter) ((SyntaxHighlighter)Definition).Colorize(state, fontStyle, ref text, ref colors);
			else colors = new short[text.Length];
			return Definition is SyntaxHighlighter;
		}
		
		public VelneNo.Syntax.IItemCollection Source()
		{
			return source;
		}
		
		public void SetSource(VelneNo.Syntax.IItemCollection value)
		{
			if (source != value)
			{
				source = value;
				if (source != null && source.IsEditable())
				{
					if (Definition != null)
					{
						// An editable source keeps any definition already set, even one other than
						// the highlighter.
						return;
					}
					Definition = highlighter;
				}
				else
				{
					// Only the highlighter installed here is removed; other definitions stay.
					if (Definition == highlighter) Definition = null;
				}
			}
		}
	}
}
