using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Devart.Diagram
{
    /// <summary>
    /// A controller whose shape is a panel that holds child shapes of its own (the query profiler's
    /// operation box: the panel, its icon and markers). The stand-in's Controller already lets a
    /// shape hold children, so it adds nothing to it.
    /// </summary>
    public class TransParentController : Controller
    {
        public TransParentController(ControllerService controllerService, IModel model)
            : base(controllerService, model)
        {
        }
    }

    /// <summary>Moves a comment away from its holder by an offset (handlers of it are taken off where comments stay put).</summary>
    public class CommentMoveCommand : Command
    {
        public PointD Offset { get; set; }
    }

    /// <summary>The frame drawn round a selected shape: the engine's frame response.</summary>
    public class SelectionResponse : FrameResponse
    {
        public SelectionResponse(ViewService service, Response response, Controller controller)
            : base(service, response, controller)
        {
        }
    }

    /// <summary>
    /// A focus frame set off from its shape: Offset moves each side in (negative: out) and
    /// RoundRadius rounds the corners (0: square). The query profiler frames an operation box 6
    /// pixels outside it with square corners.
    /// </summary>
    public class OffsetFocusResponse : RoundRectFocusResponse
    {
        public OffsetFocusResponse(ViewService service, Controller controller) : base(service, controller) { }

        public Dimension Offset { get; set; } = new Dimension(-2);

        public Dimension RoundRadius { get; set; } = new Dimension(8);

        public override void Paint(GdiCanvas canvas)
        {
            var r = WorldBounds;
            float inset = (float)Offset.ToPixels();
            var frame = new RectangleF((float)r.Left + inset, (float)r.Top + inset, (float)r.Width - 2 * inset, (float)r.Height - 2 * inset);
            if (frame.Width <= 0 || frame.Height <= 0)
                return;
            float d = Math.Min((float)RoundRadius.ToPixels(), Math.Min(frame.Width, frame.Height));
            using (var pen = new Pen(viewService.Palette.SelectionColor) { DashStyle = DashStyle.Dot })
            using (var path = new GraphicsPath())
            {
                if (d <= 0)
                    path.AddRectangle(frame);
                else
                {
                    path.AddArc(frame.X, frame.Y, d, d, 180, 90);
                    path.AddArc(frame.Right - d, frame.Y, d, d, 270, 90);
                    path.AddArc(frame.Right - d, frame.Bottom - d, d, d, 0, 90);
                    path.AddArc(frame.X, frame.Bottom - d, d, d, 90, 90);
                    path.CloseFigure();
                }
                canvas.UsedGraphics.DrawPath(pen, path);
            }
        }
    }
}
