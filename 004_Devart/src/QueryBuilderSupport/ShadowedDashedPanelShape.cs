using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;
using Devart.SytaTor.Diagram.Shapes;

namespace QueryBuilderSupport;

internal class ShadowedDashedPanelShape : DashedBorderPanelShape
{
	private PointF shadowLocation;

	private RectangleF shadowRect;

	private GraphicsPath shadowPath;

	public override RectangleF DrawBounds
	{
		get
		{
			if (HasShadow() || shadowRect.IsEmpty || !base.HasShadow())
			{
				return base.DrawBounds;
			}
			// Grows the bounds by the shadow offset so that repaint covers the shadow as well.
			return RectangleFHelper.Extend(base.DrawBounds, viewService.Options.ViewOptions.ShadowOffset.ToPointF(((Shape)this).MeasureConverter));
		}
	}

	public ShadowedDashedPanelShape(ViewService c, Controller e)
		: this(c, default(Response), e)
	{
	}

	public ShadowedDashedPanelShape(ViewService c, Response e, Controller f)
		: base(c, e, f)
	{
	}

	public RectangleF ShadowBounds
	{
		get
		{
			return new RectangleF(shadowLocation, shadowRect.Size);
		}
		set
		{
			// This skips the update and repaint when neither location nor size changed.
			if (shadowLocation != value.Location || !(shadowRect.Size == value.Size))
			{
				((Model)this).BeginUpdate();
				try
				{
					shadowLocation = value.Location;
					// shadowLocation keeps the value as given. shadowRect is converted to parent
					// coordinates for drawing.
					PointD e = new PointD(value.Location, viewService.MeasureConverter.ToUnit);
					this.ToParentPoint(ref e);
					shadowRect.Size = value.Size;
					shadowRect.Location = e.ToPointF(viewService.MeasureConverter);
					UpdateShadowPath();
				}
				finally
				{
					((Model)this).EndUpdate();
				}
			}
		}
	}

	public override void Paint(ICanvas c)
	{
		base.Paint(c);
		if (shadowPath != null && base.HasShadow())
		{
			DrawUtils.DrawShadow(viewService, c.UsedGraphics, shadowPath);
		}
	}

	protected override bool HasShadow()
	{
		return shadowRect.IsEmpty && base.HasShadow();
	}

	protected override void CheckBounds()
	{
		base.CheckBounds();
		UpdateShadowPath();
	}

	protected override void OnLocationChanged(PointD c)
	{
		base.OnLocationChanged(c);
		if (shadowPath != null)
		{
			// Shifts the cached path and rectangle by the move delta instead of rebuilding them.
			PointF pointF = (((Shape)this).Location - c).ToPointF(((Shape)this).MeasureConverter);
			using (Matrix matrix = new Matrix(1f, 0f, 0f, 1f, pointF.X, pointF.Y))
			{
				shadowPath.Transform(matrix);
			}
			shadowRect.Offset(pointF);
		}
	}

	private void UpdateShadowPath()
	{
		if (shadowPath != null)
		{
			// The old GDI+ path is disposed before it is replaced.
			shadowPath.Dispose();
		}
		// An empty shadow rectangle leaves the path null, so Paint draws no shadow.
		shadowPath = ((!shadowRect.IsEmpty) ? ViewUtils.GetRoundRect(shadowRect, ((RoundedRectangleShape)this).RoundRadius.ToFloat(viewService.MeasureConverter)) : null);
	}
}
