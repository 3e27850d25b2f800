/*
 * Event arguments for inserting a completion item. The item and its context are fixed at
 * construction, while the two flags start false and are set through their public setters.
 */
using Devart.SytaTor.SqlParser.SqlTypes;

namespace Devart.SytaTor.ZalbeLia
{
	public class InsertItemEventArgs : ZalbeLiaEventArgs
	{
		bool _withCharTyped;
		bool _withLineBreak;
		ICompletionItem _item;
		EntireContext _context;

		public InsertItemEventArgs(string eventId, ICompletionItem item, EntireContext context)
			: base(eventId)
		{
			Item = item;
			Context = context;
		}

		public bool WithCharTyped
		{
			get { return _withCharTyped; }
			set { _withCharTyped = value; }
		}

		public bool WithLineBreak
		{
			get { return _withLineBreak; }
			set { _withLineBreak = value; }
		}

		public ICompletionItem Item
		{
			get { return _item; }
			private set { _item = value; }
		}

		public EntireContext Context
		{
			get { return _context; }
			private set { _context = value; }
		}
	}
}
