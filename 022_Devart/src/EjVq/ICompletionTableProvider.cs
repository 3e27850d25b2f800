/*
 * Supplies a completion list with its main and per-item tables, row height, indent, cell controls
 * and typed cell values, and raises Invalidated to signal listeners.
 */
using Devart.SytaTor;
using Devart.Shell;
using System;

namespace EjVq
{
	internal interface ICompletionTableProvider : IWaitable
	{
		event EventHandler Invalidated;

		bool CanExpand(ICompletionItem item);

		eJdU GetMainTable();

		eJdU GetTableForItem(ICompletionItem item);

		int GetRowHeight();

		int GetTablesIndent();

		MJ0m GetControl(ICompletionItem item, WJdX column);

		bool IsExpandedByDefault(ICompletionItem item);

		bool NeedFilterChildren(ICompletionItem item);

		T GetValue<T>(ICompletionItem item, WJdX column);
	}
}
