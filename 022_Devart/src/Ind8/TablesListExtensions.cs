/*
 * Declares the contracts around the tables list: the list itself, which takes nodes and a waitable
 * and raises DragDropHandlerChanged; a disposable subscriber that attaches to and detaches from an
 * IHostManager; event data pairing a node with a boolean state; a source of TextColor lists; the
 * data provider from which children, tables, row height, indent, cell controls and values are
 * read, and which raises Invalidated; and a command target that updates and invokes shell
 * commands.
 */
using System.Collections.Generic;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Ind8
{
	internal interface ITablesList {
		void Add(Ind8.TablesListNode node);
		void Clear();
		void SetWaitable(Devart.Shell.IWaitable waitable);
		event System.EventHandler<Ind8.onlA> DragDropHandlerChanged;
	}
	internal interface IHostManagerSubscriber : System.IDisposable {
		void Subscribe(Devart.SytaTor.ZalbeLia.IHostManager hostManager);
		void Unsubscribe(Devart.SytaTor.ZalbeLia.IHostManager hostManager);
	}
	internal class NodeEventArgs : System.EventArgs {
		private readonly bool state;
		private readonly Ind8.TablesListNode node;
		public NodeEventArgs(Ind8.TablesListNode eventNode, bool eventState){
			state = eventState;
			node = eventNode;
		}
		public bool GetState() {
			return state;
		}
		public Ind8.TablesListNode GetNode() {
			return node;
		}
	}
	internal interface ITextColorsProvider {
		List<TextColor> GetTextColors();
	}
	internal interface ITablesListDataProvider : Devart.Shell.IWaitable {
		event System.EventHandler Invalidated;
		Devart.SytaTor.ZalbeLia.Core.Features.Common.Interfaces.DeclarationModelListResult GetChildren(Devart.SytaTor.ICompletionItem item);
		OnEj GetMainTable();
		OnEj GetTableForItem(Devart.SytaTor.ICompletionItem item);
		int GetRowHeight();
		int GetTablesIndent();
		dnsc GetControl(Devart.SytaTor.ICompletionItem item, Ind8.ColumnInfo column);
		bool IsWholeRowOccupying(Devart.SytaTor.ICompletionItem item, Ind8.ColumnInfo column);
		bool IsExpandedByDefault(Devart.SytaTor.ICompletionItem item);
		bool NeedFilterChildren(Devart.SytaTor.ICompletionItem item);
		/// <summary>
		/// Generic, so the caller chooses the type that the value for a given item and column is
		/// read as.
		/// </summary>
		TValue GetValue<TValue>(Devart.SytaTor.ICompletionItem item, Ind8.ColumnInfo column);
	}
	internal interface ITablesListCommandTarget : Devart.Shell.ICommandTarget {
		bool IsAvaliable {
			get;
		}
		void UpdateCommand(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object parameter);
		void InvokeCommand(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object parameter);
	}
}
