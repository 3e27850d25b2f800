/*
 * Extends the XML highlighter, with its scheme set to the html language. It adds a scanner for '#'
 * followed by hex digits, a fixed set of named color styles, and a mapping of token type 11 to 3.
 */
using System.Drawing;

namespace VelneNo.Syntax
{
	internal class CSharpLexer : XmlHighlighter
	{
		protected ReadMethod directiveScanner;

		protected override void InitializeLanguage()
		{
			this.GetScheme().SetLanguage("html");
		}

		/// <summary>
		/// Skips the character at position, then consumes ASCII hex digits. For "#1F3a;" it stops
		/// before ';' and reports token type 10.
		/// </summary>
		protected virtual int ScanHexNumber()
		{
			this.position = (this.position + 1);
			int num = this.currentLine.Length;
			while (this.position < num)
			{
				char c2 = this.currentLine[this.position];
				if ((c2 < '0' || c2 > '9') && (c2 < 'a' || c2 > 'f') && (c2 < 'A' || c2 > 'F'))
				{
					break;
				}
				this.position = this.position + 1;
			}
			return 10;
		}

		protected override void BuildRules()
		{
			// Base rules are built first so the '#' scanner is added on top of them.
			base.BuildRules();
			this.directiveScanner = new ReadMethod(this.ScanHexNumber);
			AddReadMethods(2, '#', this.directiveScanner);
		}

		protected override void RegisterStyles()
		{
			base.AddColors("idents", Color.Maroon);
			base.AddColors("numbers", Color.Green);
			base.AddColors("reswords", Color.Red);
			base.AddColors("comments", Color.Silver, FontStyle.Italic, true);
			base.AddColors("xml_comments", Color.Gray, FontStyle.Regular, true);
			base.AddColors("symbol", SystemColors.ControlText);
			base.AddColors("whitespace", Color.Empty);
			base.AddColors("strings", Color.Blue);
			base.AddColors("directives", Color.Blue);
		}

		protected override int MapTokenType(int tokenType)
		{
			int num = tokenType;
			if (num != 11)
			{
				return base.MapTokenType(tokenType);
			}
			return 3;
		}

		public override void LoadKeywords()
		{
			this.ReservedWords(MarkerKind.KeywordChars.ToCharArray());
		}
	}
}
