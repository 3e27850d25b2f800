/*
 * A preview dialog for a rename refactoring that binds its change tree to a RenameController. When
 * a node is selected, it shows that node's document with every result replaced and marked. Loading
 * the form starts a controller refresh in the background, and the controller's StructureChanged
 * event then expands and checks all nodes and finishes initialization. Checking a node toggles
 * whether its result is renamed. Results in the document currently shown are queued for the base
 * form to update. Apply starts disabled and, once the base apply has run, closes the dialog with
 * OK.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Views;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using DevExpress.XtraTreeList.Nodes;

namespace Devart.SytaTor.ZalbeLia.Refactor
{
	/// <summary>
	/// Represents a form to preview the code of results into the refactor.
	/// </summary>
	internal class RefactorPreviewForm : RenamePreviewForm
	{
		private readonly RenameController renameController;

		/// <summary>
		/// Holds the results of the document being previewed, so that their text markers can be
		/// deleted before another document is shown.
		/// </summary>
		private IEnumerable<RenameItem> refactorItemsMarkers;

		/// <summary>
		/// Starts empty, so the first selected file node always loads. LoadPreview skips reloading
		/// when the selected node's moniker matches this value.
		/// </summary>
		private string currentMoniker = string.Empty;

		public RefactorPreviewForm(RenameController renameController, RenameOptions renameOptions)
			: base(ServiceManager.GetService<ILanguageService>(), false)
		{
			tlChanges.Data = renameController;
			this.renameController = renameController;

			// Removed again in Dispose, so the controller keeps no reference to a disposed form.
			tlChanges.Data.StructureChanged += OnStructureChangedHandler;

			// The quotes are cleared so that the label shows bare names.
			string oldName = languageService.NameConverter.ClearQuotes(renameOptions.OldName);
			string newName = languageService.NameConverter.ClearQuotes(renameOptions.NewName);
			StringBuilder lbRenameText = new StringBuilder();
			lbRenameText.Append(DbEditorsRes.ObjectRefactorPreviewForm_lbPreview_Text);
			lbRenameText.Append(" ");
			lbRenameText.AppendFormat(CultureInfo.CurrentCulture, DbEditorsSR.RenameTo, oldName, newName);
			lbRenameText.Append(".");
			lbRename.Text = lbRenameText.ToString();
		}

		protected override string HelpKeyword
		{
			get { return DbHelpKeywords.CodeRefactoringPreviewDialog; }
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			btApply.Enabled = false;

			// The rebuild runs on a background task, and its results arrive through
			// OnStructureChangedHandler.
			renameController.Refresh();
		}

		protected override void Dispose(bool disposing)
		{
			tlChanges.Data.StructureChanged -= OnStructureChangedHandler;
			base.Dispose(disposing);
		}

		private static readonly RenameItemComparer instanceComp = new RenameItemComparer();

		/// <summary>
		/// Result items are ordered by RenameItemComparer; any other pair, such as file or
		/// category nodes, uses the base ordering.
		/// </summary>
		protected override int GetCompareResult(RefactorTreeNode node1, RefactorTreeNode node2, int level)
		{
			RenameItem item1 = node1 as RenameItem;
			if (item1 != null)
			{
				RenameItem item2 = node2 as RenameItem;
				if (item2 != null)
					return instanceComp.Compare(item1, item2);
			}

			return base.GetCompareResult(node1, node2, level);
		}

		private void OnStructureChangedHandler(object sender, EventArgs e)
		{
			tlChanges.ExpandAll();
			tlChanges.CheckAll();

			FinishInitialization();
		}

		protected override int? GetNodeIcon(TreeListNode node)
		{
			var refactorNode = GetRefactorNode(node);
			int imageIndex;
			if (renameController.TryGetImageIndex(refactorNode, out imageIndex))
				return imageIndex;
			else
			{
				return base.GetNodeIcon(node);
			}
		}

		protected override void NodeCheckStateChanged(TreeListNode node)
		{
			var item = tlChanges.GetDataRecordByNode(node) as RenameItem;
			if (item == null)
				return;

			// An indeterminate state also counts as renaming.
			item.PerformRenaming = node.CheckState.IsOneOf(CheckState.Checked, CheckState.Indeterminate);
			// Only results in the previewed document are queued, because only their markers are
			// visible.
			if (MiscUtils.CompareMonikers(item.Address.Moniker, currentMoniker))
				toUpdateResultsList.Add(item);
		}

		protected override void EndUpdateAfterCheck()
		{
			// Sorts the queued items with the result comparer and writes them back in reverse. For
			// example, sorted a, b, c are stored as c, b, a, so the base update sees them in
			// descending order.
			List<RenameItem> list = toUpdateResultsList.ConvertAll(a => (RenameItem)a);
			list.Sort(instanceComp);

			int j = list.Count - 1;
			for (int i = 0; i < list.Count; i++)
				toUpdateResultsList[j - i] = list[i];

			base.EndUpdateAfterCheck();
		}

		protected override void AfterSelect(TreeListNode node)
		{
			base.AfterSelect(node);
			var refactorItem = (RefactorTreeNode)tlChanges.GetDataRecordByNode(node);
			var codeRefactorItem = refactorItem as RenameItem;

			// The preview loads first so that the editor holds the node's document before
			// navigation. codeRefactorItem is null for file and category nodes.
			LoadPreview(refactorItem);
			NavigateToResult(codeRefactorItem);
		}

		protected override void Apply()
		{
			base.Apply();
			DialogResult = DialogResult.OK;
		}

        private void LoadPreview(RefactorTreeNode currentItem)
        {
            var currentContentProvidingItem = currentItem as ContentProvidingRefactorTreeNode;
            if (currentContentProvidingItem == null)
                return;

            var moniker = currentContentProvidingItem.Moniker;
            // Non-file documents never get a preview, and reselecting the document already shown
            // does nothing.
            if (string.IsNullOrEmpty(moniker) || !MiscUtils.IsFileDocument(moniker) || MiscUtils.CompareMonikers(moniker, currentMoniker))
                return;

            currentResult = null;
            currentMoniker = moniker;

            IEnumerable<RenameItem> markingRefactorItems;

            // Markers of the previous document are deleted so they do not linger on the new text.
            if (refactorItemsMarkers != null)
                foreach (var item in refactorItemsMarkers)
                    if (item.TextMarker != null)
                    {
                        item.TextMarker.Delete();
                        item.TextMarker = null;
                    }

            markingRefactorItems = renameController.GetResultItemsForMoniker(currentMoniker);
            refactorItemsMarkers = markingRefactorItems;

            // Taken from an open editor for the moniker if there is one, otherwise read from disk;
            // null means neither worked.
            var content = currentContentProvidingItem.FetchContent();
            if (content == null)
            {
                ServiceManager.Messages.ShowError(null, ZalbeLiaSR.CannotAccessFileToRename, currentMoniker);
                previewEditor.Text = null;
                return;
            }
            else
            {
                previewEditor.Text = content;
            }

            int lengthShift = 0;
            Point startFirst = new Point();
            Point endFirst = new Point();

            var orderedRefactorItems = refactorItemsMarkers.OrderBy(f => f.Address.StartOffset);
            previewEditor.ReadOnly = false;
            // Replacements run from the last offset to the first, so each replacement leaves the
            // spans of the ones still to apply unchanged. The editor is writable only for this
            // step.
            previewEditor.MultiReplace(orderedRefactorItems.Reverse().Select(s => new KeyValuePair<Devart.Shell.TextSpan, string>
                (s.Address.TextSpan, s.RenameWithText)));
            previewEditor.ReadOnly = true;
            previewEditor.Markers.BeginUpdate();
            // Markers go in ascending order because GetSelectionBlock carries the column and line
            // shifts of earlier items forward to later ones.
            foreach (var item in orderedRefactorItems)
            {
                TextSpan selection = GetSelectionBlock(item, ref startFirst, ref endFirst, ref lengthShift);
                item.TextMarker = previewEditor.Markers.Add(TextMarkerType.IndicatorDottedRed, selection);
            }
            previewEditor.Markers.EndUpdate();
        }

        /// <summary>
        /// Maps a result's original span to its span in the replaced text. Lines shift by
        /// LinesChanged for each earlier result. On the same line as the previous result's old end,
        /// the column is offset from the previous result's new end. Example: new name "abcde" (one
        /// line, length 5) and results at columns 10 and 20 of one line, each old span ending 2
        /// columns later. The first gives 10 to 15. The second starts at 15 + (20 - 12) = 23 and
        /// ends at 28.
        /// </summary>
        private TextSpan GetSelectionBlock(RenameItem item, ref Point startFirst, ref Point endFirst, ref int lengthShift)
        {
            var startSelection = new Point();
            var endSelection = new Point();

            startSelection.X = item.Address.TextSpan.Start.Y == endFirst.Y
				? startFirst.X + (item.Address.TextSpan.Start.X - endFirst.X)
				: item.Address.TextSpan.Start.X;
			startSelection.Y = item.Address.TextSpan.Start.Y + lengthShift;
			// A multi-line new name ends on its last line at that line's length. A single-line
			// name ends at the start column plus its length.
			endSelection.Y = startSelection.Y + renameController.NewNameLinesCount - 1;
			if (renameController.NewNameLinesCount > 1)
				endSelection.X = renameController.NewNameLastLineLength;
			else
				endSelection.X = startSelection.X + renameController.NewNameLastLineLength;

			startFirst = endSelection;
            endFirst = item.Address.TextSpan.End;
			// Each replaced result moves all later results down by LinesChanged lines.
			lengthShift = lengthShift + renameController.LinesChanged;
            return new TextSpan(startSelection, endSelection);
        }
    }
}
