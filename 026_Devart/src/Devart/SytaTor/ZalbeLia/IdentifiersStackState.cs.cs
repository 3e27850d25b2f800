using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;

namespace Devart.SytaTor.ZalbeLia
{
	public delegate ComplexIdentifierStateBase NewStackItemDelegate();

	/// <summary>
	/// Implementation of stack of complex identifiers - to manage cases with sub-functions
	/// </summary>
	public class IdentifiersStackState : IContextDetectorState
	{
		Stack<ComplexIdentifierStateBase> analyzers;
		SqlSyntaxSchema syntaxSchema;
		NewStackItemDelegate createItemDelegate;

		public IdentifiersStackState(SqlSyntaxSchema syntaxSchema, NewStackItemDelegate createItemDelegate)
		{
			this.syntaxSchema = syntaxSchema;
			this.createItemDelegate = createItemDelegate;
			analyzers = new Stack<ComplexIdentifierStateBase>();
			// The stack always keeps at least one analyzer, so LastState can always Peek.
			analyzers.Push(createItemDelegate());
		}

		/// <summary>
		/// The last complex identifier, others may wait until ")" token will be updated
		/// </summary>
		public ComplexIdentifierStateBase LastState { get{ return analyzers.Peek(); } }

		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			if (syntaxSchema.IsOpenParenthesis(currentToken.Type))
				return OpenParenthesisMet(currentToken, currentPlace, schema);
			else if (syntaxSchema.IsCloseParenthesis(currentToken.Type))
				return CloseParenthesisMet(currentToken, currentPlace, schema);
			
			return LastState.Update(currentToken, currentPlace, schema);
		}

		/// <summary>
		/// Processes a right bracket token
		/// </summary>
		private bool CloseParenthesisMet(IToken token, RelativePosition ctx, SqlSyntaxSchema schema)
		{
			if (analyzers.Count > 1)
			{
				// Only a closing parenthesis before the caret ends a nested call; the inner
				// identifier is discarded and the outer one gets a "()" part.
				if (ctx == RelativePosition.AfterToken || ctx == RelativePosition.OnTokenEnd )
				{
					analyzers.Pop();
					LastState.Update(new FunctionCallOperatorToken(), ctx, schema);     // make method call
				}
			}
			else if (analyzers.Count == 1)
			{
				// Without an enclosing call the parenthesis is passed to the single analyzer as a
				// plain token.
				return LastState.Update(token, ctx, schema);
			}
			// A closing parenthesis ending exactly at the caret is also passed to the outer
			// analyzer so the caret position is evaluated there.
			if (ctx != RelativePosition.OnTokenEnd)
				return true;
			return LastState.Update(token, ctx, schema);
		}
		/// <summary>
		/// Processes a left bracket token
		/// </summary>
		private bool OpenParenthesisMet(IToken token, RelativePosition ctx, SqlSyntaxSchema schema)
		{
			if (ctx == RelativePosition.OnTokenEnd || ctx == RelativePosition.AfterToken)
			{
				ComplexIdentifierStateBase last = LastState;
				// A parenthesis after a dot is given to the outer analyzer first so the pending
				// dot is resolved before the nested call begins.
				if (!last.HasNoMemberAccess())
					last.Update(token, ctx, schema);
				
				// Arguments inside the parenthesis are tracked by a fresh analyzer until the
				// matching ")" pops it.
				analyzers.Push(createItemDelegate());       // Identifier is from function call - process a subidentifier
			}

			return LastState.Update(token, ctx, schema);
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}
	}
}
