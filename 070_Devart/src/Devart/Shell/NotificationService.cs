/*
 * Shows popup notifications through one alert control created in Load and disposed in Unload.
 * ShowNotivication either waits for the requested delay on a thread-pool task or shows the
 * notification at once. In both paths it marshals to the UI thread through
 * ServiceManager.SyncInvoke when needed, before ShowNotificationInternal builds and displays the
 * alert.
 */
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Devart.Shell
{
    [Guid("22921A2C-F9A1-47D8-B97B-1D559312CA92")]
    internal class NotificationService : INotificationService, IService
    {
        private DevartAlertControl AlertControl { get; set; }

        public NotificationService()
        {
        }

        public void Load()
        {
            AlertControl = new DevartAlertControl();

            AlertControl.AllowHtmlText = true;
            AlertControl.ShowPinButton = false;

            // Alert windows close on their own after 7000 ms, that is 7 seconds.
            AlertControl.AutoFormDelay = 7000;
            AlertControl.FormDisplaySpeed = DevExpress.XtraBars.Alerter.AlertFormDisplaySpeed.Slow;
            AlertControl.FormShowingEffect = DevExpress.XtraBars.Alerter.AlertFormShowingEffect.SlideVertical;
        }

        public void Unload()
        {
            if (AlertControl != null)
            {
                AlertControl.Dispose();
                AlertControl = null;
            }
        }

        public void ShowNotivication(NotificationInfo ni)
        {
            // The delay is in milliseconds; once it elapses the show is always marshalled, since
            // the continuation runs off the UI thread.
            if (ni.BeforeShowDelay > 0)
            {
                Task.Run(async () =>
                {
                    await Task.Delay(ni.BeforeShowDelay);
                    ServiceManager.SyncInvoke.Invoke(new MethodInvoker(() => ShowNotificationInternal(ni)), null);
                });
            }
            else if (ServiceManager.SyncInvoke.InvokeRequired)
                ServiceManager.SyncInvoke.Invoke(new MethodInvoker(() => ShowNotificationInternal(ni)), null);
            else
                ShowNotificationInternal(ni);
        }

        private void ShowNotificationInternal(NotificationInfo ni)
        {
            // Notifications arriving before Load or after Unload are dropped, including those
            // whose delay outlasts the service.
            if (AlertControl == null)
                return;

            // Fills a default layout into the caller's own NotificationInfo.
            if (ni.Layout == null)
                ni.Layout = new AlertLayout();

            var info = new DevartAlertInfo(ni.Caption, ni.Text)
            {
                Image = ni.Image,
                ImageId = ni.ImageId,
                Layout = ni.Layout,
                AutoHideDelay = ni.AutoHideDelay,
                ItemClick = ni.ItemClick,
                Closed = ni.Closed
            };
            // If the main window is not a Form, the alert is shown with a null owner.
            AlertControl.Show(ServiceManager.MainWindow as Form, info);
        }
    }
}
