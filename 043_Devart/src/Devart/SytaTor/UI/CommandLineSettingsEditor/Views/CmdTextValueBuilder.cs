/*
 * Builds a plain text box for an attribute value that has no specialised editor. Its visibility,
 * enabled state, tooltip and text are bound to a view model created for this control from the
 * attribute model, and the box is then placed in a table cell or a flow panel.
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
	internal sealed class CmdTextValueBuilder : CmdControlBuilder<CmdAttributeValueModel>
	{
		public CmdTextValueBuilder(IContainer container, ContainerControl owner, CmdAttributeValueModel model)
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
				ViewModelType = typeof(CmdAttributeValueViewModel),
				ViewModelConstructorParameter = Model
			}.OfType<CmdAttributeValueViewModel>();

			var textEdit = new DTextEdit();
			fluent.SetBinding(textEdit, b => b.Visible, vm => vm.IsVisible);
			fluent.SetBinding(textEdit, b => b.Enabled, vm => vm.IsEnabled);
			// The explicit type arguments let the object value feed the string ToolTip property.
			fluent.SetBinding<DTextEdit, string, object>(textEdit, b => b.ToolTip, vm => vm.AttributeValue, null, null);
			fluent.SetBinding(textEdit, b => b.EditValue, vm => vm.AttributeValue);

			return Paddings.StickLeft(textEdit);
		}
	}
}
