/*
 * Tracks, token by token up to the caret, whether the caret is inside a procedure call after EXEC
 * or EXECUTE, or inside an ordinary function call. ParameterInfoDetectorState receives every token
 * and whitespace token. It routes them either to a SqlServerCallStackState or to a ProcedureState.
 * ProcedureState collects the procedure name through ProcedureNameState, then counts commas to
 * find the parameter index. Update returns false once it reaches a token at or after the caret,
 * which ends the walk.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;

namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    internal class ProcedureState : IContextDetectorState
    {
        #region Fields

        private SqlSyntaxSchema syntaxSchema;

        private ProcedureNameState nameState;

        private bool nameFound;

        /// <summary>
        /// Set when whitespace has ended the name. A dot as the very next token reopens the name,
        /// so a qualified name split by spaces is still collected.
        /// </summary>
        private bool waitForDot;

        private IReadOnlyList<Tuple<IToken, MemberModifier>> tokens;

        /// <summary>
        /// Zero-based and never reset. For example, in "EXEC p 1, 2, " followed by the caret, the
        /// two commas give index 2.
        /// </summary>
        private int parameterIndex;

        private Point start;

        #endregion

        #region Constructors

        public ProcedureState(SqlSyntaxSchema schema)
        {
            this.syntaxSchema = schema;

            this.tokens = new List<Tuple<IToken, MemberModifier>>();

            this.nameState = new ProcedureNameState(schema);
        }

        #endregion

        #region Properties

        public IReadOnlyList<Tuple<IToken, MemberModifier>> Tokens
        {
            get { return this.tokens; }
        }

        public int ParameterIndex
        {
            get { return this.parameterIndex; }
        }

        public Point Start
        {
            get { return this.start; }
        }

        #endregion

        #region Methods

        private bool IsTokenAfterPosition(IToken currentToken, RelativePosition currentPlace)
        {
            // A token that the caret stands before, or the EOF token, lies past the caret and is
            // not counted.
            return currentPlace == RelativePosition.BeforeToken ||
                   ((ICodeToken)currentToken).Type == Antlr.Runtime.Token.EOF;
        }

        private void SetNameFound(IToken token, bool addSpace)
        {
            this.tokens = this.nameState.Tokens;
            this.start = token.Start;

            // The name was ended by whitespace. The start moves one column right, past the first
            // whitespace character.
            if (addSpace)
                this.start += new Size(1, 0);

            this.nameFound = true;
        }

        private void ResetNameFound()
        {
            this.tokens = new List<Tuple<IToken, MemberModifier>>();
            this.start = Point.Empty;
            this.nameFound = false;
        }

        public bool Update(IToken currentToken, RelativePosition currentPlace, Point position)
        {
            if (IsTokenAfterPosition(currentToken, currentPlace))
                return false;

            // Clearing the found name sends this dot and the following tokens back to the name
            // state, which still holds its tokens.
            if (this.waitForDot && this.syntaxSchema.IsDot(((ICodeToken)currentToken).Type))
                ResetNameFound();

            if (!this.nameFound)
            {
                // The name is taken once the name state refuses a token and reports that this
                // token starts the name. Its start is that token's start.
                if (!this.nameState.Update(currentToken, currentPlace, position) && this.nameState.LastTokenStartsName)
                    SetNameFound(currentToken, false);
            }
            else if (this.syntaxSchema.IsComma(((ICodeToken)currentToken).Type))
                this.parameterIndex++;

            // Any real token cancels the chance for a dot to continue the name.
            this.waitForDot = false;

            return true;
        }

        public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
        {
            // A caret at the start of the whitespace stands before it, so the whitespace is
            // ignored.
            if (IsTokenAfterPosition(whitespace, currentPlace) || currentPlace == RelativePosition.OnTokenStart)
                return;

            if (!this.nameFound && !this.nameState.WaitForIdentifier && this.nameState.Tokens.Count > 0)
            {
                SetNameFound(whitespace, true);
                this.waitForDot = true;
            }
        }

        #endregion
    }

    internal class ParameterInfoDetectorState : IContextDetectorState
    {
        #region Nested Types

        /// <summary>
        /// The default value of 0 (UnknownTail) is also the initial state, so the first token
        /// routed decides between Call and Expression.
        /// </summary>
        private enum ExecType : byte
        {
            UnknownTail = 0,
            Call = 1,
            Expression = 2
        }

        #endregion

        #region Constants

        private const int ExecKeyword = 756;

        private const int ExecuteKeyword = 758;

        #endregion

        #region Fields

        /// <summary>
        /// Holds an ExecType value as a byte. Only Call routes tokens to the procedure state.
        /// </summary>
        private byte execTokenFound;

        private SqlServerCallStackState functionState;

        private ProcedureState procedureState;

        private readonly SqlSyntaxSchema syntaxSchema;

        #endregion

        #region Constructors

        public ParameterInfoDetectorState(SqlSyntaxSchema syntaxSchema)
        {
            this.syntaxSchema = syntaxSchema;
            this.functionState = new SqlServerCallStackState(syntaxSchema);
            this.procedureState = new ProcedureState(syntaxSchema);
        }

        #endregion

        #region Properties

        public bool IsProcCall
        {
            get { return this.execTokenFound == (byte)ExecType.Call; }
        }

        public CallStackState FunctionState
        {
            get { return this.functionState; }
        }

        public ProcedureState ProcedureState
        {
            get { return this.procedureState; }
        }

        #endregion

        #region Methods

        public bool Update(IToken currentToken, RelativePosition currentPlace, Point position)
        {
            // The SQL document's script context is its batch, not the statement: an EXEC (EXECUTE) before the caret
            // starts a call wherever it stands, and a statement's first word after it ends the call.
            int type = ((ICodeToken)currentToken).Type;
            // Each EXEC or EXECUTE not after the caret discards the earlier procedure state. A new
            // call then starts wherever the keyword stands.
            if ((type == ExecKeyword || type == ExecuteKeyword) && currentPlace != RelativePosition.BeforeToken)
            {
                this.execTokenFound = (byte)ExecType.UnknownTail;
                this.procedureState = new ProcedureState(this.syntaxSchema);
            }
            else if (this.execTokenFound == (byte)ExecType.Call && Devart.SytaTor.LanguageService.SqlServer.SqlServerParser.StartsStatement(currentToken.Text))
                this.execTokenFound = (byte)ExecType.Expression;
            // The keyword itself is consumed here and not passed on. A first token that is not the
            // keyword marks the text as an expression.
            if (this.execTokenFound == (byte)ExecType.UnknownTail)
            {
                if (((ICodeToken)currentToken).Type == ExecKeyword ||
                    ((ICodeToken)currentToken).Type == ExecuteKeyword)
                    // keyword, that introduces procedure call
                {
                    // From now on, tokens go to procedureState until a statement-starting word
                    // switches back to Expression.
                    this.execTokenFound = (byte)ExecType.Call;
                    return true;
                }

                this.execTokenFound = (byte)ExecType.Expression;
            }

            if (this.execTokenFound != (byte)ExecType.Call)
                return this.functionState.Update(currentToken, currentPlace, position);
            else
                return this.procedureState.Update(currentToken, currentPlace, position);
        }

        public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
        {
            if (this.execTokenFound == (byte)ExecType.Call)
                this.procedureState.UpdateOnWhitespace(whitespace, currentPlace);
            else
                this.functionState.UpdateOnWhitespace(whitespace, currentPlace);
        }

        #endregion
    }
}
