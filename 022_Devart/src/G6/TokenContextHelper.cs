/*
 * Provides context detection for the single word or token at the cursor. PreUpdateCheck decides
 * from the line text whether an update is worthwhile. CreateCustomContext and CreateSyntaxContext
 * build a Kpa context holding the token's text and span. The lexer path reads its token from the
 * Sp6 state that CreateState makes. ForceUpdate bypasses the checks in PreUpdateCheck and
 * NeedDetectSyntaxContext, code context detection is always skipped, and every context counts as
 * changed.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace G6
{
    
    
	internal class TokenContextHelper : ContextHelperBase
	{
		private IZalbeLiaWindowHost windowHost;

		private bool forceUpdate;

		public TokenContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter nameConverter, IZalbeLiaWindowHost host) : base(controller, nameConverter)
		{
			this.windowHost = host;
			return;
		}

		public bool ForceUpdate
		{
			get
			{
				return this.forceUpdate;
			}
			set
			{
				this.forceUpdate = value;
			}
		}

		/// <summary>
		/// The character before X must be a letter, a digit or the closing identifier quote, and
		/// the character at X must be past the line end or not a letter or digit. Example: line
		/// "select ab" with X=9 checks 'b' at 8 with nothing after, so true; with X=8, 'a' is
		/// followed by 'b', so false.
		/// </summary>
		public override bool PreUpdateCheck(Point position)
		{
			if (this.ForceUpdate)
			{
				return true;
			}
			string line = this.windowHost.GetLine(position.Y);
			int num = position.X - 1;
			int num2 = position.X;
			if (!string.IsNullOrEmpty(line) && num >= 0 && num < line.Length)
			{
				if (char.IsLetterOrDigit(line[num]) || this.nameConverter.IdentQuoteEnd == line[num])
				{
					return num2 >= line.Length || !char.IsLetterOrDigit(line[num2]);
				}
			}
			return false;
		}

	    /// <summary>
	    /// Only these three token kinds produce a custom context; any other leaves
	    /// CreateCustomContext returning null.
	    /// </summary>
	    private bool IsSupportedToken(int tokenInfo)
	    {
	        if (tokenInfo == 1 || tokenInfo == 14)
	        {
	            return true;
	        }
	        return tokenInfo == 7;
	    }

		public override EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment)
		{
			EntireContext entireContext = null;
			WordInfo wordByPosition = this.windowHost.GetWordByPosition(position);
			if (wordByPosition != null && this.IsSupportedToken(wordByPosition.TokenInfo))
			{
				entireContext = new EntireContext();
				entireContext.Position = position;
				entireContext.Environment = environment;
				entireContext.Host = this.windowHost;
				entireContext.SyntaxContext = new Kpa(wordByPosition.Text, wordByPosition.Start, wordByPosition.End);
			}
			return entireContext;
		}

		public override bool NeedDetectSyntaxContext(TextSpan span, Point position)
		{
			if (this.ForceUpdate)
			{
				return true;
			}
			return base.NeedDetectSyntaxContext(span, position);
		}

		public override IContextDetectorState CreateState(ISyntaxSchema schema)
		{
			return new Sp6();
		}

		/// <summary>
		/// The state must be the Sp6 that CreateState returns, or the cast throws. With no token,
		/// the text is null and the span collapses to the cursor position.
		/// </summary>
		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point position, SqlLexer lexer, out int offset)
		{
			IToken token = ((Sp6)state).V40();
			string text = null;
			Point start = position;
			Point end = position;
			if (token != null)
			{
				text = token.Text;
				start = token.Start;
				end = token.End;
			}
			offset = lexer.StringList.GetOffset(position);
			return new Kpa(text, start, end);
		}

		public override bool NeedDetectCodeContext(ISyntaxContext syntaxContext)
		{
			return false;
		}

		public override bool IsContextChanged(ISyntaxContext syntaxContext, ICodeContext codeContext, ContextStatus status)
		{
			return true;
		}
    }
}
