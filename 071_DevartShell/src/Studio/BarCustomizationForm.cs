/*
 * Shows the bar customization dialog, built around the shared control from
 * CustomBarLocalizer.BarCustomization; reading that property creates the localizer if it does not
 * exist yet. Closing the form sets the property to null, which restores the previous localizer.
 * The form also asks for confirmation before a toolbar is deleted and sends F1 to the help
 * service.
 */
using System;
using DevExpress.XtraBars.Customization;
using DevExpress.LookAndFeel;
using Devart.Shell.Common;
using DevExpress.XtraEditors;
using System.Windows.Forms;

namespace Devart.Shell.Studio
{
	public class BarCustomizationForm : CustomizationForm
	{
		public BarCustomizationForm() : base(CustomBarLocalizer.BarCustomization, UserLookAndFeel.Default)
		{
			SuspendLayout();
			UpdateLookAndFeel(LookAndFeel, localizationManager.pnlNBDlg);
			UpdateLookAndFeel(LookAndFeel, this);
			ResumeLayout(false);

			// Grows the form by 36 pixels to fit the commands list widened in
			// BarCustomizationControl.
			Size = new System.Drawing.Size(Width + 36, Height);
		}

		protected override void OnClosed(EventArgs e)
		{
			// Setting null also removes the custom localizer, so the next customization session
			// builds a fresh control.
			CustomBarLocalizer.BarCustomization = null;
			base.OnClosed(e);
		}

		protected override void HandleEvents()
		{
			base.HandleEvents();
			// The base handler is detached before the new one is attached, so a click runs only
			// the confirming handler.
			LManager.btDeleteBar.Click -= btDeleteBar_Click;
			LManager.btDeleteBar.Click += new EventHandler(btDeleteBar_ClickHandler);
		}

		protected override void OnHelpRequested(HelpEventArgs e)
		{
			IHelpService service = ServiceManager.Help;
			if (service != null)
			{
				service.ShowHelpFromF1Keyword(CommonHelpKeywords.CustomizationForm);
				// The key press is marked handled only when a help service exists; the base
				// handler still runs in both cases.
				e.Handled = true;
			}

			base.OnHelpRequested(e);
		}

		void btDeleteBar_ClickHandler(object sender, EventArgs e)
		{
			var bar = GetSelectedToolBar();
			// Nothing changes when no toolbar is selected or the user picks Cancel.
			if (bar == null || XtraMessageBox.Show(string.Format(System.Globalization.CultureInfo.CurrentCulture, ShellSR.DeleteToolBar, bar.BarName), GlossaryRes.Delete, MessageBoxButtons.OKCancel) == DialogResult.Cancel)
				return;

			bar.Dispose();
			// Refills the toolbar list and selects the first remaining bar, or nothing when no
			// bars are left.
			InitToolbarsBox((Manager.Bars.Count > 0) ? Manager.Bars[0] : null);
		}
	}
}
