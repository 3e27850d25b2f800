/*
 * Shows toast-style alerts over the main window through a DevExpress alert control that Load
 * creates and Unload disposes. ShowNotivication runs the display on the thread of
 * ServiceManager.SyncInvoke, first waiting on a background task when a delay is requested, and
 * DoShowHint turns the notification into a HintControl.
 */
using System;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Common;

using DevExpress.Utils.Svg;
using DevExpress.XtraBars.Alerter;
using AlertControl = Devart.Shell.AlertControl;
using AlertInfo = Devart.Shell.AlertInfo;

namespace DevExpressShell
{
	[System.Runtime.InteropServices.Guid("22921A2C-F9A1-47D8-B97B-1D559312CA92")]
	internal class AlertService : INotificationService
	{
		#region Fields
		AlertControl alertControl;
		#endregion

		#region Constructors
		public AlertService()
		{
		}
		#endregion

		#region IService
		public void Load()
		{
			alertControl = new AlertControl();
			alertControl.AllowHtmlText = true;
			alertControl.ShowPinButton = false;
			// Alert forms close on their own after 7000 ms unless a hint sets its own visible
			// time.
			alertControl.AutoFormDelay = 7000;
			alertControl.FormDisplaySpeed = AlertFormDisplaySpeed.Slow;
			alertControl.FormShowingEffect = AlertFormShowingEffect.SlideVertical;
		}

		public void Unload()
		{
			if (alertControl != null)
			{
                alertControl.Dispose();
                alertControl = null;
			}
		}
		#endregion

		#region INotificationService
		public void ShowNotivication(NotificationInfo info)
		{
			if (info.BeforeShowDelay > 0)
			{
				// The wait runs on a pool thread, so the calling thread is not blocked during the
				// delay.
				System.Threading.Tasks.Task.Run(async () =>
				{
					await System.Threading.Tasks.Task.Delay(info.BeforeShowDelay);

					ServiceManager.SyncInvoke.Invoke(new MethodInvoker(() =>
					{
						// Unload may have run during the delay and cleared the control, so the
						// delayed hint is then dropped.
						if (alertControl != null)
							DoShowHint(info);
					}), null);
				});
			}
			else
			{
				if (ServiceManager.SyncInvoke.InvokeRequired)
					ServiceManager.SyncInvoke.Invoke(new MethodInvoker(() => DoShowHint(info)), null);
				else
					DoShowHint(info);
			}
		}

		private void DoShowHint(NotificationInfo info)
		{
			// A notification with no layout gets a default AlertLayout; the supplied info object
			// itself is changed.
			if (info.Layout == null)
				info.Layout = new AlertLayout();

			HintControl control = new HintControl(info.Caption, info.Text)
			{
				Image = info.Image,
				ImageId = info.ImageId
			};

			control.SetLayout(info.Layout);
			control.SetHintVisibleMs(info.AutoHideDelay);
			control.ItemClick = info.ItemClick;
			control.Closed = info.Closed;

			// The HintControl is used as an AlertInfo through a conversion defined by those types.
			AlertInfo window = control;
			alertControl.Show(ServiceManager.MainWindow as System.Windows.Forms.Form, window);
		}
		#endregion
	}
}
