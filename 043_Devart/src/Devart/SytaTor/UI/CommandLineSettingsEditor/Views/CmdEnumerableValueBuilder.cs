/*
 * Builds a drop-down for an attribute whose value is chosen from a set. The list is filled once
 * from the view model, and the control's visibility, enabled state, tooltip and selected value are
 * bound to a view model created for this control.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using DevExpress.XtraEditors.Controls;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Views
{
	internal sealed class CmdEnumerableValueBuilder : CmdControlBuilder<CmdAttributeValueModel>
	{
		public CmdEnumerableValueBuilder(IContainer container, ContainerControl owner, CmdAttributeValueModel model)
			: base(container, owner, model)
		{
		}

		public override void AddTo(TableLayoutPanel panel, int column, int row)
		{
			panel.Controls.Add(CreateControl(), column, row);
		}

		public override void AddTo(FlowLayoutPanel panel)
		{
			panel.Controls.Add(CreateControl());
		}

		private Control CreateControl()
		{
			var fluent = new MVVMContext(Container)
			{
				ContainerControl = Owner,
				ViewModelType = typeof(CmdAttributeEnumerableValueViewModel),
				ViewModelConstructorParameter = Model
			}.OfType<CmdAttributeEnumerableValueViewModel>();
			CmdAttributeEnumerableValueViewModel viewModel = fluent.ViewModel;

			var comboBox = new DComboBoxEdit();
			// Hiding the text editor makes the box a pick list, so the user selects an item
			// instead of typing one.
			comboBox.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
			// Items are added once here, not bound. The cast throws if ValuesCollection does not
			// implement ICollection.
			comboBox.Properties.Items.AddRange((ICollection)viewModel.ValuesCollection);

			fluent.SetBinding(comboBox, c => c.Visible, vm => vm.IsVisible);
			fluent.SetBinding(comboBox, c => c.Enabled, vm => vm.IsEnabled);
			// The tooltip follows the attribute value, so hovering over the box shows the current
			// choice.
			fluent.SetBinding<DComboBoxEdit, string, object>(comboBox, c => c.ToolTip, vm => vm.AttributeValue, null, null);
			fluent.SetBinding(comboBox, c => c.EditValue, vm => vm.AttributeValue);

			return Paddings.StickLeft(comboBox);
		}
	}
}
