using Devart.SytaTor.ZalbeLia.Core.ContextDetection;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;

namespace Devart.SytaTor.ZalbeLia.Core.Features.AutoFormat
{
    /// <summary>
    /// Provides an <see cref="AutoFormatViewModel"/> for the autoformat feature, based on current SQL context.
    /// </summary>
    public sealed class AutoFormatViewModelProvider : IZalbeLiaViewModelProvider
    {
        /// <summary>
        /// RealType value the provider treats as a space token; only the first token at the caret
        /// is checked against it.
        /// </summary>
        private const int SpaceTokenType = 13;

        private readonly IDbEditorSource source;

        /// <summary>
        /// Initializes a new instance of <see cref="AutoFormatViewModelProvider"/>.
        /// </summary>
        /// <param name="source">The editor source that supplies the tokens.</param>
        public AutoFormatViewModelProvider(IDbEditorSource source)
        {
            this.source = source;
        }

        /// <summary>
        /// Gets the view model to be used by the autoformat feature based on current SQL context.
        /// </summary>
        /// <param name="result">Context data at the SQL cursor position.</param>
        /// <returns>An <see cref="AutoFormatViewModel"/> with tokens, or null if undetermined.</returns>
        public object GetViewModel(ContextProcessData result)
        {
            // Tokens come back walking from the caret toward the start of the text, so each
            // NextToken moves one token earlier.
            var token = source.GetReverseTokens(result.Context.Position);

            // The first NextToken selects the token at the caret; an empty reverse sequence gives
            // no model at all.
            if (!token.NextToken()) //current token
                return null;

            // If the caret sits on a space, the token before it is used instead, so typing "FROM "
            // reports FROM as current. Only one space token is skipped.
            var current = token.CurrentToken.RealType != SpaceTokenType
                              ? token.CurrentToken
                              : (token.NextToken() ? token.CurrentToken : null);
            // A space with nothing before it leaves no current token, and the result is null.
            if (current == null)
                return null;

            var model = new AutoFormatViewModel
                {
                    CurrentToken = new TokenModel((global::Devart.SytaTor.LanguageService.Lexer.IToken)current),
                };

            // Stops at the first non-hidden earlier token or at the start of the text, so
            // PrevToken stays null when all earlier tokens are hidden or none exist.
            while (token.NextToken() && model.PrevToken == null)
            {
                current = token.CurrentToken;
                if (!current.IsHidden)
                    model.PrevToken = new TokenModel((global::Devart.SytaTor.LanguageService.Lexer.IToken)current);
            }

            return model;
        }
    }
}
