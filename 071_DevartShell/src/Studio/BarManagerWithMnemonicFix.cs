/*
 * Stops the bar manager from taking a single-character accelerator while its form is an MDI
 * container with open child windows. It first looks for a visible, enabled, selectable control
 * whose text has that mnemonic, on the main form or on an owned form that has focus. If it finds
 * one, it returns false and leaves the key to that control.
 */
using DevExpress.XtraBars;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;

namespace Devart.Shell.Studio
{
	internal class BarManagerWithMnemonicFix : BarManager
	{
		public BarManagerWithMnemonicFix(System.ComponentModel.IContainer container)
			: base(container)
		{
		}

		public BarManagerWithMnemonicFix()
		{
		}

		protected override bool ProcessLinkAccelerator(Keys keyCode)
		{
			if (IsMdiContainerManager && ((Form)(object)Form).MdiChildren.Length > 0)
			{
				string accelKeyName = keyCode.ToString();
				// keyCode.ToString() gives one character only for plain keys; Keys.A gives "A",
				// but Keys.F1 gives "F1", so that key is not processed here.
				if (accelKeyName.Length == 0 || accelKeyName.Length > 1)
					return false;

				List<Control> availExecuteCmds = FindControlsWithMnemonic(Form, accelKeyName[0]);
				foreach (Form childForm in ((Form)(object)Form).OwnedForms)
				{
					if (childForm.ContainsFocus)
						availExecuteCmds.AddRange(FindControlsWithMnemonic(childForm, accelKeyName[0]));
				}

				// Any match at all means the key is not claimed by a bar link.
				if(availExecuteCmds.Count >= 1)
					return false;
			}

			return base.ProcessLinkAccelerator(keyCode);
		}

		private List<Control> FindControlsWithMnemonic(Control control, char mnemonic)
		{
			List<Control> retVal = new List<Control>();
			// A null control or an apostrophe mnemonic yields an empty list.
			if (control != null && mnemonic != '\'')
			{
				if (control.CanSelect && control.Visible && 
					control.Enabled && Control.IsMnemonic(mnemonic, control.Text))
				{
					retVal.Add(control);
				}

				// Children are searched even when their parent is hidden or disabled, because the
				// check above only decides whether the parent itself is added.
				foreach (Control childControl in control.Controls)
				{
					retVal.AddRange(FindControlsWithMnemonic(childControl, mnemonic));	
				}
			}

			return retVal;
		}
	}
}
