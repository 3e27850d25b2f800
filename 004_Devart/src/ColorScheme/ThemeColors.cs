/*
 * Stores six colors, fixed at construction and never changed afterwards. The background is exposed
 * as a property and the other five through getter methods. Each getter returns one field whose
 * name differs from the getter's name: GetForegroundColor returns konstExpressionColor,
 * GetBorderColor returns markedConstExpressionColor, GetSelectionColor returns
 * objectExpressionColor, GetHoverColor returns markedExpressionColor, and GetAccentColor returns
 * markedObjectExpressionColor.
 */
using System.Drawing;

namespace ColorScheme
{
	internal class ThemeColors
	{
        #region Fields

        private readonly Color backgroundColor;
        private readonly Color konstExpressionColor;
        private readonly Color markedConstExpressionColor;
        private readonly Color objectExpressionColor;
        private readonly Color markedExpressionColor;
        private readonly Color markedObjectExpressionColor;
        #endregion

        #region Constructors

        /// <summary>
        /// Arguments are stored by position, so callers must pass them in this exact order because
        /// all six have the same type and a swap would compile silently.
        /// </summary>
        public ThemeColors(Color backgroundColor, Color konstExpressionColor, Color markedConstExpressionColor, Color objectExpressionColor, Color markedExpressionColor, Color markedObjectExpressionColor)
		{
			this.backgroundColor = backgroundColor;
			this.konstExpressionColor = konstExpressionColor;
			this.markedConstExpressionColor = markedConstExpressionColor;
			this.objectExpressionColor = objectExpressionColor;
			this.markedExpressionColor = markedExpressionColor;
			this.markedObjectExpressionColor = markedObjectExpressionColor;
        }

        #endregion

        #region Properties

        public Color BackgroundColor
		{
			get
			{
				return this.backgroundColor;
			}
		}

		#endregion

        #region Methods

        /// <summary>
        /// Returns konstExpressionColor, not a field named for the foreground.
        /// </summary>
        public Color GetForegroundColor()
		{
			return this.konstExpressionColor;
		}

        public Color GetBorderColor()
		{
			return this.markedConstExpressionColor;
		}

        public Color GetSelectionColor()
		{
			return this.objectExpressionColor;
		}

        public Color GetHoverColor()
		{
			return this.markedExpressionColor;
		}

        public Color GetAccentColor()
		{
			return this.markedObjectExpressionColor;
		}

		#endregion
	}
}
