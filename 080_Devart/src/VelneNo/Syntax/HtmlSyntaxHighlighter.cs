/*
 * Extends the XML highlighter for HTML. It registers the "html" language and adds a scan rule on
 * '#' that consumes the hex digits that follow. It also defines the color styles and sends token
 * id 11 to style 3 instead of the base mapping.
 */
using System.Drawing;

namespace VelneNo.Syntax
{
	internal class HtmlSyntaxHighlighter : XmlHighlighter
	{		
		protected ScanProc preprocessorRules;

		protected override void RegisterLanguage()
		{
			GetRules().SetLanguage("html");
		}

		/// <summary>
		/// Steps over the '#' at position, then consumes hex digits in either case, stopping at the
		/// first other character or at the line end; for "#1aZ" position stops on 'Z' at index 3.
		/// The result is 10 whatever was read.
		/// </summary>
		protected virtual int ScanHexDigits()
		{
			position++;
			int length = currentLine.Length;
			while (position < length)
			{
				char ch = currentLine[position];
				if ((ch < '0' || ch > '9') && (ch < 'a' || ch > 'f') && (ch < 'A' || ch > 'F'))
					break;
				position++;
			}
			return 10;
		}

		protected override void DefineRules()
		{
			// Base rules are defined first, and the '#' rule is added after them.
			base.DefineRules();
			preprocessorRules = new ScanProc(ScanHexDigits);
			AddScanRule(2, '#', preprocessorRules);
		}

		protected override void DefineStyles()
		{
			AddStyle("idents", Color.Maroon);
			AddStyle("numbers", Color.Green);
			AddStyle("reswords", Color.Red);	
			AddStyle("comments", Color.Silver, FontStyle.Italic, true);	
			AddStyle("xml_comments", Color.Gray, FontStyle.Regular, true);	
			AddStyle("symbol", SystemColors.ControlText);
			AddStyle("whitespace", Color.Empty);
			AddStyle("strings", Color.Blue);
			AddStyle("directives", Color.Blue);
		}
		
		protected override int MapStateToStyle(int tokenId)
		{
			int id = tokenId;
			// Only id 11 is remapped; every other id goes to the base mapping.
			if(id == 11)
				return 3;
			return base.MapStateToStyle(tokenId);
		}

		public override void SetDelimiterChars()
		{
			SetDelimiters(SnippetStrings.Delimiters.ToCharArray());
		}

		public HtmlSyntaxHighlighter()
		{
		}
	}
}
