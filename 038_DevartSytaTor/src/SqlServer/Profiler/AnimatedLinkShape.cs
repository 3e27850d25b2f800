/*
 * Draws a diagram link whose dashed line appears to crawl while animation is on. A WinForms timer
 * fires every 125 ms and only invalidates the shape. The motion itself happens in Paint: on each
 * repaint while the state is Animating, it shrinks two gaps of a dash pattern that was built once
 * from the link's routed length. StartAnimation and StopAnimation switch the state and the timer,
 * and stopping swaps the pen for a plain skin pen. The timer is released by Dispose, which also
 * runs when the owning diagram control is disposed, through a subscription made in the
 * constructor.
 */
using System.Windows.Forms;
using Devart.Diagram;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System;

namespace Devart.SytaTor.SqlServer.Profiler
{
    internal class AnimatedLinkShape : LinkShape, IDisposable
    {
        #region Fields
        private Timer timer;
        private AnimatedLinkStates state;
        /// <summary>
        /// Built on the first Paint that sees bend points; once it is non-null it is never rebuilt,
        /// so later changes to the route keep the old pattern.
        /// </summary>
        private float[] dashPattern = null;
        private double? dashPatternLength = null;
        /// <summary>
        /// Amount taken from a gap on each animated repaint; a gap of 1 falls to about 0.1 after
        /// three repaints.
        /// </summary>
        private float dashPatternDelta = 0.3f;
        /// <summary>
        /// Dash and gap sizes in multiples of pen width; gaps are reset to these values at the end
        /// of each animation cycle.
        /// </summary>
        private int firstDashLength = 1;
        private int secondDashLength = 1;
        #endregion


        #region Constructors

        public AnimatedLinkShape(ViewService service, Controller controller)
            : base(service, controller)
        {
            timer = new Timer();
            timer.Interval = 125;
            timer.Tick += new EventHandler(OnTimerTick);

            // Lets the control's disposal call Dispose, so the timer stops together with the
            // control it draws on.
            DrawService.DiagramControl.Disposed += new EventHandler(OnDiagramControlDisposed);
        }
        #endregion


        #region Properties
        public AnimatedLinkStates State
        {
            get
            {
                return state;
            }
            private set
            {
                state = value;
            }
        }
        #endregion


        #region Methods

        public override void Paint(GdiCanvas canvas)
        {
            // The pattern needs bend points because its length comes from the routed path; the
            // paint that builds it does not shift it.
            if (dashPattern == null)
            {
                if (BendPoints != null)
                {
                        InitializeDashPattern();
                        Pen.DashPattern = dashPattern;
                        Pen.DashCap = DashCap.Round;
                }
            }
            else
            {
                // While stopped or never animated, the pen is left untouched, so the plain pen set
                // by StopAnimation keeps its look.
                if (State == AnimatedLinkStates.Animating)
                {
                    ApplyDashPatternOffset();
                    // Assigned on every animated paint, which also puts the dashes back on a pen
                    // replaced by StopAnimation once animation restarts.
                    Pen.DashPattern = dashPattern;

                }
            }
            base.Paint(canvas);
        }

        public void Dispose()
        {
            // Removing a freshly created delegate works because delegates for the same method and
            // target compare equal.
            DrawService.DiagramControl.Disposed -= new EventHandler(OnDiagramControlDisposed);
            timer.Dispose();
        }

        public void StartAnimation()
        {
            // A repeated start is ignored, so the timer is only enabled once.
            if (State == AnimatedLinkStates.Animating)
                return;
            State = AnimatedLinkStates.Animating;
            timer.Enabled = true;
        }

        public void StopAnimation()
        {
            if (State == AnimatedLinkStates.Animating)
            {
                timer.Enabled = false;
                State = AnimatedLinkStates.Stopped;
                // The skin's link pen of the same width (rounded to an int) replaces the dashed
                // pen. dashPattern stays non-null, so Paint will not rebuild it later.
                ProfilerSkin profilerSkin = viewService.GetService<ProfilerSkin>();
                Pen = profilerSkin.GetLinkPen(Convert.ToInt32(Pen.Width));
            }
            else if (State == AnimatedLinkStates.NotAnimated)
            {
                // A link that never animated gets the same skin pen, so it matches links stopped
                // mid-animation.
                State = AnimatedLinkStates.Stopped;
                ProfilerSkin profilerSkin = viewService.GetService<ProfilerSkin>();
                Pen = profilerSkin.GetLinkPen(Convert.ToInt32(Pen.Width));
            }
        }

        #region Private
        /// <summary>
        /// Shrinks the gap at index 1 until that would go negative, then the gap at index 3, then
        /// resets both. Trace: [1] goes 1→0.7→0.4→0.1, then [3] goes 1→0.7→0.4→0.1, and the seventh
        /// call sets both back to 1. Indices 1 and 3 exist because InitializeDashPattern builds at
        /// least four entries.
        /// </summary>
        private void ApplyDashPatternOffset()
        {
            float firstDash = dashPattern[1];
            float secondDash = dashPattern[3];
            float lastDash = firstDash - dashPatternDelta;
            if (lastDash < 0)
            {
                float newSecondDash = secondDash - dashPatternDelta;
                if (newSecondDash < 0)
                {
                    dashPattern[1] = (float)firstDashLength;
                    dashPattern[3] = (float)secondDashLength;
                }
                else
                {
                    dashPattern[3] = newSecondDash;
                }
            }
            else
            {
                dashPattern[1] = lastDash;
            }
        }

        /// <summary>
        /// Appends dash and gap pairs until their total length, scaled by pen width, exceeds the
        /// path length; at least four entries are always produced. Example with width 2 and path
        /// 18: each pair adds 4, the total runs 4, 8, 12, 16, 20, and the loop ends with ten
        /// entries.
        /// </summary>
        private void InitializeDashPattern()
        {
            float lineWidth = Pen.Width;
            List<float> dash = new List<float>();
            dash.Add((float)firstDashLength);
            dash.Add((float)secondDashLength);
            double bendPointsLength = GetBendPointsLength();
            float fullDashLength = (firstDashLength * lineWidth) + (secondDashLength * lineWidth);
            while (fullDashLength <= bendPointsLength || dash.Count < 4)
            {
                dash.Add((float)firstDashLength);
                dash.Add((float)secondDashLength);
                fullDashLength += (firstDashLength * lineWidth) + (secondDashLength * lineWidth);
            }
            dashPattern = dash.ToArray();
        }

        /// <summary>
        /// Treats the route OutPoint → bend points → InPoint as axis-aligned segments. For each
        /// point it adds the horizontal distance to the first later point with the same Y; failing
        /// that, it adds the vertical distance to the first later point with the same X. Example:
        /// (0,0), (10,0), (10,5) gives 10 + 5 = 15.
        /// </summary>
        private double GetBendPointsLength()
        {
                List<PointD> shapePoints = new List<PointD>();
                shapePoints.Add(OutPoint);
                for (int i = 0; i < BendPoints.Length; i++)
                    shapePoints.Add(BendPoints[i]);
                shapePoints.Add(InPoint);

                double l = 0;
                for (int i = 0; i < shapePoints.Count; i++)
                {
                    Dimension y = shapePoints[i].Y;
                    bool found = false;
                    for (int j = i + 1; j < shapePoints.Count; j++)
                    {
                        if (shapePoints[j].Y == y)
                        {
                            l += Math.Abs(shapePoints[j].X.Value - shapePoints[i].X.Value);
                            found = true;
                            break;
                        }
                    }
                    if (found)
                        continue;
                    Dimension x = shapePoints[i].X;
                    for (int j = i + 1; j < shapePoints.Count; j++)
                    {
                        if (shapePoints[j].X == x)
                        {
                            l += Math.Abs(shapePoints[j].Y.Value - shapePoints[i].Y.Value);
                            break;
                        }
                    }
                }
                // Adds one dash, one gap and 1, so the example route measures 18.
                return l + firstDashLength + secondDashLength + 1;
        }
        #endregion

        #region Event handlers

        private void OnTimerTick(object sender, EventArgs e)
        {
            // Only requests a repaint; the dash offset is applied inside Paint.
            DrawService.InvalidateShape(this);
        }

        private void OnDiagramControlDisposed(object sender, EventArgs e)
        {
            Dispose();
        }

        #endregion
        #endregion

    }
}
