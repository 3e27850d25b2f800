/*
 * Shows a progress control over a WinForms host and later removes it. The control is added hidden
 * and brought to front inside suspended layout, then readied and shown.
 */
using System.Windows.Forms;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Progress;

namespace Devart.SytaTor.UI.ProgressControl
{
	public class WinFormsProgressContainer : IProgressContainer
	{
		private readonly Control host;
		private Devart.SytaTor.Controls.ProgressControl ProgressControl;

		public WinFormsProgressContainer(Control host)
		{
			this.host = host;
		}

		public void HideProgress()
		{
			if (ProgressControl != null)
			{
				// Stopped before removal and disposed after, so it is no longer running when it
				// leaves the host.
				ProgressControl.Stop();
				host.SuspendLayout();
				host.Controls.Remove(ProgressControl);
				host.ResumeLayout();
				ProgressControl.Dispose();
			}
		}

		public void ShowProgress(IProgressControlPresenter presenter)
		{
			ProgressControl = new Devart.SytaTor.Controls.ProgressControl
			{
				Title = presenter.Title,
				CancelEnabled = true,
				ElapsedEnabled = true,
				Presenter = presenter,
				Visible = false
			};
			host.SuspendLayout();
			ProgressControl.SuspendLayout();
			host.Controls.Add(ProgressControl);
			ProgressControl.BringToFront();
			ProgressControl.ResumeLayout();
			host.ResumeLayout();
			ProgressControl.OnReady();
			ProgressControl.Show();
		}
	}
}
