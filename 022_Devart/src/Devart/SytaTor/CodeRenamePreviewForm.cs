using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using Devart.SytaTor.ZalbeLia.Refactor.Rename;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor
{
	/// <summary>
	/// Represents the user interface used to preview code refactoring results.
	/// </summary>
	internal class CodeRenamePreviewForm : RenamePreviewForm
	{
		#region Properties
		/// <summary>
		/// Gets the help keyword for this Window.
		/// </summary>
		protected override string HelpKeyword {
			get { return DbHelpKeywords.CodeRefactoringPreviewDialog; }
		}
		#endregion

		#region Fields

		private readonly RenameDataModel model;

		private string currentMoniker = string.Empty;

		private IEnumerable<CodeRefactorItemNode> currentItems;
		#endregion

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="CodeRenamePreviewForm"/> class using the specified <c>DataModel</c>.
		/// </summary>
		/// <param name="dataModel">A <see cref="RenameDataModel"/>, a <c>DataModel</c> that contains <see cref="RefactorTreeNode"/> items.</param>
		/// <param name="refactorParams">The code refactoring parameters.</param>
		public CodeRenamePreviewForm(RenameDataModel dataModel, RenameOptions refactorParams)
			: base(ServiceManager.GetService<ILanguageService>(), false)
		{
			tlChanges.DataModel = dataModel;

			model = dataModel;
			// Unsubscribed in Dispose, so the model does not keep the closed form alive.
			model.StructureChanged += OnDataModelOperationCompleted;

			// initialize the text for the rename display label.
			string oldName = languageService.NameConverter.ClearQuotes(refactorParams.OldName);
			string newName = languageService.NameConverter.ClearQuotes(refactorParams.NewName);

			StringBuilder sb = new StringBuilder();
			sb.Append(DbEditorsRes.ObjectRefactorPreviewForm_lbPreview_Text);
			sb.Append(" ");
			sb.AppendFormat(CultureInfo.CurrentCulture, DbEditorsSR.RenameTo, oldName, newName);
			sb.Append(".");

			lbRename.Text = sb.ToString();
		}


		#endregion

		#region Overrides
		/// <summary>
		/// Raises the <see cref="Form.Load"/> event.
		/// </summary>
		/// <param name="e">A <see cref="EventArgs"/> that contains the event data.</param>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// The tree fills on a worker task; expansion and checking wait for StructureChanged.
			model.BeginRefresh();
		}

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="RenamePreviewForm"/> and optionally releases the managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			model.StructureChanged -= OnDataModelOperationCompleted;

			base.Dispose(disposing);
		}

		/// <summary>
		/// Compares the specified nodes.
		/// </summary>
		/// <param name="firstNode">The first node to compare.</param>
		/// <param name="secondNode">The second node to compare.</param>
		/// <param name="sortOrder">The sort order passed to the base comparison.</param>
		/// <returns>An integer that indicates the comparison result. If this value is less than zero, the first node precedes the second node in ascending order.If this value is zero, the first node equals to the second node.If this value is greater than zero, the first node follows the second node in ascending order.</returns>
		protected override int GetCompareResult(RefactorTreeNode firstNode, RefactorTreeNode secondNode, int sortOrder)
		{
			CodeRefactorItemNode object1 = firstNode as CodeRefactorItemNode;
			if (object1 != null)
			{
				CodeRefactorItemNode object2 = secondNode as CodeRefactorItemNode;
				if (object2 != null)
					return ItemComparer.Compare(object1, object2);
			}

			return base.GetCompareResult(firstNode, secondNode, sortOrder);
		}
		#endregion

		#region Methods

		private void OnDataModelOperationCompleted(object sender, EventArgs e)
		{
			// Expand all nodes.
			tlChanges.ExpandAll();
			// Check all nodes.
			tlChanges.CheckAll();

			FinishInitialization();
		}

		/// <summary>
		/// Retrieves the resource id of the icon used for the node.
		/// </summary>
		/// <param name="node">Node for which to retrieve icon id.</param>
		/// <returns>The icon id provided by the data model, or the result of the base implementation.</returns>
		protected override int? GetNodeIcon(TreeListNode node)
		{
			RefactorTreeNode item = GetRefactorNode(node);

			int iconIndex;
			if (model.TryGetNodeIcon(item, out iconIndex))
				return iconIndex;

			return base.GetNodeIcon(node);
		}

		/// <summary>
		/// Called when the check state of a node has been changed.
		/// </summary>
		/// <param name="node">The node that has been changed.</param>
		protected override void NodeCheckStateChanged(TreeListNode node)
		{
			if (tlChanges.GetDataRecordByNode(node) is CodeRefactorItemNode codeRefactorItem)
			{
				// Indeterminate counts as ticked, so a group with some children selected still
				// renames.
				codeRefactorItem.PerformRenaming = node.CheckState.IsOneOf(CheckState.Checked, CheckState.Indeterminate);

				// Only items of the document shown in the preview need their markers redrawn.
				if (MiscUtils.CompareMonikers(codeRefactorItem.Address.Moniker, currentMoniker))
					toUpdateResultsList.Add(codeRefactorItem);
			}
		}

		protected override void EndUpdateAfterCheck()
		{
			// The pending list is rewritten in descending document order: the last place comes
			// first, so a replacement never moves the offsets of places not yet handled.
			var toUpdateCodeRefactorItems = toUpdateResultsList.ConvertAll(a => (CodeRefactorItemNode)a);
			toUpdateCodeRefactorItems.Sort(ItemComparer);
			var itemsCount = toUpdateCodeRefactorItems.Count - 1;
			for (var index = 0; index < toUpdateCodeRefactorItems.Count; index++)
			{
				toUpdateResultsList[itemsCount - index] = toUpdateCodeRefactorItems[index];
			}
			base.EndUpdateAfterCheck();
		}

		protected override void AfterSelect(TreeListNode node)
		{
			base.AfterSelect(node);

			var item = (RefactorTreeNode)tlChanges.GetDataRecordByNode(node);
			var refactorItem = item as CodeRefactorItemNode;
			ShowPreview(item);
			NavigateToResult(refactorItem);
		}

		protected override void Apply()
		{
			base.Apply();
			DialogResult = DialogResult.OK;
		}

		private void ShowPreview(RefactorTreeNode item)
		{
			if (!(item is ContentProvidingRefactorTreeNode contentItem))
				return;

			string moniker = contentItem.Moniker;
			if (string.IsNullOrEmpty(moniker) || !MiscUtils.IsFileDocument(moniker))
				return;

			// Reselecting an item in the same document keeps the current preview and markers.
			if (MiscUtils.CompareMonikers(currentMoniker, moniker))
				return;

			currentResult = null;

			// revert changes to the old file
			if (currentItems != null)
			{
				// Markers of the previously shown document are removed before its item list is
				// replaced.
				foreach (IRefactorItem refactorItem in currentItems)
					if (refactorItem.TextMarker != null)
					{
						refactorItem.TextMarker.Delete();
						refactorItem.TextMarker = null;
					}
			}

			currentMoniker = moniker;
			IEnumerable<CodeRefactorItemNode> results = model.GetItems(currentMoniker);
			currentItems = results;

			// Get the new file content.
			string contents = contentItem.FetchContent();
			// Null content means the document could not be read; the editor is cleared rather than
			// left showing the previous file.
			if (contents == null)
			{
				ServiceManager.Messages.ShowError(null, ZalbeLiaSR.CannotAccessFileToRename, currentMoniker);
				previewEditor.Text = null;
				return;
			}

			// temporarily edit the module, but without saving changes
			previewEditor.Text = FindReplaceUtils.ReplaceInString(
				contents, 
				results.Where(s => s.PerformRenaming).Select(s => new KeyValuePair<TextSpan, string>(s.Address.TextSpan, s.RenameWithText)))
				.ToString();

			// highlight
			previewEditor.Markers.BeginUpdate();
			// Replacements on one line move the columns of the later ones, so markers are laid out
			// per line, accumulating the width change. With an old name of 3 characters renamed to
			// 7, the second place on a line moves right by 4.
			foreach (var items in currentItems.GroupBy(f => f.Address.TextSpan.Top))
			{
				int shift = 0;
				foreach (CodeRefactorItemNode item1 in items)
				{
					TextSpan textSpan = GetMarkerSpan(item1, shift);
					shift += textSpan.Size.Width - item1.Address.TextSpan.Size.Width;
					item1.TextMarker = previewEditor.Markers.Add(TextMarkerType.StatementHighlight1, textSpan);
				}
			}

			previewEditor.Markers.EndUpdate();
		}

		/// <summary>
		/// Unticked items keep their original width, since their text was not replaced.
		/// </summary>
		private static TextSpan GetMarkerSpan(CodeRefactorItemNode item, int shift)
		{
			if (!item.PerformRenaming)
				return new TextSpan(item.Address.TextSpan.Start, item.Address.TextSpan.End)
				{
					Left = item.Address.TextSpan.Left + shift,
					Right = item.Address.TextSpan.Right + shift
				};
			var result = new TextSpan(item.Address.TextSpan.Start, item.Address.TextSpan.End)
			{
				Left = item.Address.TextSpan.Left + shift
			};
			// The right edge grows by the shift plus the length difference: old 3 wide, new 7,
			// shift 4 gives Right + 8.
			result.Right = result.Right + (shift + item.RenameWithText.Length
										   - (item.Address.TextSpan.End.X - item.Address.TextSpan.Start.X));
			return result;
		}
		#endregion
		private static readonly CodeRefactorItemNodeComparer ItemComparer = new CodeRefactorItemNodeComparer();
	}
}
