using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.SytaTor.Resources;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// Copies a node under a new parent and hierarchy.
    /// </summary>
    internal interface ICloneableNode
    {
        INode Clone(INode parentNode, IHierarchy hierarchy);
    }

    internal interface IColorizedItem
    {
        List<TextColor> TextColors { get; }
    }

    /// <summary>
    /// Supplies layout, rows and cell controls for a tree table view.
    /// </summary>
    internal interface ITreeTableView
    {
        TreeTable GetMainTable();
        TreeTable GetTableForItem(object item);
        System.Collections.IList GetChildren(object item);
        int GetRowHeight();
        int GetTablesIndent();
        TreeCellControl GetControl(object item, TreeTableColumn column);
        /// <summary>
        /// Number of columns a cell spans for the given item.
        /// </summary>
        int GetColSpan(object item, TreeTableColumn column);
        bool IsExpandedByDefault(object item);
		bool NeedFilterChildren(object item);
		T GetValue<T>(object item, TreeTableColumn column);
	}
    
    /// <summary>
    /// defines object which can be on place where hierarchy standard commands
    /// can be used
    /// </summary>
    internal interface IHierarchyCommandTarget: ICommandTarget
	{
		/// <summary>
		/// avaliable status
		/// </summary>
		bool IsAvaliable { get; }
		/// <summary>
		/// updates command status
		/// </summary>
		/// <param name="command"></param>
		/// <param name="status">current command status</param>
		/// <param name="instance">hierarchy object</param>
		void UpdateCommand(ICommand command, ref CommandStatus status, object instance);
		/// <summary>
		/// invokes command
		/// </summary>
		/// <param name="command"></param>
		/// <param name="status">current command status</param>
		/// <param name="instance">hierarchy object</param>
		void InvokeCommand(ICommand command, ref CommandStatus status, object instance);
	}
}
