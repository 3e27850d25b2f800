/*
 * Tracks identifiers across parentheses with a stack of identifier states, one per nesting level,
 * each made by the supplied delegate. Ordinary tokens go to the top state. An opening parenthesis
 * at or before the caret pushes a fresh state for the arguments. A closing one pops that state and
 * feeds the outer state a FunctionCallOperatorToken, so a name such as f().x stays one identifier.
 * The bottom state is never popped, so LastState always exists.
 */
using System.Collections.Generic;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
	public class IdentifiersStackState : IContextDetectorState
	{
		private Stack<ComplexIdentifierStateBase> identifiersStack;
		private SqlSyntaxSchema syntaxSchema;
		private NewStackItemDelegate createItemDelegate;
		public IdentifiersStackState(SqlSyntaxSchema syntaxSchema, NewStackItemDelegate createItemDelegate)
		{
			this.syntaxSchema = syntaxSchema;
			this.createItemDelegate = createItemDelegate;
			identifiersStack = new Stack<ComplexIdentifierStateBase>();
			identifiersStack.Push(createItemDelegate());
		}

		public ComplexIdentifierStateBase LastState
		{
			get { return identifiersStack.Peek(); }
		}

		public bool Update(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			if (syntaxSchema.IsOpenParenthesis(currentToken.Type))
				return ProcessOpenParethesis(currentToken, currentPlace, schema);
			if (syntaxSchema.IsCloseParenthesis(currentToken.Type))
				return ProcessCloseParenthesis(currentToken, currentPlace, schema);

			return LastState.Update(currentToken, currentPlace, schema);
		}

		public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
		{
		}

		private bool ProcessCloseParenthesis(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			// Only nested levels are popped. A closing parenthesis with no open level goes
			// straight to the single remaining state.
			if (identifiersStack.Count > 1)
			{
				if (currentPlace == RelativePosition.AfterToken 
					|| (currentPlace == RelativePosition.OnTokenEnd))
				{
					identifiersStack.Pop();
					LastState.Update(new FunctionCallOperatorToken(), currentPlace, schema);
				}
			}
			else if (identifiersStack.Count == 1)
				return LastState.Update(currentToken, currentPlace, schema);

			// With the caret at the end of the closing parenthesis, the outer state receives the
			// parenthesis itself after the call marker.
			if (currentPlace == RelativePosition.OnTokenEnd)
				return LastState.Update(currentToken, currentPlace, schema);

			return true;
		}

		private bool ProcessOpenParethesis(IToken currentToken, RelativePosition currentPlace, SqlSyntaxSchema schema)
		{
			if (currentPlace == RelativePosition.OnTokenEnd 
				|| currentPlace == RelativePosition.AfterToken)
			{
				var item = LastState;
				// When a dot came just before the parenthesis, the outer state still receives the
				// parenthesis before the argument level is pushed.
				if (!item.CanBeContinuedAfterArguments) 
				{
					item.Update(currentToken, currentPlace, schema);
				}
				identifiersStack.Push(createItemDelegate());
			}

			// The parenthesis is then passed to the top state, which is the new argument state
			// whenever one was just pushed.
			return LastState.Update(currentToken, currentPlace, schema);
		}
	}
}
