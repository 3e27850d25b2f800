/*
 * Drives a 12-pixel check-box shape on a diagram: it creates the shape unchecked, toggles its
 * state on each click, then hands off to the base click handling. CheckState has no field of its
 * own and reads and writes the shape directly.
 */
using System;
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder.Diagram
{
    internal class CheckButtonController: ButtonControllerBase
    {
        public CheckButtonController(ControllerService controllerService) : base(controllerService)
        {
        }

        protected override IShape CreateShape()
        {
            return new CheckButtonShape(((ControllerService) base.ControllerService).ViewService, (IButtonController) this)
            {
                CheckState = CheckState.Unchecked,
                Size = new SizeD((double) 12, (double) 12, (MeasurementUnit) MeasurementUnits.PixelUnit)
            };
        }

        protected override void OnClick(EventArgs e)
        {
            // Any state other than Checked, including Indeterminate, becomes Checked.
            if (this.CheckState == CheckState.Checked)
            {
                this.CheckState = CheckState.Unchecked;
            }
            else
            {
                this.CheckState = CheckState.Checked;
            }

            // The state is flipped first, so the base click handling sees the new value.
            base.OnClick(EventArgs.Empty);
        }

        public void PerformClick()
        {
            this.OnClick(EventArgs.Empty);
        }

        public CheckState CheckState
        {
            get
            {
                // The cast relies on Shape being the CheckButtonShape built in CreateShape.
                return ((CheckButtonShape) base.Shape).CheckState;
            }
            set
            {
                ((CheckButtonShape) base.Shape).CheckState = value;
            }
        }
    }
}
