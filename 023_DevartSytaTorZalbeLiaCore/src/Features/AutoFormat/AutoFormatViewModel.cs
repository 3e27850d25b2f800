using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;

namespace Devart.SytaTor.ZalbeLia.Core.Features.AutoFormat
{
    /// <summary>
    /// ViewModel for AutoFormat, holding the current and the previous tokens.
    /// </summary>
    public sealed class AutoFormatViewModel
    {
        /// <summary>
        /// Current token at the cursor.
        /// </summary>
        public TokenModel CurrentToken { get; set; }

        /// <summary>
        /// Most recent previous non-hidden token.
        /// </summary>
        public TokenModel PrevToken { get; set; }
    }
}
