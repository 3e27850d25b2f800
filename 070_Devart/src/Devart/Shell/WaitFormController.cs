/*
 * Shows a modal wait dialog after a delay and keeps it in step with a WaitFormInfo until it is
 * closed. Show builds the form and starts the timer. The first tick runs ShowDialog, which blocks
 * until Close sets a DialogResult, and Cleanup then unhooks the info and disposes the form. If
 * Close comes before the tick, the form is disposed without ever appearing. Property changes that
 * arrive on other threads are marshalled to the form's thread before the form is updated.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Controls;

namespace Devart.Shell
{
    internal class WaitFormController : IDisposable
    {
        private WaitForm waitForm;
        private WaitFormInfo info;
        private IWin32Window owner;
        private System.Windows.Forms.Timer showTimer;
        private System.Threading.SynchronizationContext syncContext;

        public WaitFormController()
        {
            this.showTimer = new System.Windows.Forms.Timer();
            this.showTimer.Interval = 100;
            this.showTimer.Tick += new EventHandler(this.OnShowTimerTick);
        }

        public void Show(IWin32Window owner, WaitFormInfo info)
        {
            if (this.waitForm != null)
                throw new InvalidOperationException("Wait form already shown");
            this.owner = owner;
            this.info = info;
            this.syncContext = System.Threading.SynchronizationContext.Current;
            this.info.PropertyChanged += new PropertyChangedEventHandler(this.OnInfoPropertyChanged);
            this.waitForm = new WaitForm() { Caption = info.Caption, Description = info.Description };
            this.waitForm.SetButtons(info.Buttons);
            // A non-positive ShowDelay falls back to 100 ms, so the dialog never appears at once.
            this.showTimer.Interval = info.ShowDelay > 0 ? info.ShowDelay : 100;
            this.showTimer.Start();
        }

        private void OnInfoPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Action<string> action = new Action<string>(this.UpdateProperty);
            WaitForm form = this.waitForm;
            if (form == null)
                return;
            // Once the handle exists, Invoke moves the update onto the form's thread. Before that,
            // a call from a different synchronization context is sent to the context captured in
            // Show. Otherwise the form is updated directly.
            if (form.InvokeRequired)
                form.Invoke((Delegate)action, (object)e.PropertyName);
            else if (!form.IsHandleCreated && this.syncContext != null && System.Threading.SynchronizationContext.Current != this.syncContext)
                this.syncContext.Send(state => action((string)state), e.PropertyName);
            else
                action(e.PropertyName);
        }

        private void UpdateProperty(string propertyName)
        {
            WaitForm form = this.waitForm;
            WaitFormInfo currentInfo = this.info;
            if (form == null || currentInfo == null)
                return;
            // Property names other than Caption, Description and Buttons are ignored.
            if (propertyName == "Caption")
                form.Caption = currentInfo.Caption;
            else if (propertyName == "Description")
                form.Description = currentInfo.Description;
            if (propertyName != "Buttons")
                return;
            form.SetButtons(currentInfo.Buttons);
        }

        private void OnShowTimerTick(object sender, EventArgs e)
        {
            // Stopped first, because a Windows Forms timer would keep ticking while ShowDialog
            // runs its modal message loop.
            this.showTimer.Stop();
            try
            {
                this.waitForm.DescriptionLinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.OnDescriptionLinkClick);
                this.waitForm.ShowDialog(this.owner);
            }
            finally
            {
                this.Cleanup();
            }
        }

        public void Close()
        {
            this.showTimer.Stop();
            if (this.waitForm == null)
                return;
            // A created handle means ShowDialog is running; setting DialogResult ends it, and the
            // tick handler's finally block runs Cleanup. Without a handle the dialog never opened,
            // so Cleanup runs here.
            if (this.waitForm.IsHandleCreated)
            {
                this.waitForm.DialogResult = DialogResult.OK;
            }
            else
            {
                this.Cleanup();
            }
        }

        private void Cleanup()
        {
            if (this.info != null)
            {
                this.info.PropertyChanged -= new PropertyChangedEventHandler(this.OnInfoPropertyChanged);
                this.info = (WaitFormInfo)null;
            }
            if (this.waitForm == null)
                return;
            this.waitForm.Dispose();
            this.waitForm = (WaitForm)null;
        }

        private void OnDescriptionLinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            this.info.ItemClick(e.Link);
        }

        /// <summary>
        /// Close runs first so that a pending or open dialog is ended before the timer is unhooked
        /// and disposed.
        /// </summary>
        public void Dispose()
        {
            this.Close();
            this.showTimer.Tick -= new EventHandler(this.OnShowTimerTick);
            this.showTimer.Dispose();
        }
    }
}
