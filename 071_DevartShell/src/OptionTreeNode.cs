/*
 * A node of the options page tree that holds a page's identifiers and display data, its ordered
 * children, and a parent link that AddSubNode sets.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;
using DevExpress.Utils;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors;
using DevExpress.XtraVerticalGrid;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraVerticalGrid.EditorButtons;
using DevExpress.XtraVerticalGrid.Editors;
using DevExpress.XtraVerticalGrid.Events;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Interfaces;
using Devart.Common;

namespace Devart.Shell
{
	#region Class OptionTreeNode
	internal sealed class OptionTreeNode
	{
		public readonly string Name;
		public readonly string PageId;
		public readonly Guid PageGuid;
		public readonly Guid ModuleId;
		public readonly string DisplayName;
		public readonly int Position;
		public readonly Guid ContainerId;

		public readonly List<OptionTreeNode> SubNodes;
		public OptionTreeNode ParentNode;

		public OptionTreeNode(string name, string pageId, Guid pageGuid, Guid moduleId, string displayName, int position, Guid containerId)
		{
			Name = name;
			PageId = pageId;
			PageGuid = pageGuid;
			ModuleId = moduleId;
			DisplayName = displayName;
			Position = position;
			ContainerId = containerId;
			SubNodes = new List<OptionTreeNode>();
		}

		/// <summary>
		/// Children with a non-negative Position come first in ascending order, and a new node goes
		/// after any existing equal positions. Negative-position children follow, ordered by
		/// DisplayName with culture-sensitive string.Compare, and a new node again goes after equal
		/// names. For example, with children at positions 0 and 2 and an unpositioned "Beta", a
		/// node at position 1 goes to index 1, and an unpositioned "Alpha" goes just before "Beta".
		/// </summary>
		public void AddSubNode(OptionTreeNode node)
		{
			int i = 0;
			if (node.Position < 0)
			{
				while (i < SubNodes.Count)
				{
					OptionTreeNode child = SubNodes[i];
					if (child.Position >= 0)
						i++;
					else if (string.Compare(node.DisplayName, child.DisplayName) >= 0)
						i++;
					else
						break;
				}
			}
			else
			{
				while (i < SubNodes.Count && SubNodes[i].Position > -1 && node.Position >= SubNodes[i].Position)
					i++;
			}
			SubNodes.Insert(i, node);
			node.ParentNode = this;
		}
	}
	#endregion
}
