/*
 * Carries the data for one context-processing pass. The controller and absolute position are fixed
 * at construction, and the helper is taken from the controller. The public fields for status,
 * context, relative position and cut offset are left for later steps to fill in.
 */
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
    public class ContextProcessData
    {
        private IZalbeLiaController controller;
        private IContextHelper helper;
        private Point absolutePosition;

        public ContextStatus Status;
        public EntireContext Context;
        public Point RelativePosition;
        public Point CutOffset;

        public ContextProcessData(IZalbeLiaController controller, Point absolutePosition)
        {
            this.controller = controller;
            this.absolutePosition = absolutePosition;
            // The helper is read from the controller once, so a later change to
            // controller.ContextHelper is not seen through this object.
            this.helper = controller.ContextHelper;
        }

        public IZalbeLiaController Controller
        {
            get { return controller; }
        }

        public Point AbsolutePosition
        {
            get { return absolutePosition; }
        }

        public IContextHelper Helper
        {
            get { return helper; }
        }
    }
}
