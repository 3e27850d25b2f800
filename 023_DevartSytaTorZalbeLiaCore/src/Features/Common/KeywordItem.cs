using Devart.Shell.Drawing;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Resources;
using Devart.Windows.Forms.Drawing;
using System;
using System.Diagnostics;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
    /// <summary>
    /// Represents keyword item.
    /// </summary>
    [DebuggerDisplay("Text = {Text} Category = {Category}")]
    public class KeywordItem : ICompletionItem, IFilterableItem
    {
        private readonly int token;
        private readonly TokenCategory category;
        private readonly string text;

        public static readonly ImageResource KeywordImage = new ImageDescriptor(1217);

        private CompletionTextOptions options;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeywordItem"/> class.
        /// </summary>
        public KeywordItem(int token, string text, TokenCategory tokenCategory)
        {
            // Empty or null text is rejected because the text is shown and filtered on.
            if (string.IsNullOrEmpty(text))
            {
                throw new InvalidOperationException();
            }

            this.token = token;
            this.text = text;
            category = tokenCategory;
        }

        /// <summary>
        /// Gets completion item token.
        /// </summary>
        /// <value>The token.</value>
        public int Token
        {
            get
            {
                return token;
            }
        }

        /// <summary>
        /// Gets item category.
        /// </summary>
        /// <value>The category.</value>
        public TokenCategory Category
        {
            get
            {
                return category;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this item is command.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is command; otherwise, <c>false</c>.
        /// </value>
        public bool IsCommand
        {
            get { return Category.HasFlag(TokenCategory.Command); }
        }

        /// <summary>
        /// Gets a value indicating whether this item is function.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is function; otherwise, <c>false</c>.
        /// </value>
        public bool IsFunction
        {
            // Reserved-category tokens are excluded even when they are also flagged as functions.
            get { return Category.HasFlag(TokenCategory.Function) && !Category.HasFlag(TokenCategory.ReservedCategory); }
        }

        /// <summary>
        /// Gets a value indicating whether this item is data type.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is data type; otherwise, <c>false</c>.
        /// </value>
        public bool IsDataType
        {
            get { return Category.HasFlag(TokenCategory.Type); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is charset.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is charset; otherwise, <c>false</c>.
        /// </value>
        public bool IsCharset
        {
            get { return Category.HasFlag(TokenCategory.Charset); }
        }

        /// <summary>
        /// Gets the image.
        /// </summary>
        /// <value>The image.</value>
        public virtual ImageResource Image
        {
            get { return KeywordImage; }
        }

        /// <summary>
        /// Gets the overlay.
        /// </summary>
        /// <value>The overlay.</value>
        public virtual ImageResource Overlay
        {
            get { return null; }
        }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>The text.</value>
        public virtual string Text
        {
            get { return text; }
        }

        /// <summary>
        /// Gets a value indicating whether [format allowed].
        /// </summary>
        /// <value><c>true</c> if [format allowed]; otherwise, <c>false</c>.</value>
        public bool IsFormattingAllowed
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the options.
        /// </summary>
        /// <value>The options.</value>
        public CompletionTextOptions Options
        {
            get { return options; }

            set
            {
                options = value;
            }
        }

        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>Action.</returns>
        public TreeCellAction GetAction(int key)
        {
            return TreeCellAction.NoAction;
        }

        /// <summary>
        /// Gets a value indicating whether this item can be selected as the best match.
        /// </summary>
        public bool CanSelectAsBestMatch
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the parts used for filtering.
        /// </summary>
        public string[] FilterParts
        {
            // A new array is built on every call; the only filter part is the displayed text.
            get { return new string[] { Text }; }
        }

        /// <summary>
        /// Gets a value indicating whether this item is a code item.
        /// </summary>
        public bool IsCodeItem
        {
            get { return false; }
        }
    }
}
