/*
 * Builds a check-box editor for one command-line settings node and adds it to a table or flow
 * panel. The runtime type of the node from opqo() chooses the branch. An attribute model gets a
 * check box bound to CmdAttributeViewModel and indented by its nesting level. An attribute value
 * model gets one bound to CmdAttributeValueViewModel and stuck to the left. Each control gets its
 * own MVVMContext, built from mpiv() and lpiz(), which keeps the control's properties in step with
 * the view model.
 */
#region Using Directives
using System;
using System.Windows.Forms;
using DevExpress.Utils.MVVM;
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using psz4;
#endregion

namespace Devart.SytaTor.UI.CommandLineSettingsEditor.Views {
  internal sealed class CmdTreeListNodeControlFactory<TNode> : epix<TNode> {
    public CmdTreeListNodeControlFactory(System.ComponentModel.IContainer container, ContainerControl containerControl, TNode node) : base(container, containerControl, node) {
    }

    /// <summary>
    /// A new control is built on every call, so calling this twice adds two separate editors.
    /// </summary>
    public override void dpJd(TableLayoutPanel panel, Int32 column, Int32 row) {
      panel.Controls.Add(CreateControl(), column, row);
    }

    public override void dpJd(FlowLayoutPanel panel) {
      panel.Controls.Add(CreateControl());
    }

    /// <summary>
    /// Any node type other than the two matched here throws NotImplementedException carrying
    /// TNode's full name, so a new node kind needs its own case.
    /// </summary>
    Control CreateControl() {
      var node = opqo();
      switch(node) {
      case CmdAttributeModel attributeModel:
        return CreateAttributeControl(attributeModel);
      case CmdAttributeValueModel _:
        return CreateAttributeValueControl();
      default:
        throw new NotImplementedException(typeof(TNode).FullName);
      }
    }

    Control CreateAttributeControl(CmdAttributeModel attributeModel) {
      // The context creates the view model from its type and passes the node as its constructor
      // argument; OfType gives typed bindings.
      var context = new MVVMContext(mpiv()) {
        ContainerControl = lpiz(),
        ViewModelType = typeof(CmdAttributeViewModel),
        ViewModelConstructorParameter = opqo()
      }.OfType<CmdAttributeViewModel>();
      var viewModel = context.ViewModel;
      var checkEdit = new DCheckEdit {
        Name = viewModel.AttributeName
      };
      // Visibility, enablement, check state and caption all follow the view model, so the control
      // holds no state of its own.
      context.SetBinding(checkEdit, c => c.Visible, (CmdAttributeViewModel vm) => vm.IsVisible);
      context.SetBinding(checkEdit, c => c.Enabled, (CmdAttributeViewModel vm) => vm.IsActive);
      context.SetBinding(checkEdit, c => c.Checked, (CmdAttributeViewModel vm) => vm.Value);
      context.SetBinding(checkEdit, c => c.Text, (CmdAttributeViewModel vm) => vm.AttributeName);
      // The indent grows by two per nesting level, so level 3 gives an indent amount of 3 << 1 =
      // 6.
      return Paddings.Indent(checkEdit, AnchorStyles.Left, attributeModel.NestingLevel << 1);
    }

    Control CreateAttributeValueControl() {
      var context = new MVVMContext(mpiv()) {
        ContainerControl = lpiz(),
        ViewModelType = typeof(CmdAttributeValueViewModel),
        ViewModelConstructorParameter = opqo()
      }.OfType<CmdAttributeValueViewModel>();
      var viewModel = context.ViewModel;
      // The caption is set once here rather than bound, unlike in the attribute branch.
      var checkEdit = new DCheckEdit {
        Name = viewModel.AttributeProperties.AttributeName,
        Text = viewModel.AttributeProperties.AttributeName
      };
      context.SetBinding(checkEdit, c => c.Visible, (CmdAttributeValueViewModel vm) => vm.IsVisible);
      context.SetBinding(checkEdit, c => c.Enabled, (CmdAttributeValueViewModel vm) => vm.IsEnabled);
      // The explicit generic arguments bind the bool Checked property to a source expression of
      // type object.
      context.SetBinding<DCheckEdit, bool, object>(checkEdit, c => c.Checked, vm => vm.AttributeValue, null, null);
      // Unlike attribute check boxes, value check boxes are not indented by nesting level.
      return Paddings.StickLeft(checkEdit);
    }
  }
}
