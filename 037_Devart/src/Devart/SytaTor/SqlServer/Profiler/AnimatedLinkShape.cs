/*
 * Makes a diagram link's dashes appear to move. A WinForms timer invalidates the shape every 125
 * ms. While State is Animating, each resulting Paint shifts the pen's dash pattern before the base
 * class draws. The pattern is built once, on the first paint that has bend points, and is sized
 * from the route's length. StopAnimation replaces the dashed pen with the skin's plain link pen.
 * Disposing the diagram control disposes the shape, which unhooks that handler and releases the
 * timer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Devart.Diagram;

namespace Devart.SytaTor.SqlServer.Profiler
{
	internal class AnimatedLinkShape : LinkShape, IDisposable
	{
		/// <summary>
		/// Ticks only request a repaint, and Paint makes every dash change, so the visible speed
		/// depends on both the interval and speed.
		/// </summary>
		private Timer timer;
		/// <summary>
		/// Amount subtracted from one dash-pattern entry on each animated paint.
		/// </summary>
		private const float speed = 0.3f;
		private int dashWidth = 1;
		private int dashSpace = 1;
		private float[] dashPattern;
		private Nullable<double> outPointX;

		public AnimatedLinkShape(ViewService service, Controller controller)
			: base(service, controller)
		{
			this.timer = new Timer();
			this.timer.Interval = 125;
			this.timer.Tick += timer_Tick;
			this.DrawService.DiagramControl.Disposed += DiagramControl_Disposed;
		}

		public AnimatedLinkStates State 
		{ 
			get; 
			private set; 
		}

		#region Base shape overriding members

		/// <summary>
		/// Until bend points exist, no pattern is set and the base pen draws unchanged. After that,
		/// the pattern shifts only while Animating, so Stopped or Unstarted links keep a still
		/// pattern.
		/// </summary>
		public override void Paint(GdiCanvas canvas)
		{
			if (this.dashPattern == null)
			{
				if (base.BendPoints != null)
				{
					this.InitializeDashPattern();
					this.Pen.DashPattern = this.dashPattern;
					this.Pen.DashCap = DashCap.Round;
				}
			}
			else if (this.State == AnimatedLinkStates.Animating)
			{
				this.UpdateDashPattern();
				this.Pen.DashPattern = this.dashPattern;
			}
			base.Paint(canvas);
		}

		#endregion

		#region Other members

		public void Dispose()
		{
			this.DrawService.DiagramControl.Disposed -= this.DiagramControl_Disposed;
			this.timer.Dispose();
		}

		/// <summary>
		/// A repeated call while Animating does nothing.
		/// </summary>
		public void StartAnimation()
		{
			if (this.State == AnimatedLinkStates.Animating)
			{
				return;
			}
			this.State = AnimatedLinkStates.Animating;
			this.timer.Enabled = true;
		}

		/// <summary>
		/// Animating and Unstarted both end in Stopped, with the skin's link pen at the current
		/// width converted to int. A link that is already Stopped is left alone.
		/// </summary>
		public void StopAnimation()
		{
			if (this.State == AnimatedLinkStates.Animating)
			{
				this.timer.Enabled = false;
				this.State = AnimatedLinkStates.Stopped;
				ProfilerSkin skin = ((ServiceProviderBase)viewService).GetService<ProfilerSkin>();
				this.Pen = skin.GetLinkPen(Convert.ToInt32(Pen.Width));
				return;
			}
			if (this.State == AnimatedLinkStates.Unstarted)
			{
				this.State = AnimatedLinkStates.Stopped;
				ProfilerSkin skin = ((ServiceProviderBase)viewService).GetService<ProfilerSkin>();
				this.Pen = skin.GetLinkPen(Convert.ToInt32(Pen.Width));
			}
		}

		/// <summary>
		/// Shrinks entry 1 by speed until the result would drop below zero, then shrinks entry 3
		/// the same way, then resets both. Starting from all ones, entry 1 goes 0.7, 0.4, 0.1, then
		/// entry 3 goes 0.7, 0.4, 0.1, and the seventh call sets both back to 1.
		/// </summary>
		private void UpdateDashPattern()
		{
			float spaceVal = dashPattern[1];
			float whiteVal = dashPattern[3];
			//	speed - pattern offset.
			float newVal = spaceVal - speed;
			if (newVal < 0)
			{
				//	offset for whiteVal
				float newVal2 = whiteVal - speed;
				if (newVal2 < 0)
				{
					this.dashPattern[1] = this.dashWidth;
					this.dashPattern[3] = this.dashSpace;
					return;
				}
				else
				{
					this.dashPattern[3] = newVal2;
					return;
				}
			}
			this.dashPattern[1] = newVal;
		}

		/// <summary>
		/// GDI+ dash entries are multiples of the pen width, so each dash-space pair adds
		/// (dashWidth + dashSpace) * penWidth. Pairs are added until the pattern passes the route
		/// length and has at least four entries, which UpdateDashPattern's index 3 needs. With pen
		/// width 2 and length 10, the covered length goes 4, 8, 12, giving six entries.
		/// </summary>
		private void InitializeDashPattern()
		{
			var penWidth = base.Pen.Width;
			var pattern = new List<float>();
			pattern.Add(this.dashWidth);
			pattern.Add(this.dashSpace);
			var lineLength = ComputeLineLength();
			var patternLength = dashWidth * penWidth + dashSpace * penWidth;
			while (patternLength <= lineLength || pattern.Count < 4)
			{
				pattern.Add(dashWidth);
				pattern.Add(dashSpace);
				patternLength += dashWidth * penWidth + dashSpace * penWidth;
			}
			this.dashPattern = pattern.ToArray();
		}

		/// <summary>
		/// Walks the out point, the bend points and the in point in order. For each point it adds
		/// the horizontal distance to the first later point with the same Y, or else the vertical
		/// distance to the first later point with the same X. Out (0,0), bend (0,50) and in
		/// (100,50) give 50 + 100, plus the fixed 3.
		/// </summary>
		private double ComputeLineLength()
		{
			var points = new List<PointD>();
			points.Add(OutPoint);
			for (int i = 0; i < BendPoints.Length; i++)
			{
				points.Add(BendPoints[i]);
			}
			points.Add(InPoint);

			var lineLength = 0d;
			for (int i = 0; i < points.Count; i++)
			{
				var pointY = points[i].Y;
				bool found = false;
				for (int j = i + 1; j < points.Count; j++)
				{
					if (points[j].Y == pointY)
					{
						lineLength += Math.Abs(points[j].X.Value - points[i].X.Value);
						found = true;
						break;
					}
				}
				if (!found)
				{
					var pointX = points[i].X;
					for (int j = i + 1; j < points.Count; j++)
					{
						if (points[j].X == pointX)
						{
							lineLength += Math.Abs(points[j].Y.Value - points[i].Y.Value);
							break;
						}
					}
				}
			}
			return lineLength + dashWidth + dashSpace + 1;
		}

		#endregion

		#region Event handlers

		private void timer_Tick(object sender, EventArgs e)
		{
			base.DrawService.InvalidateShape(this);
		}

		/// <summary>
		/// Ties the timer's lifetime to the diagram control.
		/// </summary>
		private void DiagramControl_Disposed(object sender, EventArgs e)
		{
			this.Dispose();
		}

		#endregion
	}
}
