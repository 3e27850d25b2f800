/*
 * Builds the command-line settings editor as one table. Each attribute and all its nested children
 * get one row, in depth-first order. One flow panel holds the general attributes, and a monospace
 * memo shows the command text. An MVVM context then creates the view model from the editor model.
 * It binds the memo to the generated text and suspends table layout while the view model reports
 * an update.
 */
using Devart.SytaTor.UI.CommandLineSettingsEditor.Models;
using Devart.SytaTor.UI.CommandLineSettingsEditor.ViewModels;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Windows.Forms.XtraEditors;
using DevExpress.Utils.MVVM;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.UI.CommandLineSettingsEditor
{
	public class WinCmdSettingsEditorView : DXtraUserControl
	{
		public WinCmdSettingsEditorView(CmdSettingsEditorModel editorModel)
		{
			Name = nameof(WinCmdSettingsEditorView);
			Padding = Paddings.DefaultPadding;

			// Sets a minimum width of 600; the zero height leaves the height unconstrained.
			MinimumSize = new Size(600, 0);

			SuspendLayout();

			var tlpLayout = new DTableLayoutPanel
			{
				Name = "tlpLayout"
			};

			tlpLayout.SuspendLayout();

			tlpLayout.InitColumnStyles(3, (1, new ColumnStyle(SizeType.Percent, 100f)));

			var row = 0;

			// Each attribute view places itself in column 0 of the next row, so rows follow tree
			// order.
			foreach (var attributeCmdModel in GetViewComponents<ICmdTableAttributeView>(editorModel.Attributes))
			{
				attributeCmdModel.InitCmdLineAttribute(tlpLayout, 0, row++);
			}

			var flpLayout = new DFlowLayoutPanel
			{
				Name = "flpLayout",
				FlowDirection = FlowDirection.LeftToRight
			};

			foreach (var generalAttributeModel in GetViewComponents<ICmdFlowAttributeView>(editorModel.GeneralAttributes))
			{
				generalAttributeModel.InitCmdLineAttribute(flpLayout);
			}

			// The flow panel and the memo span every column and take the two rows after the
			// attribute rows.
			tlpLayout.SetColumnSpan(flpLayout, tlpLayout.ColumnCount);
			tlpLayout.Controls.Add(flpLayout, 0, row++);

			var edCmdText = new DMemoEdit
			{
				Name = "edCmdText",
				Font = VisualStyleConstants.FontMonotype
			};

			tlpLayout.SetColumnSpan(edCmdText, tlpLayout.ColumnCount);
			tlpLayout.Controls.Add(edCmdText, 0, row++);

			// With three attribute rows, for example, the flow panel is row 3 and the memo is row
			// 4, so row is 5. Row 4, the memo, gets the stretching 100 percent style.
			tlpLayout.InitRowStyles(row, (row - 1, new RowStyle(SizeType.Percent, 100f)));

			tlpLayout.ResumeLayout();

			Controls.Add(tlpLayout);

			ResumeLayout();

			var viewModel = new MVVMContext(Components)
			{
				ContainerControl = this,
				ViewModelType = typeof(CmdSettingsEditorViewModel),
				ViewModelConstructorParameter = editorModel
			}.OfType<CmdSettingsEditorViewModel>();

			viewModel.SetBinding(edCmdText, m => m.Text, vm => vm.CommandLineSettingsText);
			// Suspends the table layout while IsUpdating is true and resumes it when the flag
			// drops.
			viewModel.SetTrigger(vm => vm.IsUpdating, (isUpdating) =>
			{
				if (isUpdating)
				{
					tlpLayout.SuspendLayout();
				}
				else
				{
					tlpLayout.ResumeLayout();
				}
			});
		}

		/// <summary>
		/// Flattens the attribute tree into a list, parent before children.
		/// </summary>
		private LinkedList<TCmdView> GetViewComponents<TCmdView>(IEnumerable<CmdAttributeModel> attributes) where TCmdView : class
		{
			var resultAttributes = new LinkedList<TCmdView>();

			InitCommandLineAttributesTree(resultAttributes, attributes);

			return resultAttributes;
		}

		private void InitCommandLineAttributesTree<TCmdView>(LinkedList<TCmdView> attributes, IEnumerable<CmdAttributeModel> attributeModels) where TCmdView : class
		{
			foreach (var attribute in attributeModels)
			{
				// The as-cast adds null when WinCmdAttributeView does not implement TCmdView.
				attributes.AddLast(new WinCmdAttributeView(Components, this, attribute) as TCmdView);

				if (attribute is CmdCompositeAttributeModel compositeAttribute)
				{
					// The children are added right after their parent, so the order is pre-order
					// at any depth.
					InitCommandLineAttributesTree(attributes, compositeAttribute.ChildrenAttributes);
				}
			}
		}
	}
}
