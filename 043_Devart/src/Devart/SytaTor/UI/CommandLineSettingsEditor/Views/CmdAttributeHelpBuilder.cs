/*
 * Builds the info icon for one command-line attribute and places it either in a table cell or at
 * the end of a flow panel. Each call creates its own MVVM context bound to the owner, with the
 * attribute model passed to the view model's constructor, so every icon gets a separate view
 * model. The icon's tooltip comes from the model, and the icon is wrapped so that it sits at the
 * left of its cell.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.Drawing;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Views
{
	internal class CmdAttributeHelpBuilder : CmdControlBuilder<CmdAttributeModel>
	{
		public CmdAttributeHelpBuilder(IContainer container, ContainerControl owner, CmdAttributeModel model)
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

			// Visible starts from IsHelpVisible, and the binding below keeps it off unless both the
			// view model's IsVisible and IsHelpVisible are set.
			var pictureBox = new DPictureBox
			{
				Name = Model.AttributeName,
				ToolTip = Model.AttributeToolTip,
				Visible = Model.IsHelpVisible,
				Image = DXSvgImageResource.CreateInfo()
			};

			// The converter reads Model.IsHelpVisible directly, while the view model's IsVisible
			// is the bound source.
			fluent.SetBinding(pictureBox, b => b.Visible, vm => vm.IsVisible, isVisible => isVisible && Model.IsHelpVisible);

			return Paddings.StickLeft(pictureBox);
		}
	}
}
