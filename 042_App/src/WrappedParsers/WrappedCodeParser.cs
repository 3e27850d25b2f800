/*
 * Adapts a token source from the language service into the IWrappedParser interface. The
 * constructor resolves the token source from the container keyed by the service Id and resets it.
 * NextToken advances it, and the other properties describe the current token. The Options property
 * decides both how a token is classified and whether its text is lowercased.
 */
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.LanguageService;
using Devart.Shell.TextCompare;
using System;
using System.Runtime.CompilerServices;

namespace WrappedParsers
{
    internal class WrappedCodeParser : IWrappedParser, IDisposable
    {
        #region Fields

        /// <summary>
        /// Token type compared against the source's types. When it matches and IgnoreSpaces is set,
        /// the token is reported as Comment.
        /// </summary>
        private const int WhitespaceTokenType = 11;

        private readonly ISqlTokenSource mTokenIterator;
        private ILexicalParserOptions mOptions;

        #endregion

        #region Constructors/destructors

        internal WrappedCodeParser(string text, ILanguageService languageService)
        {
            mTokenIterator = ServiceManager.GetContainer(languageService.Id).Resolve<ITokenSourceProvider>().GetTokens(text, false);
            mTokenIterator.Reset();
        }

        #endregion

        #region Properties

        /// <summary>
        /// With no CodeLexicalParserOptions set, or with Options null, every token is Text.
        /// </summary>
        LexemType IWrappedParser.TokenType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetTokenType(((IWrappedParser)this).Options, ((ICodeToken)mTokenIterator.CurrentToken).Type); }
        }

        /// <summary>
        /// Options must be set before reading this, because IgnoreCase dereferences it.
        /// </summary>
        string IWrappedParser.Token
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetCurrentToken(((IWrappedParser)this).Options, true, ((ICodeToken)mTokenIterator.CurrentToken).Text, ((IWrappedParser)this).TokenType); }
        }

        int IWrappedParser.Line
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mTokenIterator.CurrentToken.End.Y; }
        }


        bool IWrappedParser.IsCompoundToken
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return IsCompoundTokenVar(((IWrappedParser)this).Options, ((IWrappedParser)this).TokenType); }
        }

        #endregion

        #region Properties

        ILexicalParserOptions IWrappedParser.Options
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return mOptions; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { mOptions = value; }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        bool IWrappedParser.NextToken()
        {
            // Returns false both when the source is exhausted and when the current token is EOF,
            // so the EOF token is never exposed.
            return mTokenIterator.NextToken() && !mTokenIterator.CurrentToken.IsEof;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static LexemType GetTokenType(ILexicalParserOptions options, int sqlTokenType)
        {
            if (options is CodeLexicalParserOptions)
            {
                CodeLexicalParserOptions codeOptions = options as CodeLexicalParserOptions;
                // Whitespace and comments become Comment only when their matching option is on;
                // every other token is Text.
                if (codeOptions.IgnoreSpaces && sqlTokenType == WhitespaceTokenType)
                    return LexemType.Comment;
                if (codeOptions.IgnoreComments && TokenInfo.IsComment(sqlTokenType))
                    return LexemType.Comment;
            }

            return LexemType.Text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetCurrentToken(ILexicalParserOptions options, bool isPreview, string token, LexemType tokenType)
        {
            // Example: with options.IgnoreCase false, a Text token keeps its case, while a Comment
            // token is still lowercased, because the check below treats every type other than
            // String and Text as case-insensitive.
            if (!IgnoreCase(options, isPreview, tokenType))
                return token;

            // ToLower uses the current culture.
            return token.ToLower();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsCompoundTokenVar(ILexicalParserOptions options, LexemType tokenType)
        {
            return options is CodeLexicalParserOptions && ((options as CodeLexicalParserOptions).SymbolComparison == SymbolComparisonType.Nearest && (tokenType == LexemType.Number || tokenType == LexemType.Operator || tokenType == LexemType.Other));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IgnoreCase(ILexicalParserOptions options, bool isPreview, LexemType tokenType)
        {
            if (options.IgnoreCase)
                return true;
            return tokenType != LexemType.String && tokenType != LexemType.Text;
        }

        #region IDisposable

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose()
        {
            // The cast assumes the token source implements IDisposable; otherwise it throws
            // InvalidCastException.
            if (mTokenIterator != null)
                ((IDisposable)mTokenIterator).Dispose();
        }

        #endregion
    }
}
