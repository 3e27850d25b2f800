/*
 * Builds a drop-down editor for an attribute whose value is picked from a fixed list. Each Add
 * call creates a fresh MVVM context whose view model is built from the model, fills a combo box
 * with that view model's values, binds the box's visibility, enabled state, tooltip and selected
 * value to it, and places the left-aligned box in a table cell or a flow panel.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Extension;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using System.ComponentModel;
using System.Windows.Forms;


namespace Devart.SytaTor.UI.CommandLineSettingsEditor.View.AttributeControls.Composite
{
    internal sealed class EnumerableValueControl : AttributeControlBase<CmdAttributeEnumerableValueModel>
    {
        public EnumerableValueControl(IContainer container, ContainerControl containerControl, CmdAttributeEnumerableValueModel model)
            : base(container, containerControl, model)
        {
        }


        public override void AddControlToTableLayoutPanel(TableLayoutPanel table, int col_idx, int row_idx)
        {
            // HandlerControl builds a new context and a new editor on every call, so adding the
            // same instance twice yields two independent editors.
            table.Controls.Add(HandlerControl(), col_idx, row_idx);
        }

        public override void AddControlToFlowControlPanel(FlowLayoutPanel panel)
        {
            panel.Controls.Add(HandlerControl());
        }

        private Control HandlerControl()
        {
            MVVMContextFluentAPI<CmdAttributeEnumerableValueViewModel> fluent = new MVVMContext(Container)
            {
                ContainerControl = ContainerControl,
                ViewModelType = typeof(CmdAttributeEnumerableValueViewModel),
                ViewModelConstructorParameter = Model
            }.OfType<CmdAttributeEnumerableValueViewModel>();

            CmdAttributeEnumerableValueViewModel viewModel = fluent.ViewModel;


            DComboBoxEdit dComboBoxEdit = new DComboBoxEdit();
            // Text editing is switched off, so the user can only choose one of the entries taken
            // from ValuesCollection.
            dComboBoxEdit.Properties.TextEditStyle = TextEditStyles.DisableTextEditor;
            dComboBoxEdit.Properties.Items.AddRange(viewModel.ValuesCollection);


            fluent.SetBinding(dComboBoxEdit, c => c.Visible, vm => vm.IsVisible);
            fluent.SetBinding(dComboBoxEdit, c => c.Enabled, vm => vm.IsEnabled);

            // The tooltip shows the same AttributeValue that the editor holds.
            fluent.SetBinding(dComboBoxEdit, c => c.ToolTip, vm => vm.AttributeValue, null, null);

            fluent.SetBinding(dComboBoxEdit, c => c.EditValue, vm => vm.AttributeValue);
            
            return dComboBoxEdit.StickLeft();
        }
    }
}
