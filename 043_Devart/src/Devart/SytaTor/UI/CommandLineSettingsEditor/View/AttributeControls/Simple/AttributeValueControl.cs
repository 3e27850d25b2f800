/*
 * Builds a free-text editor for an attribute value. Each Add call creates a new MVVM context whose
 * CmdAttributeValueViewModel is built from the model, binds a text box's visibility, enabled
 * state, tooltip and content to it, and puts the left-aligned box into a table cell or a flow
 * panel.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Designer;
using Devart.Windows.Forms.Extension;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using System.ComponentModel;
using System.Windows.Forms;


namespace Devart.SytaTor.UI.CommandLineSettingsEditor.View.AttributeControls.Simple
{
    internal sealed class AttributeValueControl : AttributeControlBase<CmdAttributeValueModel>
    {
        public AttributeValueControl(IContainer container, ContainerControl containerControl, CmdAttributeValueModel model)
            : base(container, containerControl, model)
        {
        }


        public override void AddControlToTableLayoutPanel(TableLayoutPanel table, int col_idx, int row_idx)
        {
            table.Controls.Add(HandlerControl(), col_idx, row_idx);
        }

        public override void AddControlToFlowControlPanel(FlowLayoutPanel panel)
        {
            panel.Controls.Add(HandlerControl());
        }

        private Control HandlerControl()
        {
            // The view model is never read directly here; all data moves through the bindings set
            // up below.
            MVVMContextFluentAPI<CmdAttributeValueViewModel> fluent = new MVVMContext(Container)
            {
                ContainerControl = ContainerControl,
                ViewModelType = typeof(CmdAttributeValueViewModel),
                ViewModelConstructorParameter = Model
            }.OfType<CmdAttributeValueViewModel>();


            DTextEdit dTextEdit = new DTextEdit();


            fluent.SetBinding(dTextEdit, b => b.Visible, vm => vm.IsVisible);
            fluent.SetBinding(dTextEdit, b => b.Enabled, vm => vm.IsEnabled);

            fluent.SetBinding(dTextEdit, b => b.ToolTip, vm => vm.AttributeValue, null, null);

            // EditValue and the tooltip are both bound to AttributeValue, so the typed text and
            // the tooltip come from one source.
            fluent.SetBinding(dTextEdit, b => b.EditValue, vm => vm.AttributeValue);


            return dTextEdit.StickLeft();
        }
    }
}
