/*
 * Lets a dashed-border panel draw its shadow around a separately set rectangle instead of its own
 * outline. Setting ShadowBounds converts the location to parent coordinates and rebuilds a rounded
 * shadow path. Paint draws that path after the panel, and HasShadow reports false while custom
 * bounds are set. CheckBounds rebuilds the path, and OnLocationChanged moves it along with the
 * panel.
 */
using Devart.Diagram;
using Devart.Diagram.Text;
using System.Drawing.Drawing2D;
using System.Drawing;

namespace Devart.SytaTor.Diagramming
{
  internal class CustomShadowPanelShape : DashedBorderPanelShape
  {
    /// <summary>
    /// The location exactly as last passed to ShadowBounds; moving the panel does not change it.
    /// </summary>
    private PointF locationCore;
    /// <summary>
    /// The shadow rectangle in parent coordinates; an empty value means there is no custom shadow.
    /// </summary>
    private RectangleF ShadowBoundsCore;
    /// <summary>
    /// The rounded path built from ShadowBoundsCore; it is null while that rectangle is empty.
    /// </summary>
    private GraphicsPath shadowPath;

    public CustomShadowPanelShape(ViewService viewService, Controller controller)
      : this(viewService, Response.None, controller)
    {
    }

    public CustomShadowPanelShape(ViewService viewService, Response response, Controller controller)
      : base(viewService, response, controller)
    {
    }

    public override RectangleF DrawBounds
    {
      get
      {
        // When a custom shadow is active, base.DrawBounds is widened by the view's shadow offset.
        if (HasShadow() == false && !ShadowBoundsCore.IsEmpty && base.HasShadow())
        {
          return RectangleFHelper.Extend(base.DrawBounds,
                                         viewService.Options.ViewOptions.ShadowOffset.ToPointF(
                                           MeasureConverter));
        }
        return base.DrawBounds;
      }
    }

    public RectangleF ShadowBounds
    {
      get
      {
        return new RectangleF(locationCore, ShadowBoundsCore.Size);
      }
      set
      {
        // Only a real change starts an update, so assigning the same rectangle again does nothing.
        if (locationCore != value.Location ||
            ShadowBoundsCore.Size != value.Size)
        {
          BeginUpdate();
          try
          {
            locationCore = value.Location;
            // The location is wrapped in the view's unit, mapped to parent coordinates, and
            // converted back to floats for storage.
            var point = new PointD(value.Location, viewService.MeasureConverter.ToUnit);
            ToParentPoint(ref point);
            ShadowBoundsCore.Size = value.Size;
            ShadowBoundsCore.Location = point.ToPointF(viewService.MeasureConverter);
            ProcessShadowBorder();
          }
          finally
          {
            EndUpdate();
          }
        }
      }
    }

    public override void Paint(GdiCanvas canvas)
    {
      base.Paint(canvas);
      if (shadowPath != null)
      {
        // base.HasShadow skips the override below, so the custom path is drawn whenever the panel
        // has a shadow enabled at all.
        if (base.HasShadow())
          DrawUtils.DrawShadow(viewService, canvas.UsedGraphics, shadowPath);
      }
    }

    protected override bool HasShadow()
    {
      // Reports a shadow only when there are no custom bounds, so an active custom shadow turns
      // off the inherited one.
      return ShadowBoundsCore.IsEmpty && base.HasShadow();
    }

    protected override void CheckBounds()
    {
      base.CheckBounds();
      ProcessShadowBorder();
    }

    protected override void OnLocationChanged(PointD oldLocation)
    {
      base.OnLocationChanged(oldLocation);
      if (shadowPath != null)
      {
        // A move of (10, 5) shifts both the path and the bounds by (10, 5), so the path does not
        // have to be rebuilt.
        var delta = (Location - oldLocation).ToPointF(MeasureConverter);
        using (var matrix = new Matrix(1, 0, 0, 1, delta.X, delta.Y))
          shadowPath.Transform(matrix);
        ShadowBoundsCore.Offset(delta);
      }
    }

    private void ProcessShadowBorder()
    {
      // GraphicsPath holds GDI+ resources, so the old path is disposed before it is replaced.
      if (shadowPath != null)
        shadowPath.Dispose();
      if (ShadowBoundsCore.IsEmpty)
      {
        shadowPath = null;
        return;
      }
      shadowPath = ViewUtils.GetRoundRect(ShadowBoundsCore, RoundRadius.ToFloat(viewService.MeasureConverter));
    }
  }
}
