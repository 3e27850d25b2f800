/*
 * Tracks the dotted identifier around the caret as a context detector feeds it tokens one at a
 * time. Each held token carries the member access that follows it. Update detects a dot and marks
 * the previous part with it. It adds an empty placeholder part where a dot has no word before it,
 * adds accepted words, and clears everything on a token that cannot belong to an identifier.
 * Subclasses decide through StartCheck when to stop or reset, and through UpdateFilter whether the
 * caret word is the filter. The state shared between calls is the token list and the access mode
 * of the previous token.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.Shell;


namespace Devart.SytaTor.ZalbeLia.Core.SyntaxContexts
{



    public abstract class ComplexIdentifierStateBase : IContextDetectorState
    {
        #region Protected properties

        /// <summary>
        /// Protected and not readonly because a subclass constructor assigns it again.
        /// </summary>
        protected SqlSyntaxSchema syntaxSchema;

        /// <summary>
        /// Member access found on the previous token; None when that token was not a dot.
        /// </summary>
        protected MemberModifier lastMemberAccess;

        #endregion


        #region Private Fields

        /// <summary>
        /// Set only by UpdateFilter and only while the caret is on or at the end of a token.
        /// </summary>
        bool filterExists;

        #endregion


        #region Private Fields

        /// <summary>
        /// Parts of the identifier in text order, each paired with the access that follows it, so
        /// "a.b" holds (a, Expression) and (b, None).
        /// </summary>
        private readonly List<Tuple<IToken, MemberModifier>> tokens;

        #endregion


        #region Constructors

        public ComplexIdentifierStateBase(SqlSyntaxSchema syntaxSchema)
        {
            this.syntaxSchema = syntaxSchema;
            tokens = new List<Tuple<IToken, MemberModifier>>();
        }

        #endregion


        #region Public Properties

        public IReadOnlyList<Tuple<IToken, MemberModifier>> Tokens
        {
            get { return tokens; }
        }


        public IToken LastToken
        {
            get
            {
                if (tokens.Count > 0)
                    return tokens[tokens.Count - 1].Item1;
                else
                    return null;
            }
        }

        public virtual bool IsFilterExists
        {
            get { return filterExists; }
        }

        /// <summary>
        /// True right after a dot, when the identifier still waits for its next part.
        /// </summary>
        public bool WaitForIdentifier
        {
            get
            {
                return lastMemberAccess != MemberModifier.None;
            }
        }

        internal bool NoMemberAccess
        {
            get { return lastMemberAccess == MemberModifier.None; }
        }

        internal bool IsSingleNumber
        {
            // Lets callers tell a lone number such as "12" apart from a real identifier.
            get { return tokens.Count == 1 && TokenInfo.IsNumber(tokens[0].Item1.Type); }
        }

        /// <summary>True when the identifier ends with a member access (a dot) and waits for its next part.</summary>
        public bool EndsWithSeparator()
        {
            return WaitForIdentifier;
        }

        /// <summary>The name that the member list contexts of another copy call EndsWithSeparator.</summary>
        public bool IsFromClauseComplex()
        {
            return EndsWithSeparator();
        }

        /// <summary>True when no word is typed at the caret.</summary>
        public bool IsFilterEmpty()
        {
            return !IsFilterExists;
        }

        /// <summary>True when the identifier is complete (it waits for no next part), so a call may start on it.</summary>
        public bool IsIdentifierComplete()
        {
            return !WaitForIdentifier;
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// Called before each token is processed; returning false makes Update return false at once
        /// and leaves the tokens as they are.
        /// </summary>
        protected abstract bool StartCheck(bool isMemberAccess, IToken currentToken, RelativePosition currentPlace);

        /// <summary>
        /// A dot token counts as member access. So does a delimiter starting with "." when the
        /// caret is on it one column past its start: a delimiter ".," at X 10 with the caret at X
        /// 11 counts.
        /// </summary>
        protected virtual MemberModifier MemberAccess(IToken token, RelativePosition currentPlace, Point position)
        {
            if (syntaxSchema.IsDot(token.Type) || (currentPlace == RelativePosition.OnToken
                                                   && syntaxSchema.IsDelimiter(token.Type)
                                                   && (token.Start.X + 1 == position.X && token.Text.StartsWith("."))))
                return MemberModifier.Expression;

            return MemberModifier.None;
        }

        #endregion


        #region Public Methods

        /// <summary>
        /// Returns false when StartCheck refuses the token, or when UpdateFilter reports that the
        /// caret word has been handled.
        /// </summary>
        public bool Update(IToken currentToken, RelativePosition currentPlace, Point position)
        {
            // Comments are skipped while the caret is not inside them. The end of a block comment
            // still counts, but the end of a line comment does not.
            if (TokenInfo.IsComment(currentToken.Type) && currentPlace != RelativePosition.OnToken &&
                (currentPlace != RelativePosition.OnTokenEnd || currentToken.Type == (int)SpecialType.LineComment))
                return true;

            MemberModifier currentMemberAccess = MemberAccess(currentToken, currentPlace, position);
            if (!StartCheck(currentMemberAccess != MemberModifier.None, currentToken, currentPlace))
                return false;

            bool wordAdded = false;

            if (currentMemberAccess != MemberModifier.None) 
            {
                if (tokens.Count > 0)
                {
                    int lastIndex = tokens.Count - 1;
                    // For "f()." the access goes on f, not on the "()" token that stands for the
                    // call.
                    if (tokens[lastIndex].Item1 is FunctionCallOperatorToken && tokens.Count > 1)
                        lastIndex = tokens.Count - 2;

                    tokens[lastIndex] = new Tuple<IToken, MemberModifier>(tokens[lastIndex].Item1,
                                                                          currentMemberAccess);
                }

                // An empty placeholder part is added after a second dot in a row ("a..") and for a
                // leading dot. It is also added when the previous part was a reserved word
                // separated from the dot, and CheckPreviousToken drops that word.
                if (lastMemberAccess != MemberModifier.None || CheckPreviousToken(currentToken))
                    tokens.Add(new Tuple<IToken, MemberModifier>(new RelativeNullToken(currentToken.Start), currentMemberAccess));
            } 
            else 
            {
                wordAdded = AddCurrentToken(currentToken, currentPlace);
                // A token that cannot be part of an identifier ends it when the caret is on, at
                // the end of, or after that token.
                if (wordAdded == false && (currentPlace == RelativePosition.OnToken
                                           || currentPlace == RelativePosition.OnTokenEnd
                                           || currentPlace == RelativePosition.AfterToken))
                    ClearTokens();
            }

            lastMemberAccess = currentMemberAccess;

            // Must follow the lastMemberAccess update, because subclasses may read the new state
            // there.
            return !UpdateFilter(wordAdded, currentPlace);
        }


        public void UpdateOnWhitespace(IToken whitespace, RelativePosition currentPlace)
        {
        }

        #endregion


        #region Private Methods

        /// <summary>
        /// True when neither this token nor the previous one is a dot and the token is not a call
        /// operator, meaning a new identifier starts here.
        /// </summary>
        protected virtual bool ResetTokensCondition(bool isMemberAccess, IToken currentToken)
        {
            return (
                       !isMemberAccess
                       && lastMemberAccess == MemberModifier.None
                       && (lastMemberAccess != MemberModifier.None
                           || !(currentToken is FunctionCallOperatorToken))
                   );
        }


        protected virtual bool CanAddToken(IToken token, RelativePosition tokenPosition)
        {
            // Accepts words, keywords, literals, numbers, whitespace and user variables. A call
            // operator is accepted except at the end-of-token position.
            return (token is FunctionCallOperatorToken && tokenPosition != RelativePosition.OnTokenEnd) ||
                   token.Type == (int) Antlr.Runtime.TokenTypes.Identifier ||
                   token.Type == (int) Antlr.Runtime.TokenTypes.Reserved ||
                   token.Type == (int) SpecialType.Undefined ||
                   syntaxSchema.IsKeyword(token.Type) ||
                   token.Type == (int) Antlr.Runtime.TokenTypes.AsciiStringLiteral ||
                   token.Type == (int)Antlr.Runtime.TokenTypes.Integer ||
                   TokenInfo.IsNumber(token.Type) ||
                   token.Type == ((int) SpecialType.Whitespace) ||
                   syntaxSchema.IsUserVariable(token.Text);
        }


        protected virtual void ClearTokens()
        {
            tokens.Clear();
        }


        /// <summary>
        /// Only on or at the end of a token does the caret have a word to filter by. Elsewhere
        /// filterExists keeps its last value.
        /// </summary>
        protected virtual bool UpdateFilter(bool wordAdded, RelativePosition caretPosition)
        {
            bool hasFilter = caretPosition == RelativePosition.OnToken || caretPosition == RelativePosition.OnTokenEnd;

            if (hasFilter)
                this.filterExists = wordAdded;

            return hasFilter;
        }
        private bool AddCurrentToken(IToken currentToken, RelativePosition tokenPosition)
        {
            if (CanAddToken(currentToken, tokenPosition))
            {
                tokens.Add(new Tuple<IToken, MemberModifier>(currentToken, MemberModifier.None));
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// Returns true when an empty part should follow. A previous token that touches the dot
        /// (End equals Start) returns false; a separated reserved word is removed and returns true.
        /// </summary>
        private bool CheckPreviousToken(IToken currentToken)
        {
            var count = tokens.Count;
            if (count == 0)
                return true;

            IToken previousToken = tokens[count - 1].Item1;
            if (previousToken.End == currentToken.Start)
                return false;

            var isReserved = syntaxSchema.IsReserved(previousToken.Type, (IServerInformation)null);
            if (isReserved)
                tokens.RemoveAt(count - 1);
            return isReserved;
        }

        #endregion
    }
}
