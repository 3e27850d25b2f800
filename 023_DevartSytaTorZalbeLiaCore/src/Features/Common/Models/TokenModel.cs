using System.Diagnostics;
using System.Drawing;

using Devart.SytaTor.LanguageService.Lexer;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Models
{
    /// <summary>
    /// Represents a lexical token, including text and position data.
    /// </summary>
    [DebuggerDisplay("{Text}|{Type}||{Start}|{End}")]
    public sealed class TokenModel
    {
        private string? text;
        private int type;
        private Point start;
        private Point end;

        /// <summary>
        /// Constructs the model from an SQL token.
        /// </summary>
        /// <param name="token">Input token.</param>
        public TokenModel(IToken token)
        {
            // RealType is copied, not Type, matching the space test in the Auto Format provider.
            this.Type = token.RealType;
            this.Text = token.Text;
            // Start and End are copied at construction; later token changes do not affect the
            // model.
            this.Start = token.Start;
            this.End = token.End;
        }

        /// <summary>
        /// Gets or sets the token's text content.
        /// </summary>
        public string? Text
        {
            get => text;
            set => text = value;
        }

        /// <summary>
        /// Gets or sets the token's type identifier.
        /// </summary>
        public int Type
        {
            get => type;
            set => type = value;
        }

        /// <summary>
        /// Gets or sets the start position within SQL source.
        /// </summary>
        public Point Start
        {
            get => start;
            set => start = value;
        }

        /// <summary>
        /// Gets or sets the end position within SQL source.
        /// </summary>
        public Point End
        {
            get => end;
            set => end = value;
        }
    }
}
