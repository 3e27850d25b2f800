/*
 * Popup bar that hands its contents and command handling to an IExternalPopupHandler. The handler
 * fills the bar through wgt on the first opening, and InvokeCommand and UpdateCommand go straight
 * to the handler instead of the base logic.
 */
namespace rc
{
    using Devart.Shell;
    using System;

    internal sealed class ExternalPopupCommandBar : PopupCommandBar
    {
        private IExternalPopupHandler handler;

        public ExternalPopupCommandBar(IExternalPopupHandler handler, DevExpress.XtraBars.BarManager manager, nH hostBar, string name, string displayName, int position, ICommand command) : base(manager, hostBar, name, displayName, position, command, new Guid())
        {
            this.handler = handler;
        }

        protected override void OnBeforePopup(object sender, EventArgs e)
        {
            // The flag is set before wgt runs, so the handler fills the bar once. If wgt throws,
            // it is not retried.
            if (!base.controlsCreated)
            {
                base.controlsCreated = true;
                this.handler.wgt(this, base.command);
            }
            base.NPU();
        }

        public override CommandStatus InvokeCommand(a8 control, object argument) => 
            this.handler.InvokeCommand(control, argument);

        public override CommandStatus UpdateCommand(a8 control) => 
            this.handler.UpdateCommand(control);
    }
}
