/*
 * Feeds a tree table per item: expandability, default expansion, child filtering, tables, cell
 * controls and typed values, plus row height and indent, and an Invalidated event.
 */
using System;
using Devart.Shell;
using oG1w;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal interface ITreeTableDataSource : IWaitable
	{
		bool CanExpand(ICompletionItem item);
		SDVP GetMainTable();
		SDVP GetTableForItem(ICompletionItem item);
		int GetRowHeight();
		int GetTablesIndent();
		TDVi GetControl(ICompletionItem item, WDTE column);
		bool IsExpandedByDefault(ICompletionItem item);
		bool NeedFilterChildren(ICompletionItem item);
		T GetValue<T>(ICompletionItem item, WDTE column);
		event EventHandler Invalidated;
	}
}
