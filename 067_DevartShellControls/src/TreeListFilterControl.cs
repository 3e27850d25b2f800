/*
 * Filters a CustomTreeList by a case-insensitive literal substring of each node's text. The text
 * comes from the GetNodeText delegate. Nodes are walked depth first, and a parent stays visible
 * and expanded when any descendant matches. Each match is stored as MatchRange, and
 * GetFilteredText turns it into backcolor tags. After filtering, the focused node is scrolled
 * toward the middle of the view.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using Devart.Shell.Common.Text;
using System.Drawing;
using System.Runtime.CompilerServices;
using DevExpress.XtraTreeList;

namespace Devart.Shell.Controls
{
	public class TreeListFilterControl : FilterControl
	{
		public Func<CustomTreeListNode, string> GetNodeText { get; set; }

		/// <summary>
		/// Copied from FilterControlUtils.MatchColor in the constructor, so later changes to that
		/// field do not reach an existing control.
		/// </summary>
		public string MatchColor { get; set; }

		public CustomTreeList TreeList { get; set; }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TreeListFilterControl()
		{
			MatchColor = ColorTranslator.ToHtml(FilterControlUtils.MatchColor);
			GetNodeText = (CustomTreeListNode node) => node.GetDisplayText(0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetGetNodeTextDelegate(Func<CustomTreeListNode, string> func)
		{
			GetNodeText = func;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetFilteredText(CustomTreeListNode node)
        {
			string nodeText = GetNodeText(node);
			if (node.MatchRange == null)
				return nodeText;

            return GetFilteredText(nodeText, node.MatchRange);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetFilteredText(string text, TextRange matchRange)
		{
			string result = text;
			if (matchRange != null)
			{
				// The closing tag is inserted first so the start index stays valid. For example,
				// "abcdef" with a range starting at 2 of length 2 becomes
				// "ab<backcolor=...>cd</backcolor>ef".
				result = result.Insert(matchRange.Start + matchRange.Length, "</backcolor>");
				result = result.Insert(matchRange.Start, string.Format("<backcolor={0}>", MatchColor));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnApplyFilter(ApplyFilterEventArgs args)
		{
			string text = args.Value;

			TreeList.BeginUpdate();
			try
			{
				if (string.IsNullOrEmpty(text))
				{
					// Empty text makes every node visible and clears all match ranges.
					TreeList.NodesIterator.DoOperation(delegate (TreeListNode node)
                    {
						node.Visible = true;
						CustomTreeListNode customTreelistNode = node as CustomTreeListNode;
						if (customTreelistNode != null)
							customTreelistNode.MatchRange = null;
                    });
				}
				else
				{
					// Regex.Escape makes the search text match literally.
					Regex regex = new Regex(Regex.Escape(text), RegexOptions.IgnoreCase);

					// Only top-level nodes are listed here, and recursion covers the descendants.
					// Every node must be a CustomTreeListNode, or the cast throws.
					foreach (CustomTreeListNode node in this.TreeList.Nodes)
					{
						this.FilterNodeByRegex(node, (n) => FilterNode(n, regex, args));
					}
				}
			}
			finally
			{
				// Runs even when filtering throws.
				TreeList.EndUpdate();
				NavigateToFirstRow();
			}

			// After the filter is cleared, the first selected node is scrolled into view.
			if (string.IsNullOrEmpty(text) && this.TreeList.Selection.Count > 0)
            {
				this.TreeList.MakeNodeVisible(this.TreeList.Selection[0]);
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool FilterNodeByRegex(CustomTreeListNode node, Action<CustomTreeListNode> filterAction)
		{
			// Made visible first, so a node whose text is null is never hidden.
			node.Visible = true;
			bool hasChildVisible = false;
			// A node that reports children but holds none is expanded before its child collection
			// is checked again.
			if (node.HasChildren && (node.Nodes == null || node.Nodes.Count == 0))
			{
				node.Expanded = true;
			}

			if (node.Nodes != null && node.Nodes.Count > 0)
			{
				foreach (CustomTreeListNode innerNode in node.Nodes)
				{
					hasChildVisible |= this.FilterNodeByRegex(innerNode, filterAction);

				}
			}

			// Runs after the children, so a parent's visibility can include its descendants. For
			// example, a parent with no match but a matching child stays visible and expanded.
			filterAction(node);
			node.Visible = node.Visible || hasChildVisible;
			if (node.Visible)
			{
				node.Expanded = true;
			}

			return node.Visible;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FilterNode(CustomTreeListNode node, Regex regex, ApplyFilterEventArgs args)
		{
			Match match = GetMatch(node, regex);
			// Null text leaves the node uncounted and its MatchRange unchanged.
			if (match == null)
				return;

			node.Visible = match.Success;
			if (node.Visible)
            {
				args.FilteredCount++;
            }

			// Counts add to the values already on the args. Every node with text adds to the
			// total, and only matching nodes add to the filtered count.
			args.TotalCount++;
			node.MatchRange = match.Success ? new TextRange(match.Index, match.Length) : null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Match GetMatch(CustomTreeListNode node, Regex regex)
        {
			string text = GetNodeText(node);
			return text is null ? null : regex.Match(text);
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void NavigateToFirstRow()
		{
			if (TreeList.FocusedNode == null)
				return;

			if (TreeList.ViewInfo.RowHeight <= 0)
				TreeList.ViewInfo.CalcViewInfo();

			// Centers the focused node. For example, a height of 400, a row height of 20 and a
			// visible index of 30 give a top index of 20, and an index of 5 is clamped to 0. A
			// non-positive row height is recalculated first so the division has a real row height.
			var top = TreeList.GetVisibleIndexByNode(TreeList.FocusedNode) - TreeList.Height / TreeList.ViewInfo.RowHeight / 2;
			TreeList.TopVisibleNodeIndex = top < 0 ? 0 : top;
        }
    }
}
