/*
 * Token holding text, a category and a CellRange span; setting the start places the span's other
 * point text.Length columns to the right on the same row.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal partial class TextToken : LineEntry
	{
		private string text = string.Empty;
		
		private string category = string.Empty;
		
		private CellRange span = new MutableTextSpan(0, 0, 0, 0);
		public TextToken() : base()
		{
		}
		/// <summary>
		/// Example: text "abc" at (4, 2) passes (4, 2) to bu and (7, 2) to bw.
		/// </summary>
		public TextToken(Point start, string text, string category) : this()
		{
			this.text = text;
			this.category = category;
			this.span.bu(start);
			this.span.bw(new Point(start.X + text.Length, start.Y));
		}
		
		/// <summary>
		/// Falls back to base.ToString() when text is empty.
		/// </summary>
		public override string ToString()
		{
			string result;
			if (this.text != string.Empty)
			{
				result = this.text;
			}
			else
			{
				result = base.ToString();
			}
			return result;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string GetText()
		{
			return this.text;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetText(string value)
		{
			this.text = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string GetCategory()
		{
			return this.category;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetCategory(string value)
		{
			this.category = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public CellRange GetSpan()
		{
			return this.span;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSpan(CellRange value)
		{
			this.span = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Point GetStart()
		{
			return this.span.bt();
		}
		/// <summary>
		/// Recomputes the other point from the current text length, replacing any size given
		/// through SetSize; SetText alone does not change the span.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void SetStart(Point value)
		{
			this.span.bu(value);
			this.span.bw(new Point(value.X + this.text.Length, value.Y));
		}
		/// <summary>
		/// Width and Height are the differences between the bv() and bt() points; the constructor
		/// example gives (3, 0).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public Size GetSize()
		{
			return new Size(this.span.bv().X - this.span.bt().X, this.span.bv().Y - this.span.bt().Y);
		}
		/// <summary>
		/// Passes bt() offset by the size to bw, leaving the text unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void SetSize(Size value)
		{
			this.span.bw(new Point(this.span.bt().X + value.Width, this.span.bt().Y + value.Height));
		}
	}
}
