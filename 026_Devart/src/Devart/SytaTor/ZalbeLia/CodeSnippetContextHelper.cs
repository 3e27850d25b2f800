/*
 * Detects whether the caret sits on a code snippet token and builds a CodeSnippetContext for it.
 * PreUpdateCheck decides from the line text alone whether detection is worth running.
 * CreateCustomContext reads the token before the caret straight from the code source. The detector
 * path goes through CreateState and CreateSyntaxContext instead. Setting ForceUpdateContext
 * bypasses both PreUpdateCheck and NeedDetectSyntaxContext.
 */
namespace Devart.SytaTor.ZalbeLia
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using Devart.SytaTor.LanguageService;
	using Devart.SytaTor.LanguageService.Resolvers;
	using Devart.SytaTor.LanguageService.Lexer;
	using Devart.SytaTor.ASTree;
	using Devart.Shell.LanguageService;

	internal class CodeSnippetContextHelper : ContextHelperBase
	{
		private IZalbeLiaWindowHost host;
		/// <summary>
		/// When true, PreUpdateCheck and NeedDetectSyntaxContext return true without inspecting any
		/// text.
		/// </summary>
		private bool forceUpdateContext;

		public CodeSnippetContextHelper(IZalbeLiaController controller, 
			ISchemaObjectNameConverter nameConverter, IZalbeLiaWindowHost host)
			: base(controller, nameConverter)
		{
			this.host = host;
		}

		#region Properties

		public bool ForceUpdateContext
		{
			get
			{
				return this.forceUpdateContext;
			}
			set
			{
				this.forceUpdateContext = value;
			}
		}

		#endregion


		#region implementation

		/// <summary>
		/// True only when the caret ends a word: the previous char is a letter, digit or closing
		/// identifier quote, and the next char is absent or not a letter or digit. For line "sel":
		/// X=3 gives 'l' with nothing after, so true; X=2 is followed by 'l', so false; X=0 has no
		/// previous char, so false.
		/// </summary>
		public override bool PreUpdateCheck(Point position)
		{
			if (ForceUpdateContext)
				return true;

			string line = this.host.GetLine(position.Y);
			int prevCharPos = position.X - 1;
			int currentCharPos = position.X;

			if (!String.IsNullOrEmpty(line) && (prevCharPos >= 0) && (prevCharPos < line.Length))
			{
				char prevChar = line[prevCharPos];

					return (char.IsLetterOrDigit(prevChar) || (nameConverter.IdentQuoteEnd == prevChar)) 
						&& (currentCharPos >= line.Length || !char.IsLetterOrDigit(line[currentCharPos]));
			}

			return false;
		}

		/// <summary>
		/// Only these three token types count as snippet tokens; any other type yields no context.
		/// </summary>
		private bool IsSnippetTokenType(int tokenType)
		{
			return tokenType == 13 || tokenType == 16 || tokenType == 42;
		}

		/// <param name="position">Caret position relative document.</param>
		public override EntireContext CreateCustomContext(Point position, 
			IZalbeLiaEnvironmentDescriptor environment)
		{
			EntireContext context = null;

			// The current token from the reverse token walk is the one at or before the caret;
			// CodeSource must be a Source or the cast throws.
			ICodeToken token = ((Source)this.host.CodeSource).GetReverseTokens(position).CurrentToken;

			if (token != null && IsSnippetTokenType(token.Type))
			{
				context = new EntireContext();

				context.Position = position;
				context.Environment = environment;

				context.Host = this.host;
				context.SyntaxContext = new CodeSnippetContext(token.Text,
					token.TextSpan.Start, token.TextSpan.End);
			}

			// Null when there is no token or it is not a snippet token.
			return context;
		}

		public override bool NeedDetectSyntaxContext(TextSpan span, Point position)
		{
			if (ForceUpdateContext)
				return true;

			return base.NeedDetectSyntaxContext(span, position);
		}

		public override IContextDetectorState CreateState(ISyntaxSchema syntaxSchema)
		{
			return new CodeSnippetIdentifierState();
		}

		/// <summary>
		/// Without a snippet token in the state, the context has null text and a zero-length span
		/// at relativePoint. cutOffset is always relativePoint, whatever cutToOffset says.
		/// </summary>
		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point relativePoint, IToken afterEnd, IDbLanguageService languageService, out Point cutOffset, bool cutToOffset)
		{
			CodeSnippetIdentifierState snippetState = (CodeSnippetIdentifierState)state;

			IToken snippetToken = snippetState.SnippetToken;
			string text = null;
			Point start = relativePoint;
			Point end = relativePoint;

			if (snippetToken != null)
			{
				text = ((ICodeToken)snippetToken).Text;
				start = snippetToken.Start;
				end = snippetToken.End; 
			}

			cutOffset = relativePoint;

			return new CodeSnippetContext(text, start, end);
		}

		public override bool NeedDetectCodeContext(Devart.SytaTor.LanguageService.ISyntaxContext newSyntax)
		{
			return false;
		}

		public override bool IsContextChanged(Devart.SytaTor.LanguageService.ISyntaxContext newSyntax, Devart.SytaTor.ICodeContext newCode, ContextStatus status)
		{
			return true;
		}
		#endregion
	}
}
