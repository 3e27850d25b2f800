namespace ksqU
{
    using System;
    using System.Windows.Forms;
    using DevExpress.XtraEditors;

    /// <summary>
    /// Provides straighfoward button, that can't be focused with a system keyboard.
    /// </summary>
    internal class ToolbarButton : SimpleButton
    {
        /// <summary>
        /// Hides the base Click event, so handlers attached through a ToolbarButton reference are
        /// raised here with EventArgs.Empty instead of the original arguments.
        /// </summary>
        public new event EventHandler Click;

        protected override void OnClick(EventArgs e)
        {
            // Base handlers run first, so subscribers of the base event see the click before
            // subscribers of this hiding event.
            base.OnClick(e);

            if (this.Click != null)
            {
                this.Click(this, EventArgs.Empty);
            }
        }

        protected override void WndProc(ref Message m)
        {
            // The Selectable style is cleared on the first message that arrives, which keeps the
            // button out of keyboard focus and tab navigation.
            if (this.GetStyle(ControlStyles.Selectable))
            {
                this.SetStyle(ControlStyles.Selectable, false);
            }

            // Squash Windows message WM_SETFOCUS = 0x7 to prevent unnecessary system repaintings
            if (m.Msg == 0x7)
            {
                // The message never reaches the base procedure, so the button neither takes focus
                // nor repaints as focused.
                return;
            }

            base.WndProc(ref m);
        }
    }
}
