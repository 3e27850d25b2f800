/*
 * Makes a diagram button act as a checkbox. Its shape is a 12-by-12-pixel CheckShape that starts
 * unchecked, and each click or Toggle call flips the shape's state before the base click handling
 * runs.
 */
using System;
using System.Windows.Forms;
using Devart.Diagram;

namespace Devart.SytaTor.QueryBuilder
{
	internal class CheckBoxButtonController : ButtonControllerBase
	{
		public CheckBoxButtonController(ControllerService c)
			: base(c)
		{
		}

		protected override IShape CreateShape()
		{
			return new CheckShape(base.ControllerService.ViewService, this)
			{
				CheckState = CheckState.Unchecked,
				Size = new SizeD(12.0, 12.0, MeasurementUnits.PixelUnit)
			};
		}

		protected override void OnClick(EventArgs c)
		{
			// Any state other than Checked, including Indeterminate, becomes Checked.
			if (CheckState == CheckState.Checked)
			{
				CheckState = CheckState.Unchecked;
			}
			else
			{
				CheckState = CheckState.Checked;
			}
			base.OnClick(EventArgs.Empty);
		}

		public void Toggle()
		{
			OnClick(EventArgs.Empty);
		}

		/// <summary>
		/// Reads and writes go straight to the shape, so the shape holds the state and this class
		/// keeps no copy.
		/// </summary>
		public CheckState CheckState
		{
			get
			{
				return ((CheckShape)base.Shape).CheckState;
			}
			set
			{
				((CheckShape)base.Shape).CheckState = value;
			}
		}
	}
}
