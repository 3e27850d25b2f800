/*
 * Keeps one identifier state per parenthesis nesting level and sends each token to the innermost
 * one. Opening parentheses and function tokens push a new state, created by the delegate, once the
 * caret is at or after them. Closing parentheses pop that state and hand the outer state a call
 * operator token, so the outer identifier sees "f()" as one part. The stack always keeps its
 * bottom state, so LastState never meets an empty stack.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Integration;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Debugger;


namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{
    public class IdentifiersStackState : IContextDetectorState
    {
        /// <summary>
        /// Start points of opening parentheses, recorded only while the debugger is paused in a
        /// frame, and used to give call tokens a real span.
        /// </summary>
        private Stack<System.Drawing.Point> openParenthesesPositions; 

        private readonly Stack<ComplexIdentifierStateBase> identifiers;
        private readonly SqlSyntaxSchema syntaxSchema;
        private readonly NewStackItemDelegate itemDelegate;
        private readonly int functionToken;
        private readonly int functionCloseToken;
        private readonly bool addOperatorToken;

        public IdentifiersStackState(SqlSyntaxSchema syntaxSchema, NewStackItemDelegate createItemDelegate)
        {
            this.syntaxSchema = syntaxSchema;
            this.itemDelegate = createItemDelegate;
            identifiers = new Stack<ComplexIdentifierStateBase>();

            // The outermost state exists from the start, and EndIdentifier never pops the stack
            // below one state.
            identifiers.Push(createItemDelegate());
            openParenthesesPositions = new Stack<System.Drawing.Point>();

            functionToken = syntaxSchema.GetSignifierNumber((int)SqlTokenType.FunctionName);
            functionCloseToken = syntaxSchema.GetSignifierNumber((int)SqlTokenType.FunctionCloseToken);
            addOperatorToken = TryDescendToAddOperatorToken();
        }

        /// <summary>
        /// Checked once at construction: true only when a debugger service is present, waiting, and
        /// has a current call stack frame.
        /// </summary>
        bool TryDescendToAddOperatorToken()
        {
            IDebuggerService debuggerService = ServiceManager.TryGetService<IDebuggerService>();

            return debuggerService != null
                   && debuggerService.IsWaiting()
                   && ServiceManager.GetService<ICallStackManager>().CurrentFrame != null;
        }

        public ComplexIdentifierStateBase LastState
        {
            get { return identifiers.Peek(); }
        }

        public bool Update(IToken currentToken, RelativePosition currentPlace, Point position)
        {
            // Function-name and function-close tokens are handled like parentheses, resolved
            // through the schema's signifier numbers.
            if (syntaxSchema.IsOpenParenthesis(currentToken.Type) || currentToken.Type == functionToken)
            {
                return StartIdentifier(currentToken, currentPlace, position);
            }
            else if (syntaxSchema.IsCloseParenthesis(currentToken.Type) || currentToken.Type == functionCloseToken)
            {
                return EndIdentifier(currentToken, currentPlace, position);
            }
            else
            {
                return LastState.Update(currentToken, currentPlace, position);
            }
        }


        public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
        {
        }


        /// <summary>
        /// A closing parenthesis at the outermost level goes to that state as an ordinary token.
        /// </summary>
        private bool EndIdentifier(IToken currentToken, RelativePosition currentPlace, Point position)
        {
            if (identifiers.Count > 1)
            {
                // Only when the caret is at or after the parenthesis is the inner state dropped;
                // the outer state then receives a call token in place of the parenthesis.
                if (currentPlace == RelativePosition.AfterToken || currentPlace == RelativePosition.OnTokenEnd)
                {
                    identifiers.Pop();
                    LastState.Update(NewFunctionToken(currentToken), currentPlace, position);
                }
            }
            else if (identifiers.Count == 1)
            {
                return LastState.Update(currentToken, currentPlace, position);
            }

            // At the token end the close token also reaches the current state, and its answer is
            // returned; in other places the result is true.
            return currentPlace != RelativePosition.OnTokenEnd || LastState.Update(currentToken,  currentPlace, position);
        }


        /// <summary>
        /// With no recorded position, a call token with default Start and End is returned.
        /// </summary>
        FunctionCallOperatorToken NewFunctionToken(IToken currentToken)
        {
            if (openParenthesesPositions.Count > 0)
            {
                return new FunctionCallOperatorToken
                       {
                           Start = openParenthesesPositions.Pop(), 
                           End = currentToken.End
                       };
            }
            else
            {
                return new FunctionCallOperatorToken();
            }
        }

        /// <summary>
        /// When the caret is on or before the parenthesis, no level is opened and the token goes to
        /// the current state.
        /// </summary>
        private bool StartIdentifier(IToken currentToken, RelativePosition currentPlace, Point position)
        {
            if (currentPlace == RelativePosition.OnTokenEnd || currentPlace == RelativePosition.AfterToken)
            {
                ComplexIdentifierStateBase lastState = LastState;
                // A parenthesis right after a dot is first given to the outer state, which then
                // holds an empty part for it.
                if (!lastState.NoMemberAccess)
                    lastState.Update(currentToken, currentPlace, position);
                if (addOperatorToken)
                    openParenthesesPositions.Push(currentToken.Start);

                identifiers.Push(itemDelegate());
                
            }
            return LastState.Update(currentToken, currentPlace, position);
        }
    }
}
