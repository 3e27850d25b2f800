/*
 * Builds the name label for a command-line attribute. Each Add call creates a fresh MVVM context
 * with a CmdAttributeViewModel built from the model, binds the label's visibility, enabled state
 * and text to it, and indents the label by its nesting level before placing it in a table cell or
 * a flow panel.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Extension;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using System.ComponentModel;
using System.Windows.Forms;


namespace Devart.SytaTor.UI.CommandLineSettingsEditor.View.AttributeControls.Simple
{
    internal sealed class AttributeControl : AttributeControlBase<CmdAttributeModel>
    {
        public AttributeControl(IContainer container, ContainerControl containerControl, CmdAttributeModel model)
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
            MVVMContextFluentAPI<CmdAttributeViewModel> fluent = new MVVMContext(Container)
            {
                ContainerControl = ContainerControl,
                ViewModelType = typeof(CmdAttributeViewModel),
                ViewModelConstructorParameter = Model
            }.OfType<CmdAttributeViewModel>();

            CmdAttributeViewModel viewModel = fluent.ViewModel;


            // The control name is set once from the initial AttributeName; only Text is bound, so
            // only the text follows later changes.
            DLabelControl dLabelControl = new DLabelControl { Name = viewModel.AttributeName };


            fluent.SetBinding( dLabelControl, t => t.Visible, vm => vm.IsVisible);
            // Enabled follows IsActive here, while the value editors bind Enabled to IsEnabled.
            fluent.SetBinding( dLabelControl, t => t.Enabled, vm => vm.IsActive);

            fluent.SetBinding( dLabelControl, t => t.Text, vm => vm.AttributeName );


            // The indent passed is twice the nesting level: level 0 gives 0 and level 3 gives 6.
            return dLabelControl.Indent(AnchorStyles.Left, Model.NestingLevel <<1);
        }
    }
}
