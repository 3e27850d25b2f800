/*
 * Builds a button edit for an attribute value and binds its visibility, enabled state, tooltip and
 * edit value to a view model created for this control. The read-only state and the visibility of
 * the first button are set once from the view model when the control is created, not bound.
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
	internal sealed class CmdButtonEditValueBuilder : CmdControlBuilder<CmdAttributeValueModel>
	{
		public CmdButtonEditValueBuilder(IContainer container, ContainerControl owner, CmdAttributeButtonEditValueModel model)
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
				ViewModelType = typeof(CmdAttributeButtonEditValueViewModel),
				ViewModelConstructorParameter = Model
			}.OfType<CmdAttributeButtonEditValueViewModel>();
			CmdAttributeButtonEditValueViewModel viewModel = fluent.ViewModel;

			var edit = new DButtonEdit { ReadOnly = !viewModel.IsInputEnabled };
			// The first button is shown only when the view model has a ButtonClick action at
			// creation time.
			edit.Properties.Buttons[0].Visible = viewModel.ButtonClick != null;

			fluent.SetBinding(edit, b => b.Visible, vm => vm.IsVisible);
			fluent.SetBinding(edit, b => b.Enabled, vm => vm.IsEnabled);
			fluent.SetBinding<DButtonEdit, string, object>(edit, b => b.ToolTip, vm => vm.AttributeValue, null, null);
			fluent.SetBinding(edit, b => b.EditValue, vm => vm.AttributeValue);
			// The handler reads ButtonClick when the button is clicked and does nothing if it is
			// null.
			edit.ButtonClick += (sender, e) => viewModel.ButtonClick?.Invoke();

			return Paddings.StickLeft(edit);
		}
	}
}
