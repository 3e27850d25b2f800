/*
 * Tracks tokens for parameter info and picks between an execute-style a945 state and a call-stack
 * state, based on the first token it sees. After that first token, every token feeds the call
 * stack. In execute mode, tokens also feed the a945 state, and its result replaces the call
 * stack's. IsExecuteMode tells the context helper which of the two states to read.
 */
namespace o9CP
{
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.LanguageService.Lexer;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.LanguageService;
    using System;

    internal class ParameterInfoState : IContextDetectorState
    {
        /// <summary>
        /// 0 until the first token, 1 for execute mode and 2 for call-stack mode; once it is 2 it
        /// never returns to 1.
        /// </summary>
        private byte mode;
        private readonly SqlServerCallStackState callStackState;
        private readonly a945 executeState;

        public ParameterInfoState(SqlSyntaxSchema syntax)
        {
            this.callStackState = new SqlServerCallStackState(syntax);
            this.executeState = new a945(syntax);
        }

        public bool IsExecuteMode()
        {
            return (this.mode == 1);
        }

        public CallStackState GetCallStackState()
        {
            return this.callStackState;
        }

        public a945 GetExecuteState()
        {
            return this.executeState;
        }

        public bool Update(IToken token, RelativePosition position, SqlSyntaxSchema syntaxSchema)
        {
            if (this.mode == 0)
            {
                // Only the very first token decides: type 0x340 or 0x343 starts execute mode, and
                // that token reaches neither state.
                if ((token.Type == 0x340) || (token.Type == 0x343))
                {
                    this.mode = 1;
                    return true;
                }
                this.mode = 2;
            }
            bool flag = this.callStackState.Update(token, position, syntaxSchema);
            // An opening parenthesis right after a stack item whose last token equals the one d94M
            // returns drops execute mode for good, so what follows is read from the call stack.
            if (syntaxSchema.IsOpenParenthesis(token.Type) && (this.callStackState.Peek != null) && (this.callStackState.Peek.IdentifierState.LastState.LastToken == this.executeState.d94M()))
            {
                this.mode = 2;
            }
            if (this.mode == 1)
            {
                flag = this.executeState.Update(token, position, syntaxSchema);
            }
            return flag;
        }

        public void UpdateOnWhitespace(IToken token, RelativePosition position)
        {
            // Whitespace goes to only one state, chosen by the current mode, unlike tokens, which
            // always reach the call stack.
            if (this.mode == 1)
            {
                this.executeState.UpdateOnWhitespace(token, position);
            }
            else
            {
                this.callStackState.UpdateOnWhitespace(token, position);
            }
        }
    }
}
