// Stand-in for the Devart.Diagram engine's layouts (namespace Devart.Diagram.Layout): the engine's orthogonal layout
// is not rebuilt; its stand-in places the models it is given in rows, left to right, in the order given.
using System;

namespace Devart.Diagram.Layout
{
    /// <summary>Places the given models of a diagram.</summary>
    public interface ILayout
    {
        void Layout(IModel[] models);
    }

    public class NativeOrthoLayout : ILayout
    {
        private const double Spacing = 40;
        private const double RowWidth = 900;

        public NativeOrthoLayout(ControllerService controllerService)
        {
            ControllerService = controllerService;
        }

        public ControllerService ControllerService { get; }

        /// <summary>Puts the placeable models in rows that wrap at a fixed width; links follow their ends.</summary>
        public virtual void Layout(IModel[] models)
        {
            double x = Spacing, y = Spacing, rowHeight = 0;
            foreach (IModel model in models)
            {
                var placed = model as LinkableModelBase;
                if (placed == null)
                    continue;
                SizeD size = placed.Size;
                if (x > Spacing && x + size.WidthValue > RowWidth)
                {
                    x = Spacing;
                    y += rowHeight + Spacing;
                    rowHeight = 0;
                }
                placed.Location = new PointD(x, y);
                x += size.WidthValue + Spacing;
                rowHeight = Math.Max(rowHeight, size.HeightValue);
            }
        }
    }
}
