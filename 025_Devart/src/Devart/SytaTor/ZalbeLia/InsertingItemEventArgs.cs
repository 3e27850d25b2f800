/*
 * Event data for an item about to be inserted. The item, the start and end points of the span, and
 * the insert mode are fixed at construction. A column picker model can be attached later.
 */
namespace Devart.SytaTor.ZalbeLia {
    using System.Drawing;
    using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

	internal class InsertingItemEventArgs : ZalbeLiaEventArgs {
		ICompletionItem item;
        Point start, end;
        InsertItemMode insertItemMode;
        
        public InsertingItemEventArgs(string eventId, ICompletionItem item, Point start, Point end, InsertItemMode insertItemMode) : base(eventId) {
			this.item = item;
            this.start = start;
            this.end = end;
            this.insertItemMode = insertItemMode;
		}

		public ICompletionItem Item {
			get { return item; }
		}

        public ColumnPickerModel ColumnPicker { get; set; }

        /// <summary>
        /// True only when a picker is attached and reports picked items; a null picker gives false
        /// instead of throwing.
        /// </summary>
        public bool ContainsPickedItems 
        {
            get { return ColumnPicker != null && ColumnPicker.IsItemsPicked; }
        }

        public Point Start
        {
            get { return start; }
        }

        public Point End
        {
            get { return end; }
        }

        public InsertItemMode InsertItemMode
        {
            get { return insertItemMode; }
        }
    }
}
