/*
 * Adds three view commands to a declaration-view context menu: sort alphabetically, sort by object
 * type, and group by object type. All three share one execute handler and one update handler. The
 * update handler shows and enables them only for a node whose hierarchy is a
 * DeclarationViewHierarchy, and checks the one that matches the current NodesKind. The execute
 * handler sets NodesKind from the command's name. A multi-selection, passed as an IList, disables
 * them.
 */
using System;
using System.Collections;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Repository;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Projects
{
	/// <summary>
	/// Provides context menu for ObjectView window.
	/// </summary>
	public class ObjectViewHierarchyPopupProvider : HierarchyPopupProvider
	{
		protected const int SpecificMenuPosition = 1500;
		
		#region Construction
		
		public ObjectViewHierarchyPopupProvider(Type hierarchyType)
			: base(hierarchyType)
		{ }
	
		#endregion
		
		#region Implementation
		
		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			// The base commands are registered before the three view commands at positions 1510,
			// 1520 and 1530.
			base.Initialize(commandGroup, commandPrefix);

			RegisterCommandInfo("SortAlphabetically", "Project", 1510, CommandBarControlType.Default);
			RegisterCommandHandlers("SortAlphabetically", "Project", 
				new CommandHandler(this.onSortNodesAction),
				new CommandHandler(this.onUpdateSortNodesAction));

			RegisterCommandInfo("SortByObjectType", "Project", 1520, CommandBarControlType.Default);
			RegisterCommandHandlers("SortByObjectType", "Project", 
				new CommandHandler(this.onSortNodesAction),
				new CommandHandler(this.onUpdateSortNodesAction));

			RegisterCommandInfo("GroupByObjectType", "Project", 1530, CommandBarControlType.Default);
			RegisterCommandHandlers("GroupByObjectType", "Project", 
				new CommandHandler(this.onSortNodesAction),
				new CommandHandler(this.onUpdateSortNodesAction));
		}

		private void onUpdateSortNodesAction(ICommand command, ref CommandStatus status, object param)
		{
			if (param is IList)
				status = CommandStatus.Disabled;
			else
			{
				DeclarationViewHierarchy h = null;
				INode node = param as INode;
				if (node != null)
					h = node.ParentHierarchy as DeclarationViewHierarchy;
				// A null param, or a node from another hierarchy, hides and disables the command.
				command.Enabled = h != null;
				command.Visible = h != null;

				if (command.Enabled)
				{
					string cmdName = null;
					// The default branch covers Group and any other NodesKind value.
					switch (h.NodesKind)
					{
						case ObjectViewNodesKind.Name:
							cmdName = "SortAlphabetically";
							break;
						case ObjectViewNodesKind.ObjectType:
							cmdName = "SortByObjectType";
							break;
						default:
							cmdName = "GroupByObjectType";
							break;
					}
					// For example, with NodesKind Name only SortAlphabetically is checked, and the
					// other two stay unchecked.
					command.Checked = command.Name == cmdName;
				}
			}
		}

		private void onSortNodesAction(ICommand command, ref CommandStatus status, object param)
		{
			if (param is IList)
			{
				status = CommandStatus.Disabled;
				return;
			}

			// Assumes param is a node of a DeclarationViewHierarchy; the update handler keeps the
			// command disabled otherwise.
			DeclarationViewHierarchy h = (param as INode).ParentHierarchy as DeclarationViewHierarchy;
			if (command.Name == "SortAlphabetically")
				h.NodesKind = ObjectViewNodesKind.Name;
			else if (command.Name == "SortByObjectType")
				h.NodesKind = ObjectViewNodesKind.ObjectType;
			else if (command.Name == "GroupByObjectType")
				h.NodesKind = ObjectViewNodesKind.Group;
		}

		#endregion Implementation
	}
}
