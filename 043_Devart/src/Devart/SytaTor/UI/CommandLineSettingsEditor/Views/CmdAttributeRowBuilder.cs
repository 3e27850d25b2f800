/*
 * Lays out one attribute as a row of name, value editor and help icon, either in consecutive table
 * columns starting at the given column or appended to a flow panel in that order. The name is a
 * label for a required attribute and a check box for an optional one. The value editor is chosen
 * from the runtime type of the attribute's value model. When no case matches, for example a null
 * value model, the value step is skipped and column + 1 stays empty.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Views
{
	internal sealed class CmdAttributeRowBuilder : CmdControlBuilder<CmdAttributeModel>
	{
		public CmdAttributeRowBuilder(IContainer container, ContainerControl owner, CmdAttributeModel model)
			: base(container, owner, model)
		{
		}

		public override void AddTo(TableLayoutPanel panel, int column, int row)
		{
			CreateNameBuilder().AddTo(panel, column, row);
			CreateValueBuilder()?.AddTo(panel, column + 1, row);
			CreateHelpBuilder().AddTo(panel, column + 2, row);
		}

		public override void AddTo(FlowLayoutPanel panel)
		{
			CreateNameBuilder().AddTo(panel);
			CreateValueBuilder()?.AddTo(panel);
			CreateHelpBuilder().AddTo(panel);
		}

		private CmdControlBuilder<CmdAttributeModel> CreateNameBuilder()
		{
			if (!Model.IsOptional)
				return new CmdAttributeLabelBuilder(Container, Owner, Model);
			return new CmdCheckEditBuilder<CmdAttributeModel>(Container, Owner, Model);
		}

		private CmdControlBuilder<CmdAttributeValueModel> CreateValueBuilder()
		{
			// The specialised cases must come before CmdAttributeValueModel, because that base
			// type would also match them.
			switch (Model.AttributeValueModel)
			{
				case CmdAttributeEnumerableValueModel enumerableValue:
					return new CmdEnumerableValueBuilder(Container, Owner, enumerableValue);
				case CmdAttributeButtonEditValueModel buttonEditValue:
					return new CmdButtonEditValueBuilder(Container, Owner, buttonEditValue);
				case CmdBoolAttributeValueModel boolValue:
					return new CmdCheckEditBuilder<CmdAttributeValueModel>(Container, Owner, boolValue);
				case CmdAttributeValueModel value:
					return new CmdTextValueBuilder(Container, Owner, value);
				default:
					return null;
			}
		}

		private CmdControlBuilder<CmdAttributeModel> CreateHelpBuilder()
		{
			return new CmdAttributeHelpBuilder(Container, Owner, Model);
		}
	}
}
