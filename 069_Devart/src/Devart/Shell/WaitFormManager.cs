/*
 * Shows a modal wait form for a WaitFormInfo after a delay and keeps its caption, description and
 * buttons in step with that object. Show only prepares the form and starts a Windows Forms timer;
 * the first tick opens it as a dialog, and it is disposed when the dialog returns. Hide stops a
 * pending show or ends the open dialog, so one manager serves one form at a time.
 */
using DevExpress.XtraSplashScreen;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell.Controls;
using DevExpress.Utils;

namespace Devart.Shell
{
    internal class WaitFormManager : IDisposable
    {
        WaitForm waitForm;
        WaitFormInfo waitFormInfo;
        IWin32Window parent;
        Timer runTaskTimer;

        public WaitFormManager()
        {
            runTaskTimer = new Timer();
            runTaskTimer.Interval = 100;
            runTaskTimer.Tick += RunTaskTimer_Tick;
        }

        /// <summary>
        /// Throws while an earlier form exists; only DisposeWaitForm clears the field. A ShowDelay
        /// of zero or less falls back to 100 ms.
        /// </summary>
        public void Show(IWin32Window parent, WaitFormInfo waitFormInfo)
        {
            if (waitForm != null)
            {
                throw new InvalidOperationException("Wait form already shown");
            }

            this.parent = parent;
            this.waitFormInfo = waitFormInfo;
            this.waitFormInfo.PropertyChanged += WaitFormInfo_PropertyChanged;

            waitForm = new WaitForm { Caption = waitFormInfo.Caption, Description = waitFormInfo.Description };
            waitForm.SetButtons(waitFormInfo.Buttons);

            runTaskTimer.Interval = waitFormInfo.ShowDelay > 0 ? waitFormInfo.ShowDelay : 100;
            runTaskTimer.Start();
        }

        private void WaitFormInfo_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Action<string> action = UpdateWaitFormProperties;

            // The field is read once so the null check and the call use the same form; calls from
            // another thread are marshalled to the form's thread.
            WaitForm form = waitForm;
            if (form == null)
            {
                return;
            }
            if (form.InvokeRequired)
            {
                form.Invoke(action, e.PropertyName);
            }
            else
            {
                action.Invoke(e.PropertyName);
            }
        }

        /// <summary>
        /// Property names other than Caption, Description and Buttons are ignored.
        /// </summary>
        private void UpdateWaitFormProperties(string propertyName)
        {
            if (waitForm == null || waitFormInfo == null)
            {
                return;
            }
            if (propertyName == "Caption")
            {
                waitForm.Caption = waitFormInfo.Caption;
            }
            else if (propertyName == "Description")
            {
                waitForm.Description = waitFormInfo.Description;
            }

            if (propertyName == "Buttons")
            {
                waitForm.SetButtons(waitFormInfo.Buttons);
            }
        }

        /// <summary>
        /// The timer stops first so the dialog opens once; ShowDialog returns when DialogResult is
        /// set, as Hide does, and the finally block disposes the form.
        /// </summary>
        private void RunTaskTimer_Tick(object sender, EventArgs e)
        {
            runTaskTimer.Stop();
            try
            {
                waitForm.DescriptionLinkClick += WaitForm_DescriptionLinkClick;
                waitForm.ShowDialog(parent);
            }
            finally
            {
                DisposeWaitForm();
            }
        }

        /// <summary>
        /// With a handle, setting DialogResult ends ShowDialog and the tick handler disposes the
        /// form; without one, the form is disposed here.
        /// </summary>
        public void Hide()
        {
            runTaskTimer.Stop();
            if (waitForm != null)
            {
                if (waitForm.IsHandleCreated)
                    waitForm.DialogResult = DialogResult.OK;
                else
                {
                    DisposeWaitForm();
                }
            }
        }

        private void DisposeWaitForm()
        {
            if (waitFormInfo != null)
            {
                waitFormInfo.PropertyChanged -= WaitFormInfo_PropertyChanged;
                waitFormInfo = null;
            }

            if (waitForm != null)
            {
                waitForm.Dispose();
                waitForm = null;
            }
        }

        private void WaitForm_DescriptionLinkClick(object sender, HyperlinkClickEventArgs e)
        {
            this.waitFormInfo.ItemClick(e.Link);
        }

        #region IDisposable implementation

        /// <summary>
        /// Hides any form before detaching and disposing the timer.
        /// </summary>
        public void Dispose()
        {
            Hide();
            runTaskTimer.Tick -= RunTaskTimer_Tick;
            runTaskTimer.Dispose();
        }

        #endregion
    }
}
