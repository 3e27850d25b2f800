// Stand-in for the Devart.Diagram engine's image export: the diagram's work area drawn at full size on a white picture and saved in the format of the chosen file filter.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Devart.Diagram
{
    public class ImageExportService
    {
        private static readonly string[] Filters = { "PNG Image (*.png)|*.png", "JPEG Image (*.jpg)|*.jpg", "Bitmap Image (*.bmp)|*.bmp", "GIF Image (*.gif)|*.gif" };
        private static readonly ImageFormat[] Formats = { ImageFormat.Png, ImageFormat.Jpeg, ImageFormat.Bmp, ImageFormat.Gif };
        private readonly Diagram diagram;

        public ImageExportService(Diagram diagram) { this.diagram = diagram; }

        /// <summary>The file dialog filters, in the order Export's filter index (from 1) counts them.</summary>
        public string[] GetFileExportFilters()
        {
            return (string[])Filters.Clone();
        }

        /// <summary>Writes the picture of the work area to the stream in the format of the filter (from 1).</summary>
        public void Export(int filterIndex, Stream stream)
        {
            if (filterIndex < 1 || filterIndex > Formats.Length)
                throw new ArgumentOutOfRangeException(nameof(filterIndex));
            var area = diagram.ControllerService.RootController?.WorkArea ?? RectangleD.Empty;
            if (area.IsEmpty)
                throw new InvalidOperationException("The diagram is empty.");
            using (var bitmap = new Bitmap((int)Math.Ceiling(area.Width), (int)Math.Ceiling(area.Height)))
            {
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    diagram.ViewService.DrawService.DiagramControl.PaintDiagram(g, area.Location, 1);
                }
                bitmap.Save(stream, Formats[filterIndex - 1]);
            }
        }
    }
}
