/*
 * Carries the data of a completion-item insertion event: the text given to the base class, the
 * chosen completion item, start and end points and an insert mode, all fixed at construction. The
 * item state is the only field with a setter; it starts null and is assigned later through
 * SetItemState, and IsItemStateValid reads it back.
 */
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
namespace CompletionEvents
{
	using Devart.SytaTor;
	using Devart.SytaTor.ZalbeLia;
	using System.Drawing;
	internal class CompletionInsertEventArgs : ZalbeLiaEventArgs
	{
		private ICompletionItem completionItem;
		/// <summary>
		/// Start and end points of the insertion, kept exactly as passed in; the constructor does
		/// not check their order.
		/// </summary>
		private System.Drawing.Point startPoint;
		private System.Drawing.Point endPoint;
		private InsertItemMode insertMode;
		private KESnn0HcVTTWDSQJJwh.CompletionItemState itemState;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CompletionInsertEventArgs(string text, ICompletionItem item, System.Drawing.Point start, System.Drawing.Point end, InsertItemMode mode) : base(text)
		{
			completionItem = item;
			startPoint = start;
			endPoint = end;
			insertMode = mode;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public ICompletionItem GetCompletionItem()
		{
			return completionItem;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public KESnn0HcVTTWDSQJJwh.CompletionItemState GetItemState()
		{
			return itemState;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public void SetItemState(KESnn0HcVTTWDSQJJwh.CompletionItemState state)
		{
			// Overwrites any earlier state; passing null makes IsItemStateValid return false
			// again.
			itemState = state;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public bool IsItemStateValid()
		{
			// False while no state has been set; otherwise the answer comes from the state's own
			// f1v5JlZZvb check, which is only reached when the state is non-null.
			return GetItemState() != null && GetItemState().f1v5JlZZvb();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public System.Drawing.Point GetStartPoint()
		{
			return startPoint;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public System.Drawing.Point GetEndPoint()
		{
			return endPoint;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[System.Runtime.CompilerServices.SpecialName]
		public InsertItemMode GetInsertMode()
		{
			return insertMode;
		}
	}
}
