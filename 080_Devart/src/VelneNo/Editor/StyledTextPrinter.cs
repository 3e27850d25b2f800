/*
 * Walks a text buffer line by line, splits each line into runs of one syntax style and reports
 * them through virtual hooks that subclasses override to produce a format; the base hooks do
 * nothing. Print stores its arguments, calls SetOutput, writes all lines and only then calls
 * BeginDocument. The current colors and style are kept between tokens, so only changes produce
 * hook calls, and Print does not reset them.
 */
using System.Drawing;
using System.IO;

namespace VelneNo.Editor
{
	internal class StyledTextPrinter
	{
		protected EditorHost2 document;
		protected ITextBuffer lines;
		protected TextWriter output;
		protected Color currentForeColor = VelneNo.Common.Palette.i;
		protected Color currentBackColor = VelneNo.Common.Palette.h;
		/// <summary>
		/// Set to true before the first BeginLine and to false right after it, so BeginLine can
		/// tell the first line apart.
		/// </summary>
		protected bool firstLine = true;

		protected FontStyle currentStyle;

		protected virtual void SetOutput(TextWriter writer)
		{
			output = writer;
		}

		protected virtual void BeginDocument()
		{
		}

		protected virtual void OnForeColorChanged(Color color)
		{
		}

		protected virtual void OnBackColorChanged(Color color)
		{
		}

		protected virtual void OnStyleOff(FontStyle style)
		{
		}

		protected virtual void OnStyleOn(FontStyle style)
		{
		}

		protected virtual void BeginLine()
		{
		}

		protected virtual void EndLine()
		{
		}

		protected virtual void WriteSegment(int position, string text)
		{
		}

		protected virtual void ApplyStyle(FontStyle style)
		{
			// The style change is split into removed and added bits. Style-off hooks run from
			// strikeout to bold and style-on hooks from bold to strikeout, so the tags nest. With
			// current Bold|Italic and new Italic|Underline, only OnStyleOff(Bold) and
			// OnStyleOn(Underline) are called.
			FontStyle removed = (FontStyle) (((int) currentStyle) & ~((int) style));
			FontStyle added = (FontStyle) (((int) style) & ~((int) currentStyle));
			if ((removed & FontStyle.Strikeout) != 0)
				OnStyleOff(FontStyle.Strikeout);
			if ((removed & FontStyle.Underline) != 0)
				OnStyleOff(FontStyle.Underline);
			if ((removed & FontStyle.Italic) != 0)
				OnStyleOff(FontStyle.Italic);
			if ((removed & FontStyle.Bold) != 0)
				OnStyleOff(FontStyle.Bold);
			if ((added & FontStyle.Bold) != 0)
				OnStyleOn(FontStyle.Bold);
			if ((added & FontStyle.Italic) != 0)
				OnStyleOn(FontStyle.Italic);
			if ((added & FontStyle.Underline) != 0)
				OnStyleOn(FontStyle.Underline);
			if ((added & FontStyle.Strikeout) != 0)
				OnStyleOn(FontStyle.Strikeout);
		}

		protected virtual void ApplyFormat(FontStyle style, Color foreColor, Color backColor)
		{
			// An empty color never triggers a hook and leaves the current color in place.
			if (foreColor != currentForeColor && foreColor != Color.Empty)
			{
				OnForeColorChanged(foreColor);
				currentForeColor = foreColor;
			}

			if (backColor != currentBackColor && backColor != Color.Empty)
			{
				OnBackColorChanged(backColor);
				currentBackColor = backColor;
			}

			if (style != currentStyle)
			{
				this.ApplyStyle(style);
				currentStyle = style;
			}
		}

		protected virtual void WriteToken(string text, int styleIndex, int start, int end)
		{
			TokenKind kind = TokenKind.Plain;
			SyntaxEditor editor = document as SyntaxEditor;
			SyntaxRenderer renderer = editor.m() as SyntaxRenderer;
			VelneNo.Syntax.IEntry entry = renderer.GetSyntaxAt(styleIndex, ref kind);
			FontStyle style;
			Color foreColor, backColor;
			if (entry != null)
			{
				style = renderer.AdjustFontStyle(entry.a1z(), kind);
				foreColor = renderer.AdjustForeColor(entry.a1v(), kind);
				if (entry.a1x() != Color.Empty)
					backColor = entry.a1x(); 
				else
					backColor = document.BackColor;
			}
			else
			{
				style = renderer.AdjustFontStyle(document.Font.Style, kind);
				foreColor = renderer.AdjustForeColor(document.ForeColor, kind);
				backColor = document.BackColor;
			}

			this.ApplyFormat(style, foreColor, backColor);
			// The end index is inclusive, so the substring length is end - start + 1. For an empty
			// line, end is -1 and the text is empty.
			WriteSegment(start, text.Substring(start, end - start + 1));
		}

		protected virtual void WriteLines()
		{
			bool hasSyntax = !(document.GetDocument().GetSyntaxService() == null);
			if (hasSyntax && lines.qr() != null)
				lines.qr().ab2(lines.Count - 1);
			SyntaxRenderer renderer = (document as SyntaxEditor).m() as SyntaxRenderer;
			firstLine = true;
			for (int index = 0; index < lines.Count; index++)
			{
				LineContent line = lines.qc(index);
				int length = line.pu().Length;
				BeginLine();
				firstLine = false;
				// Without a syntax service, or for an empty line, the whole line goes out as one
				// token with style index -1.
				if (hasSyntax && line.pu() != string.Empty)
				{
					// Each position's style index is compared with the current run, and a new run
					// starts only where they differ and IsSameStyle returns false. With styles
					// 1,1,2,2,2, where 1 and 2 are not the same style, tokens 0-1 and 2-4 are
					// written, the last one after the loop.
					int style = line.pw()[0];
					int current = style;
					int start = 0;
					for (int position = 1; position < length; position++)
					{
						style = line.pw()[position];
						if (style != current && !renderer.IsSameStyle(current, style, true))
						{
							this.WriteToken(line.pu(), current, start, position - 1);
							current = style;
							start = position;
						}
					}

					if (start < length)
						this.WriteToken(line.pu(), current, start, length - 1);
				}
				else
					this.WriteToken(line.pu(), -1, 0, length - 1);
				this.EndLine();
			}
		}

		public void Print(EditorHost2 owner, ITextBuffer buffer, TextWriter writer)
		{
			document = owner;
			lines = buffer;
			SetOutput(writer);
			WriteLines();
			BeginDocument();
		}
	}
}
