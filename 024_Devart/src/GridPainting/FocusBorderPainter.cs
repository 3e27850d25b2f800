/*
 * Draws an outline rectangle around a grid cell's bounds in a fixed static colour. All callers
 * share one instance created lazily by GetInstance. The static constructor validates the license
 * before the type can be used.
 */
using System.ComponentModel;
using System.Drawing;

using Devart.SytaTor.Integration.Interfaces;

namespace GridPainting
{
    [LicenseProvider(typeof(ProductLicenseProvider))]
    internal class FocusBorderPainter : GridCellPainter
    {
        private static Color TooltipBackColor = Color.FromArgb(255, 201, 14);
        // Fields...
        private static FocusBorderPainter _instance;

        static FocusBorderPainter()
        {
            LicenseManager.Validate(typeof(FocusBorderPainter));
        }

        // Constructors...
        protected FocusBorderPainter() { }

        /// <summary>
        /// The instance is created on the first call and the same object is returned afterwards.
        /// The protected constructor limits construction to this class and derived types.
        /// </summary>
        public static FocusBorderPainter GetInstance()
        {
            if (_instance == null)
            {
                _instance = new FocusBorderPainter();
            }

            return _instance;
        }
        public void DrawCellBorder(Graphics graphics, string text, IGridColumn column, GridCellStyle cellStyle, Font font, Rectangle bounds)
        {
            // The pen is disposed after each call. Only graphics and bounds affect the drawing,
            // and the text, column, style and font arguments are not read.
            using (Pen pen = new Pen(TooltipBackColor))
            {
                graphics.DrawRectangle(pen, bounds);
            }
        }
    }
}
