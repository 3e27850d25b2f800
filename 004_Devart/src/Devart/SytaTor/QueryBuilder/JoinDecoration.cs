/*
 * Draws the marker on a join link: a diamond whose outline and fill depend on the join type. Full
 * joins get a square around the diamond, left and right (outer) joins get the matching half of it,
 * and other types get the plain diamond. CreateDecoration returns the outline to the base class
 * and caches a separate fill path. DrawAtPoint fills and strokes moved and rotated copies of both
 * at the link end.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;
using Devart.SytaTor.LanguageService.StatementExpressions;

namespace Devart.SytaTor.QueryBuilder
{
   public class JoinDecoration : PathDecoration
   {
      private JoinType joinType;
      private GraphicsPath fillPath;

      public JoinDecoration(ViewService viewService, JoinType joinType) : base(viewService)
      {
         this.joinType = joinType;
         Size = new SizeD(16, 16, MeasurementUnits.PixelUnit);
      }

      public JoinType JoinType => joinType;

      /// <summary>
      /// Returns the four corners of the decoration's box, centred on the origin, after the same
      /// move and rotation used for drawing. At the default 16 by 16 pixel size the corners start
      /// at (±8, ±8).
      /// </summary>
      public override PointF[] GetBoundaryPoints(PointF point, float angle)
      {
         SizeF size = Size.ToSizeF(MeasureConverter);
         float halfWidth = size.Width / 2f;
         float halfHeight = size.Height / 2f;
         Matrix matrix = GetTransformMatrix(point, angle);
         PointF[] corners = new PointF[]
         {
            new PointF(-halfWidth, -halfHeight),
            new PointF(-halfWidth, halfHeight),
            new PointF(halfWidth, -halfHeight),
            new PointF(halfWidth, halfHeight)
         };
         matrix.TransformPoints(corners);
         return corners;
      }

      public override void DrawAtPoint(ICanvas canvas, PointF point, float angle)
      {
         Graphics graphics = canvas.UsedGraphics;
         SmoothingMode oldMode = graphics.SmoothingMode;
         graphics.SmoothingMode = SmoothingMode.AntiAlias;
         Matrix matrix = GetTransformMatrix(point, angle);

         GraphicsPath path;
         if (Brush != null)
         {
            // Transform changes a path in place, so a clone is transformed and then disposed. The
            // cached fillPath stays in local coordinates for the next draw.
            path = (GraphicsPath)fillPath.Clone();
            path.Transform(matrix);
            graphics.FillPath(Brush, path);
            path.Dispose();
         }

         if (Pen != null && Decoration != null)
         {
            path = (GraphicsPath)Decoration.Clone();
            path.Transform(matrix);
            DrawHelper.SafeDrawPath(graphics, Pen, path);
            path.Dispose();
         }

         // Restores the caller's smoothing mode so that anti-aliasing does not carry over to later
         // drawing on the shared Graphics.
         graphics.SmoothingMode = oldMode;
      }

      protected override GraphicsPath CreateDecoration()
      {
         // For join types without a separate fill, fillPath is the outline itself, the same object
         // held in Decoration. It is disposed only when it is a separate path.
         if (fillPath != null && fillPath != Decoration)
            fillPath.Dispose();

         SizeF size = Size.ToSizeF(MeasureConverter);
         float halfWidth = size.Width / 2f;
         float halfHeight = size.Height / 2f;

         // A diamond through the midpoints of the box edges. At 16 by 16 pixels it runs (0,8),
         // (8,0), (0,-8), (-8,0) and back to (0,8).
         GraphicsPath outline = new GraphicsPath();
         outline.AddLines(new PointF[]
         {
            new PointF(0f, halfHeight),
            new PointF(halfWidth, 0f),
            new PointF(0f, -halfHeight),
            new PointF(-halfWidth, 0f),
            new PointF(0f, halfHeight),
            new PointF(0f, halfHeight),
            new PointF(halfWidth, 0f),
            new PointF(0f, halfHeight)
         });

         bool isFull = joinType == JoinType.Full;
         bool isLeft = joinType == JoinType.Left || joinType == JoinType.LeftOuter;
         bool isRight = joinType == JoinType.Right || joinType == JoinType.RightOuter;

         // Inner joins and any other types get no extra shape: the diamond serves as both the
         // stroke and the fill.
         if (!isFull && !isLeft && !isRight)
         {
            fillPath = outline;
            return outline;
         }

         fillPath = new GraphicsPath();
         // Full join: the outline gains the bounding square, and the fill covers that whole
         // square, from (-8,-8) to (8,8) at the default size.
         if (isFull)
         {
            outline.AddLines(new PointF[]
            {
               new PointF(halfWidth, halfHeight),
               new PointF(halfWidth, -halfHeight),
               new PointF(-halfWidth, -halfHeight),
               new PointF(-halfWidth, halfHeight),
               new PointF(0f, halfHeight)
            });
            fillPath.AddLines(new PointF[]
            {
               new PointF(-halfWidth, -halfHeight),
               new PointF(-halfWidth, halfHeight),
               new PointF(halfWidth, halfHeight),
               new PointF(halfWidth, -halfHeight),
               new PointF(-halfWidth, -halfHeight)
            });
         }
         else if (isLeft)
         {
            // Left join: the outline adds the left half of the square. The fill covers that half
            // plus the right half of the diamond, running (8,0), (0,-8), (-8,-8), (-8,8), (0,8) at
            // the default size.
            outline.AddLines(new PointF[]
            {
               new PointF(-halfWidth, halfHeight),
               new PointF(-halfWidth, -halfHeight),
               new PointF(0f, -halfHeight)
            });
            fillPath.AddLines(new PointF[]
            {
               new PointF(halfWidth, 0f),
               new PointF(0f, -halfHeight),
               new PointF(-halfWidth, -halfHeight),
               new PointF(-halfWidth, halfHeight),
               new PointF(0f, halfHeight),
               new PointF(halfWidth, 0f)
            });
         }
         else
         {
            // Mirrors the left case for right joins: the square's edges are on the right, and the
            // fill spans the right half of the square plus the left half of the diamond.
            outline.AddLines(new PointF[]
            {
               new PointF(halfWidth, halfHeight),
               new PointF(halfWidth, -halfHeight),
               new PointF(0f, -halfHeight)
            });
            fillPath.AddLines(new PointF[]
            {
               new PointF(-halfWidth, 0f),
               new PointF(0f, -halfHeight),
               new PointF(halfWidth, -halfHeight),
               new PointF(halfWidth, halfHeight),
               new PointF(0f, halfHeight),
               new PointF(-halfWidth, 0f)
            });
         }

         return outline;
      }
   }
}
