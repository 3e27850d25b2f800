/*
 * Lays out one attribute as up to three controls in a row: a name part, an optional value editor
 * and an ending part. The name part is a plain label, or a revocable control for optional
 * attributes, and the value editor is chosen by the runtime type of the model's
 * AttributeValueModel. Each Add call builds new child controls and leaves their placement to them.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using System.ComponentModel;
using System.Windows.Forms;


namespace Devart.SytaTor.UI.CommandLineSettingsEditor.View.AttributeControls.Simple
{
    internal sealed class AttributeWithValueControl : AttributeControlBase<CmdAttributeModel>
    {
        public AttributeWithValueControl(IContainer container, ContainerControl containerControl, CmdAttributeModel model)
            : base(container, containerControl, model)
        {
        }


        public override void AddControlToTableLayoutPanel(TableLayoutPanel table, int col_idx, int row_idx)
        {
            HandlerAttributeControl()                  .AddControlToTableLayoutPanel(table, col_idx    , row_idx);
            // The parts take columns col_idx, col_idx + 1 and col_idx + 2; when there is no value
            // editor, the middle column stays empty and the ending part still goes to col_idx + 2.
            HandlerAttributeValueControlOrNullControl()?.AddControlToTableLayoutPanel(table, col_idx + 1, row_idx);
            HandlerEndingAttributeControl()            .AddControlToTableLayoutPanel(table, col_idx + 2, row_idx);
        }

        public override void AddControlToFlowControlPanel(FlowLayoutPanel panel)
        {
            HandlerAttributeControl()                  .AddControlToFlowControlPanel(panel);
            // In a flow panel the parts follow one another in call order, so without a value
            // editor the ending part sits right after the name.
            HandlerAttributeValueControlOrNullControl()?.AddControlToFlowControlPanel(panel);
            HandlerEndingAttributeControl()            .AddControlToFlowControlPanel(panel);
        }


        private AttributeControlBase<CmdAttributeModel> HandlerAttributeControl()
        {
            if (!Model.IsOptional)
            {
                return new Simple.AttributeControl(Container, ContainerControl, Model);
            }
            else
            {
                return new Composite.OptionalAttributeRevokedControl<CmdAttributeModel>(Container, ContainerControl, Model);
            }
        }

        private AttributeControlBase<CmdAttributeValueModel> HandlerAttributeValueControlOrNullControl()
        {
            // Cases are tested top to bottom, so the specific model types must stay ahead of the
            // general CmdAttributeValueModel case; a null AttributeValueModel matches no type
            // pattern and falls through to default.
            switch (Model.AttributeValueModel)
            {
                case CmdAttributeEnumerableValueModel enumValue:
                    return new Composite.EnumerableValueControl(Container, ContainerControl, enumValue);

                case CmdAttributeButtonEditValueModel editValue:
                    return new Composite.ButtonEditValueControl(Container, ContainerControl, editValue);

                case CmdBoolAttributeValueModel boolValue:
                    return new Composite.OptionalAttributeRevokedControl<CmdAttributeValueModel>(Container, ContainerControl, boolValue);
                    
                case CmdAttributeValueModel value:
                    return new Simple.AttributeValueControl(Container, ContainerControl, value);

                default:
                    return null;
            }
        }

        private AttributeControlBase<CmdAttributeModel> HandlerEndingAttributeControl()
        {
            return new Simple.EndingAttributeControl(Container, ContainerControl, Model);
        }
    }
}
