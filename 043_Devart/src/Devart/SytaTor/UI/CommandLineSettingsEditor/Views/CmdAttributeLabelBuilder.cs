/*
 * Builds the name label for an attribute and places it in a table cell or at the end of a flow
 * panel. Its visibility, enabled state and text are bound to a view model created for this control
 * from the attribute model.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Views
{
	internal sealed class CmdAttributeLabelBuilder : CmdControlBuilder<CmdAttributeModel>
	{
		public CmdAttributeLabelBuilder(IContainer container, ContainerControl owner, CmdAttributeModel model)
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
				ViewModelType = typeof(CmdAttributeViewModel),
				ViewModelConstructorParameter = Model
			}.OfType<CmdAttributeViewModel>();
			// The view model is read here so that the control's Name can be set from AttributeName
			// before the bindings are made.
			CmdAttributeViewModel viewModel = fluent.ViewModel;

			var label = new DLabelControl { Name = viewModel.AttributeName };

			fluent.SetBinding(label, t => t.Visible, vm => vm.IsVisible);
			fluent.SetBinding(label, t => t.Enabled, vm => vm.IsActive);
			fluent.SetBinding(label, t => t.Text, vm => vm.AttributeName);

			// The indent is twice the nesting level, so an attribute at level 3 passes 6.
			return Paddings.Indent(label, AnchorStyles.Left, Model.NestingLevel * 2);
		}
	}
}
