using System.ComponentModel;
using System.Drawing;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Stores the settings of a text style and transfers them to and from the style.
	/// </summary>
	internal class StyleSnapshot
	{
        #region Variables

        /// <summary>
        /// Field defaults mirror the style's reset values, except the back color, which starts as
        /// an empty name.
        /// </summary>
        private char[] text = Defaults.OpenBrackets;
        private char[] placeholder = Defaults.CloseBrackets;
        private PenStyle fillStyle;
        private string foreColorName = Defaults.TextColor.Name;
        private string backColorName = string.Empty;
        private FontStyle fontStyle = Defaults.BoldStyle;
        private bool highlighted;
        private TextStyleModel owner = null;

        #endregion Variables

        #region Construction
        /// <summary>
        /// Creates an empty instance
        /// </summary>
        public StyleSnapshot()
        {
        }

        /// <summary>
        /// Creates an instance for the specified style.
        /// The style is held but not copied.
        /// </summary>
        public StyleSnapshot(TextStyleModel synColor) : this()
        {
            // While owner is null, every property reads and writes only its backing field; once
            // set, reads go to the style and writes go to both.
            owner = synColor;
        }
        #endregion Construction

        #region Methods

        /// <summary>
        /// Saves the properties of the style.
        /// </summary>
        public virtual void LoadFromOwner()
        {
            // Without an owner there is nothing to read, so the stored values stay as they are.
            if (owner == null)
                return ;
            text = Text;
            placeholder = Placeholder;
            fillStyle = FillStyle;
            foreColorName = ForeColorName;
            backColorName = BackColorName;
            fontStyle = FontStyle;
            highlighted = Highlighted;
        }

        /// <summary>
        /// Sets the properties from the class into the style.
        /// </summary>
        public virtual void AttachTo(TextStyleModel style)
        {
            // Attaching first makes each assignment below forward to this style as well as to the
            // fields.
            owner = style;
            Text = text;
            Placeholder = placeholder;
            FillStyle = fillStyle;
            ForeColorName = foreColorName;
            BackColorName = backColorName;
            FontStyle = fontStyle;
            Highlighted = highlighted;
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets/sets the opening brackets.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public char[] Text
        {
            get
            {
                if (owner == null)
                    // If no style is attached, this class is meant to be an independent storage
                    return text;
                return owner.Text();
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                text = value;
                if (owner != null)
                    owner.Text(value);
            }
        }

        /// <summary>
        /// Gets/sets the closing brackets.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public char[] Placeholder
        {
            get
            {
                if (owner == null)
                    // If no style is attached, this class is meant to be an independent storage
                    return placeholder;
                return owner.Placeholder();
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                placeholder = value;
                if (owner != null)
                    owner.Placeholder(value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public PenStyle FillStyle
        {
            get
            {
                if (owner == null)
                    // If no style is attached, this class is meant to be an independent storage
                    return fillStyle;
                return owner.FillStyle();
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                fillStyle = value;
                if (owner != null)
                    owner.FillStyle(value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string ForeColorName
        {
            get
            {
                if (owner == null)
                    // If no style is attached, this class is meant to be an independent storage
                    return foreColorName;
                // The color is stored as text through ColorText and parsed back when written.
                return ColorText.ColorToText(owner.ForeColor());
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                foreColorName = value;
                if (owner != null)
                    owner.ForeColor(ColorText.ParseColor(value));
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public string BackColorName
        {
            get
            {
                if (owner == null)
                    // If no style is attached, this class is meant to be an independent storage
                    return backColorName;
                return ColorText.ColorToText(owner.BackColor());
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                backColorName = value;
                // The name is stored as given and parsed only when an owner is attached.
                if (owner != null)
                    owner.BackColor(ColorText.ParseColor(value));
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public FontStyle FontStyle
        {
            get
            {
                if (owner == null)
                    // If no style is attached, this class is meant to be an independent storage
                    return fontStyle;
                return owner.FontStyle();
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                fontStyle = value;
                if (owner != null)
                    owner.FontStyle(value);
            }
        }

        [System.Runtime.CompilerServices.SpecialName]
        public bool Highlighted
        {
            get
            {
                if (owner == null)
                    // If no style is attached, this class is meant to be an independent storage
                    return highlighted;
                return owner.IsHighlighted();
            }
            [System.Runtime.CompilerServices.SpecialName]
            set
            {
                highlighted = value;
                if (owner != null)
                    owner.IsHighlighted(value);
            }
        }
        #endregion Properties
    }
}
