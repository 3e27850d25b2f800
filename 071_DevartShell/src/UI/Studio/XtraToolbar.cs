/*
 * Adapts a ToolbarFormControl into a command bar. Commands are placed in the control's title area
 * instead of a separate Bar. Visibility, item insertion and cleanup all act directly on that
 * control.
 */
using System;
using System.Globalization;
using DevExpress.XtraBars.ToolbarForm;
using Devart.Shell.UI.XtraBars;

namespace Devart.Shell.UI.Studio
{
    internal class XtraToolbar : CommandBar
    {
        private readonly ToolbarFormControl toolbarFormControl;

        public XtraToolbar(ToolbarFormControl form, DevExpress.XtraBars.BarManager manager,
                         string commandBarName, string displayName, Guid moduleId)
            : base(manager, CommandBarType.ToolBar, commandBarName, displayName, moduleId)
        {
            toolbarFormControl = form;
            // The control itself serves as the base bar, so no DBar is created.
            baseBar = form;
        }

        public override bool Visible
        {
            // Visibility is read and written through the Control base type.
            get { return ((System.Windows.Forms.Control) toolbarFormControl).Visible; }
            set { ((System.Windows.Forms.Control) toolbarFormControl).Visible = value; }
        }

        protected override void AddBarCommandAtPosition(Shell.UI.XtraBars.BarCommand barCommand, int position)
        {
            // The new item's link is inserted into TitleItemLinks at the given index, and that
            // link is handed back to the command.
            barCommand.AddAtPosition(toolbarFormControl.TitleItemLinks.Insert(position, barCommand.CreateBarItem()));
        }

        protected override Shell.UI.XtraBars.BarCommand CreateBarCommand(ICommand command,
                                                                       CommandBarControlType type, int labelOption)
        {
            Shell.UI.XtraBars.BarCommand result;

            // Only Button and DropDownList are accepted; every other type throws
            // ArgumentException.
            switch (type)
            {
                case CommandBarControlType.Button:
                    result = new Shell.UI.XtraBars.BarButton(this, type, command, labelOption);
                    break;
                case CommandBarControlType.DropDownList:
                    result = new Shell.UI.XtraBars.BarListItem(this, type, command, labelOption);
                    break;
                default:
                    throw new ArgumentException(string.Format(
                        CultureInfo.CurrentCulture, "Controls of type '{0}' are not supported.", type.ToString()));
            }

            return result;
        }

        protected override void FreeBarMemebers()
        {
            // Clears every title link but leaves the form control itself in place.
            toolbarFormControl.TitleItemLinks.Clear();
        }
    }

}
