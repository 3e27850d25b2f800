using System.Drawing;
using System.Drawing.Drawing2D;
using Devart.Diagram;

namespace QueryBuilderSupport;

/// <summary>
/// Label with a rounded background. The fill, the border and the clip share one rounded outline.
/// </summary>
internal class RoundedLabelShape : LabelShape
{
	private Dimension cornerRadius;

	private Region clipRegion;

	private GraphicsPath roundPath;

	public Dimension CornerRadius
	{
		get
		{
			return cornerRadius;
		}
		set
		{
			((Model)this).BeginUpdate();
			try
			{
				cornerRadius = value;
				UpdateRegions();
			}
			finally
			{
				((Model)this).EndUpdate();
			}
		}
	}

	protected GraphicsPath RoundPath
	{
		get
		{
			return roundPath;
		}
		private set
		{
			roundPath = value;
		}
	}

	public RoundedLabelShape(ViewService c, Controller e)
		: base(c, e)
	{
		// The default corner radius is 2 pixels.
		cornerRadius = new Dimension(2.0, MeasurementUnits.PixelUnit);
		UpdateRegions();
	}

	public override Region GetClipRegion()
	{
		return clipRegion;
	}

	protected override void OnLocationChanged(PointD c)
	{
		base.OnLocationChanged(c);
		PointF pointF = (((Shape)this).Location - c).ToPointF(((Shape)this).MeasureConverter);
		// Moves the cached outline by the location delta, where a size change rebuilds it.
		using (Matrix matrix = new Matrix(1f, 0f, 0f, 1f, pointF.X, pointF.Y))
		{
			RoundPath.Transform(matrix);
		}
	}

	protected override void OnSizeChanged(SizeD c)
	{
		base.OnSizeChanged(c);
		UpdateRegions();
	}

	public override void Paint(ICanvas c)
	{
		base.Paint(c);
		Response state = ((Shape)this).State;
		// The unsigned compare matches states 4 and 5 in one test, so text is drawn for states 0,
		// 4 and 5.
		if (state == 0 || (uint)(state - 4) <= 1u)
		{
			DrawHelper.SafeDrawString(viewService, c, ((LabelShape)this).Text, ((LabelShape)this).Font, viewService.Palette.GetSolidBrush(((LabelShape)this).ForeColor), ((RectangleShape)this).SelectBounds, GetStringFormat());
		}
	}

	protected override void InternalPaint(ICanvas c, Brush e, Pen f)
	{
		// Graphics state is saved and restored so the anti-alias settings do not leak into later
		// shapes.
		GraphicsState state = c.UsedGraphics.Save();
		try
		{
			c.UsedGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			c.UsedGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			c.UsedGraphics.CompositingQuality = CompositingQuality.HighQuality;
			if (e != null)
			{
				c.UsedGraphics.FillPath(e, RoundPath);
			}
			if (f != null)
			{
				DrawHelper.SafeDrawPath(c, f, RoundPath);
			}
		}
		finally
		{
			c.UsedGraphics.Restore(state);
		}
	}

	private void BuildRoundPath(RectangleF c, float e)
	{
		RoundPath?.Dispose();
		RoundPath = ViewUtils.GetRoundRect(c, e);
	}

	/// <summary>
	/// Rebuilds the outline and the clip region. This must run after any change to the radius, the
	/// size or the pen.
	/// </summary>
	private void UpdateRegions()
	{
		float num = cornerRadius.ToFloat(((Shape)this).MeasureConverter);
		BuildRoundPath(((RectangleShape)this).SelectBounds, num);
		Pen pen = ((LabelShape)this).Pen;
		if (pen != null)
		{
			switch (pen.Alignment)
			{
			case PenAlignment.Center:
				num -= pen.Width / 2f;
				break;
			case PenAlignment.Inset:
				num -= pen.Width;
				break;
			}
		}
		clipRegion?.Dispose();
		using (GraphicsPath clipPath = ViewUtils.GetRoundRect(((RectangleBase)this).ClientArea, num))
		{
			clipRegion = new Region(clipPath);
		}
	}

	private StringFormat GetStringFormat()
	{
		return viewService.FontHelper.GetStringFormat(((LabelShape)this).Multiline, ((LabelShape)this).EnableEllipsis, ((LabelShape)this).TextAlign, ((LabelShape)this).LineAlign);
	}
}
