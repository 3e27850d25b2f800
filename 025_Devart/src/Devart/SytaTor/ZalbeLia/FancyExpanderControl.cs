/*
 * Draws a tree row's expand/collapse button from a bitmap strip embedded in the assembly,
 * centering one 11-pixel frame in the cell. The frame is chosen by the row's expanded flag. The
 * strip is loaded once, in the static constructor, into an ImageList that all instances share.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Devart.SytaTor.ZalbeLia {
    internal class FancyExpanderControl : TreeExpanderControl {
        private const string ResourceName = @"Controls.TreeTableControl.Images.GroupButtons.bmp";
        private const int ImageSize = 11;
        private const int ExpandedState = 0;
        private const int CollapsedState = 1;

        private static ImageList expanderImages;

        /// <summary>
        /// Runs once before first use. If the manifest resource is not found, the type fails to
        /// initialize and cannot be used.
        /// </summary>
        static FancyExpanderControl() {
            Image buttonsImages = Image.FromStream(Assembly.GetAssembly(typeof(FancyExpanderControl)).GetManifestResourceStream(ResourceName));

            expanderImages = new ImageList();
            expanderImages.ImageSize = new Size(ImageSize, ImageSize);
            // Magenta pixels in the bitmap become transparent, so the cell background shows
            // through around the button.
            expanderImages.TransparentColor = Color.Magenta;
            // AddStrip cuts the bitmap into 11-pixel-wide frames in order. Draw uses frame 0 for
            // an expanded row and frame 1 for a collapsed one.
            expanderImages.Images.AddStrip(buttonsImages);
        }

		public override int MeasureWidth(Graphics g, TreeCellArgs cellArgs) {
            return ImageSize;
        }

        public override void Draw(DrawCellArgs args) {
            Point drawPoint = this.GetDrawPoint(args.ClipRectangle, ImageSize, ImageSize);
            Image expanderImage = expanderImages.Images[args.Row.IsExpanded ? ExpandedState : CollapsedState];
            args.Graphics.DrawImage(expanderImage, drawPoint);
        }
    }
}
