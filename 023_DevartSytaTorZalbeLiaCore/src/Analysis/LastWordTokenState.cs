/*
 * Context-detection state that remembers the most recent word token the scan has reached the end
 * of. A word is a token of type 16 or 19, or any type the syntax schema reports as a keyword.
 */
using System;
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;

namespace Devart.SytaTor.ZalbeLia.Core.Analysis
{
	internal class LastWordTokenState : IContextDetectorState
	{
		private IToken                lastWordToken;

		private readonly ISyntaxSchema syntaxSchema;

		public                        LastWordTokenState(ISyntaxSchema syntaxSchema)
		{
			this.syntaxSchema  = syntaxSchema;
		}

		public IToken                 LastWordToken
		{
			get
			{
				return this.lastWordToken;
			}
			private set
			{
				this.lastWordToken  = value;
			}
		}

		public bool                   Update(IToken token, RelativePosition position, Point point)
		{
			// The token is recorded only when the position is at its end and it is a word.
			if (RelativePosition.OnTokenEnd == position && this.IsWordToken(token, this.syntaxSchema))
			{
				this.LastWordToken  = token;
			}
			// Returns true exactly when the position is after the token, whether or not that token
			// was recorded.
			return RelativePosition.AfterToken == position;
		}

		/// <summary>
		/// Whitespace leaves the remembered token unchanged.
		/// </summary>
		public void                   UpdateOnWhitespace(IToken token, RelativePosition position)
		{
		}

		private bool                  IsWordToken(IToken token, ISyntaxSchema schema)
		{
			return token.Type == 16 || token.Type == 19 || schema.IsKeyword(token.Type);
		}
	}
}
