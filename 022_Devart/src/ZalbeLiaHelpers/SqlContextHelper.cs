/*
 * Decides when context detection should run at a caret position in a text editor and builds a text
 * syntax context from the word or token there. PreUpdateCheck and NeedDetectSyntaxContext gate
 * updates, and setting SkipChecks makes both pass. CreateState makes the TokenDetectorState that
 * CreateSyntaxContext later casts and reads. Code-context detection is off, and every context
 * counts as changed.
 */
using System;
using System.Runtime.CompilerServices;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.TextEditor;
using System.Drawing;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
namespace ZalbeLiaHelpers
{
	internal class SqlContextHelper : ContextHelperBase
	{
		/// <summary>
		/// Reads lines and words, and is handed to each EntireContext built here.
		/// </summary>
		private IZalbeLiaWindowHost windowHost;
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SqlContextHelper(IZalbeLiaController controller, ISchemaObjectNameConverter converter, IZalbeLiaWindowHost host)
			: base(controller, converter)
		{
			windowHost = host;
		}
		public bool SkipChecks { get; set; }
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool PreUpdateCheck(Point position)
		{
			if (SkipChecks)
			{
				return true;
			}
			string line = windowHost.GetLine(position.Y);
			// X is a caret between characters, so prevIndex is left of it and nextIndex right of
			// it.
			int prevIndex = position.X - 1;
			int nextIndex = position.X;
			if (!string.IsNullOrEmpty(line) && prevIndex >= 0 && prevIndex < line.Length)
			{
				// For "ab" with X=2, prevIndex is 1 ('b') and nextIndex equals the length, so this
				// returns true; with X=1 the next char 'b' is a letter, so it returns false.
				if (char.IsLetterOrDigit(line[prevIndex]) || nameConverter.IdentQuoteEnd == line[prevIndex])
				{
					if (nextIndex < line.Length)
					{
						return !char.IsLetterOrDigit(line[nextIndex]);
					}
					return true;
				}
			}
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsContextToken(int tokenInfo)
		{
			// Only kinds 1, 14 and 7 qualify.
			if (tokenInfo == 1 || tokenInfo == 14)
			{
				return true;
			}
			return tokenInfo == 7;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override EntireContext CreateCustomContext(Point position, IZalbeLiaEnvironmentDescriptor environment)
		{
			// Stays null when no word is found or its kind does not qualify.
			EntireContext entireContext = null;
			WordInfo word = windowHost.GetWordByPosition(position);
			if (word != null && IsContextToken(word.TokenInfo))
			{
				entireContext = new EntireContext();
				entireContext.Position = position;
				entireContext.Environment = environment;
				entireContext.Host = windowHost;
				entireContext.SyntaxContext = new TextSyntaxContext(word.Text, word.Start, word.End);
			}
			return entireContext;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedDetectSyntaxContext(TextSpan span, Point position)
		{
			if (SkipChecks)
			{
				return true;
			}
			return base.NeedDetectSyntaxContext(span, position);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override IContextDetectorState CreateState(ISyntaxSchema schema)
		{
			return new TokenDetectorState();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ISyntaxContext CreateSyntaxContext(IContextDetectorState state, Point position, SqlLexer lexer, out int offset)
		{
			// Throws InvalidCastException unless state came from CreateState.
			IToken token = ((TokenDetectorState)state).GetToken();
			string text = null;
			// With no token, text stays null and the span collapses to the position.
			Point start = position;
			Point end = position;
			if (token != null)
			{
				text = token.Text;
				start = token.Start;
				end = token.End;
			}
			offset = lexer.StringList.GetOffset(position);
			return new TextSyntaxContext(text, start, end);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedDetectCodeContext(ISyntaxContext syntaxContext)
		{
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsContextChanged(ISyntaxContext syntaxContext, ICodeContext codeContext, ContextStatus status)
		{
			return true;
		}
	}
}
