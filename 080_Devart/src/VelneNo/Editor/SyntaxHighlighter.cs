/*
 * Colors text by passing it through an HtmlReader whose style callback appends each run, tagged
 * with a style index, to a ColorBuffer. FindStyleIndex reuses the first b7().Tokens() entry that
 * matches the fore color, back color and font style, or adds a new entry. Colorize returns the
 * collected text and the color array, and hands back the state unchanged.
 */
using System.Drawing;

namespace VelneNo.Editor
{
	internal class SyntaxHighlighter: VelneNo.Syntax.HighlighterBase
	{
		private ReaderBase reader;
		
		public SyntaxHighlighter()
		{
			reader = new HtmlReader();
			reader.a(new StyleChangedHandler(ApplyStyle));
		}
		
		protected int FindStyleIndex(Color foreColor, Color backColor, FontStyle fontStyle)
		{
			var enumerator1 = b7().Tokens().GetEnumerator();
			while (enumerator1.MoveNext())
			{
				VelneNo.Syntax.IEntry css = (VelneNo.Syntax.IEntry)enumerator1.Current;
				// The result is the entry index plus one; the entry at Index 0 yields 1.
				if (css.ForeColor() == foreColor && css.BackColor() == backColor && css.TextStyle() == fontStyle) return css.Index() + 1;
			}
			VelneNo.Syntax.IEntry s2 = b7().Tokens().AddEntry();
			s2.ForeColor(foreColor);
			s2.BackColor(backColor);
			s2.TextStyle(fontStyle);
			return s2.Index() + 1;
		}
		
		protected void ApplyStyle(object sender, StyleEventArgs e)
		{
			// Runs whose Tag is not a ColorBuffer are dropped.
			if (e.Tag is ColorBuffer) ((ColorBuffer)e.Tag).AppendColored(e.Text, (short)FindStyleIndex(e.ForeColor, e.BackColor, e.FontStyle));
		}
		
		public int Colorize(int state, FontStyle fontStyle, ref string text, ref short[] colors)
		{
			System.IO.StringReader stringReader = new System.IO.StringReader(text);
			ColorBuffer o2 = new ColorBuffer(string.Empty);
			reader.a(fontStyle);
			reader.a(null, stringReader, o2);
			text = o2.pu();
			colors = o2.pw();
			return state;
		}
		private class ColorBuffer: Line
		{
			public ColorBuffer(string text): base(text)
			{
			}
			
			public void AppendColored(string text, short color)
			{
				// Grows the array by the run length, keeping the old entries: 3 existing entries
				// plus "ab" with color 2 give 5 entries, the last two set to 2.
				int num = pw().Length;
				short[] array = new short[num + text.Length];
				if (num > 0) pw().CopyTo(array, 0);
				pv(pu() + text);
				for (int i = 0; i < text.Length; i = i + 1) array[num + i] = color;
				px(array);
			}
		}
	}
}
