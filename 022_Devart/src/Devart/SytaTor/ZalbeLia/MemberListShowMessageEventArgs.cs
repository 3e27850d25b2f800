/*
 * Carries a member-list message together with the completion item, two points and the insert mode
 * passed to the constructor. The constructor does not set the column picker, so it stays null
 * until assigned through its property.
 */
using System.Drawing;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia
{
	class MemberListShowMessageEventArgs : ZalbeLiaEventArgs
	{
		private ICompletionItem item;

		private Point position;

		private Point caretPosition;

		private InsertItemMode insertMode;

		private ColumnPicker columnPicker;

		public MemberListShowMessageEventArgs(string message, ICompletionItem completionItem, Point position, Point caretPosition, InsertItemMode insertMode)
			: base(message)
		{
			this.item = completionItem;
			this.position = position;
			this.caretPosition = caretPosition;
			this.insertMode = insertMode;
		}

		/// <summary>
		/// The getters are methods rather than properties and return the constructor values
		/// unchanged.
		/// </summary>
		public ICompletionItem CompletionItem()
		{
			return this.item;
		}

		public ColumnPicker ColumnPicker
		{
			get
			{
				return this.columnPicker;
			}
			set
			{
				this.columnPicker = value;
			}
		}

		public bool ColumnPickerDisplayed()
		{
			// False when no picker is assigned; otherwise the picker itself decides.
			return this.ColumnPicker != null && this.ColumnPicker.ColumnPickerDisplayed();
		}

		public Point Position()
		{
			return this.position;
		}

		public Point CaretPosition()
		{
			return this.caretPosition;
		}

		public InsertItemMode InsertItemMode()
		{
			return this.insertMode;
		}
	}
}
