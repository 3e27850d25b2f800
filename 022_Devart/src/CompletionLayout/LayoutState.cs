using System.Drawing;
using Devart.SytaTor.ZalbeLia;

namespace CompletionLayout
{
    /// <summary>
    /// Layout helper object.
    /// </summary>
    internal class LayoutState 
    {
        /// <summary>
        /// Gets or sets window.
        /// </summary>
        public ILayoutWindow Window;
        /// <summary>
        /// Gets or sets layout bounds.
        /// </summary>
        public Rectangle Bounds;
        /// <summary>
        /// Gets or sets position type.
        /// </summary>
        public PositionType Position;
        /// <summary>
        /// Gets or sets the origin point.
        /// </summary>
        public Point Origin;
        /// <summary>
        /// Gets or sets freeze mode.
        /// </summary>
        public FreezeMode Freeze;
        /// <summary>
        /// Gets or sets a value indicating whether the state is enabled.
        /// </summary>
        public bool Enabled = true;

        /// <summary>
        /// Origin and Freeze keep their default values until set, and Enabled starts as true.
        /// </summary>
        public LayoutState(ILayoutWindow window, Rectangle bounds, PositionType positionType)
        {
            Window = window;
            Bounds = bounds;
            Position = positionType;
        }
     }
}
