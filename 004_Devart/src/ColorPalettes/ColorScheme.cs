/*
 * Holds a fixed set of six colors for the background, text, border, selection, column separators
 * and grid. The constructor is the only place they are set, and each is read back unchanged: the
 * background through a property and the other five through Get methods.
 */
namespace ColorPalettes
{
    using System.Drawing;

    internal class ColorScheme
    {
        private readonly Color backgroundColor;

        private readonly Color foreColor;

        private readonly Color borderColor;

        private readonly Color selectionColor;

        private readonly Color columnSeparatorColor;

        private readonly Color gridColor;

        /// <summary>
        /// Arguments are stored exactly as given, with no checks, so Color.Empty or any other value
        /// is handed back to callers as is.
        /// </summary>
        public ColorScheme(Color backgroundColor, Color foreColor, Color borderColor, Color selectionColor, Color columnSeparatorColor, Color gridColor)
        {
            this.backgroundColor = backgroundColor;
            this.foreColor = foreColor;
            this.borderColor = borderColor;
            this.selectionColor = selectionColor;
            this.columnSeparatorColor = columnSeparatorColor;
            this.gridColor = gridColor;
        }

        public Color BackgroundColor
        {
            get
            {
                return this.backgroundColor;
            }
        }

        public Color GetForeColor()
        {
            return this.foreColor;
        }

        public Color GetBorderColor()
        {
            return this.borderColor;
        }

        public Color GetSelectionColor()
        {
            return this.selectionColor;
        }

        public Color GetColumnSeparatorColor()
        {
            return this.columnSeparatorColor;
        }

        public Color GetGridColor()
        {
            return this.gridColor;
        }
    }
}
