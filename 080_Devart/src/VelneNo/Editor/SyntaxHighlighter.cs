using System.Drawing;

namespace VelneNo.Editor
{
	/// <summary>
	/// Colors text by running it through an HTML reader. Each distinct foreground, background and
	/// style mix maps to one token entry.
	/// </summary>
	internal class SyntaxHighlighter: VelneNo.Syntax.HighlighterBase
	{
		private ReaderBase reader;
		
		public SyntaxHighlighter()
		{
			reader = new HtmlReader();
			reader.a(new StyleChangedHandler(ApplyStyle));
		}
		
		/// <summary>
		/// The result is the token index plus 1, so 0 stays free for uncolored text. An unseen
		/// combination adds a new entry.
		/// </summary>
		protected int FindStyleIndex(Color A_0, Color A_1, FontStyle A_2)
		{
			var enumerator1 = b7().Tokens().GetEnumerator();
			while (enumerator1.MoveNext())
			{
				VelneNo.Syntax.IEntry css = (VelneNo.Syntax.IEntry)enumerator1.Current;
				if (css.ForeColor() == A_0 && css.BackColor() == A_1 && css.TextStyle() == A_2) return css.Index() + 1;
			}
			VelneNo.Syntax.IEntry s2 = b7().Tokens().AddEntry();
			s2.ForeColor(A_0);
			s2.BackColor(A_1);
			s2.TextStyle(A_2);
			return s2.Index() + 1;
		}
		
		protected void ApplyStyle(object A_0, StyleEventArgs A_1)
		{
			if (A_1.Tag is ColorBuffer) ((ColorBuffer)A_1.Tag).AppendColored(A_1.Text, (short)FindStyleIndex(A_1.ForeColor, A_1.BackColor, A_1.FontStyle));
		}
		
		public int Colorize(int A_0, FontStyle A_1, ref string A_2, ref short[] A_3)
		{
			System.IO.StringReader stringReader = new System.IO.StringReader(A_2);
			ColorBuffer o2 = new ColorBuffer(string.Empty);
			reader.a(A_1);
			reader.a(null, stringReader, o2);
			A_2 = o2.pu();
			A_3 = o2.pw();
			// The state passed in is returned unchanged.
			return A_0;
		}
		private class ColorBuffer: Line
		{
			public ColorBuffer(string A_0): base(A_0)
			{
			}
			
			/// <summary>
			/// Appends text and gives every new character the same color.
			/// </summary>
			public void AppendColored(string A_0, short A_1)
			{
				int num = pw().Length;
				short[] array = new short[num + A_0.Length];
				if (num > 0) pw().CopyTo(array, 0);
				pv(pu() + A_0);
				for (int i = 0; i < A_0.Length; i = i + 1) array[num + i] = A_1;
				px(array);
			}
		}
	}
}
