/*
 * Tracks identifier collection across parentheses and brackets with a stack of identifier states,
 * one per nesting level, each made by the supplied delegate. An opener pushes a fresh state once
 * the caret is at or past it. A closer pops the inner state and feeds a FunctionCallOperatorToken
 * to the outer one, so f(x).y is seen as f, (), y. Other tokens go to the top state, and the stack
 * never drops below its first item.
 */
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using System;
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
	public class IdentifiersStackState : IContextDetectorState
	{
		private Stack<ComplexIdentifierStateBase> states;

		private SqlSyntaxSchema syntaxSchema;

		private NewStackItemDelegate createItem;

		private readonly int openBracketType;

		private readonly int closeBracketType;

		public ComplexIdentifierStateBase LastState
		{
			get
			{
				return this.states.Peek();
			}
		}

		public IdentifiersStackState(SqlSyntaxSchema syntaxSchema, NewStackItemDelegate createItemDelegate)
		{
			this.syntaxSchema = syntaxSchema;
			this.createItem = createItemDelegate;
			this.states = new Stack<ComplexIdentifierStateBase>();
			this.states.Push(createItemDelegate.Invoke());
			// Bracket token types come from schema signifiers and are handled exactly like
			// parentheses.
			this.openBracketType = syntaxSchema.GetSignifierNumber(29);
			this.closeBracketType = syntaxSchema.GetSignifierNumber(30);
		}

		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			if (this.syntaxSchema.IsOpenParenthesis(currentToken.Type))
			{
				return this.OpenScope(currentToken, currentPlace, schema);
			}
			if (this.syntaxSchema.IsCloseParenthesis(currentToken.Type))
			{
				return this.CloseScope(currentToken, currentPlace, schema);
			}
			if (currentToken.Type == this.openBracketType)
			{
				return this.OpenScope(currentToken, currentPlace, schema);
			}
			if (currentToken.Type == this.closeBracketType)
			{
				return this.CloseScope(currentToken, currentPlace, schema);
			}
			return this.LastState.Update(currentToken, currentPlace, schema);
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		private bool CloseScope(IToken token, RelativePosition position, SqlSyntaxSchema schema)
		{
			// A level is popped only when the caret is at or past the closer. At the outermost
			// level an unmatched closer is handed to the single state instead.
			if (this.states.Count > 1 && (position == RelativePosition.AfterToken || position == RelativePosition.OnTokenEnd))
			{
				this.states.Pop();
				this.LastState.Update(new FunctionCallOperatorToken(), position, schema);
			}
			else
			{
				if (this.states.Count == 1)
				{
					return this.LastState.Update(token, position, schema);
				}
			}
			// Past the closer, reading continues; at its end, the outer state also sees the closer
			// itself.
			if (position != RelativePosition.OnTokenEnd)
			{
				return true;
			}
			return this.LastState.Update(token, position, schema);
		}

		private bool OpenScope(IToken token, RelativePosition position, SqlSyntaxSchema schema)
		{
			if (position == RelativePosition.OnTokenEnd || position == RelativePosition.AfterToken)
			{
				ComplexIdentifierStateBase lastState = this.LastState;
				// An outer state waiting for a name after a dot is given the opener before the new
				// level starts.
				if (!lastState.HasNoMemberAccess())
				{
					lastState.Update(token, position, schema);
				}
				this.states.Push(this.createItem.Invoke());
			}
			// The opener is then fed to the top state, which is the new one when a level was
			// pushed.
			return this.LastState.Update(token, position, schema);
		}
	}
}
