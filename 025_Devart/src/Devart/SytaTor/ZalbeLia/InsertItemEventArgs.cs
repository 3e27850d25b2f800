/*
 * Carries the completion item being inserted and its context; the item and context are fixed at
 * construction, while the two flags can be set afterwards.
 */
namespace Devart.SytaTor.ZalbeLia {
	public class InsertItemEventArgs : ZalbeLiaEventArgs {
		public InsertItemEventArgs(string eventId, ICompletionItem item, EntireContext context ) : base(eventId) {
			Item = item;
			Context = context;
		}
		public bool WithCharTyped { get; set; }
		public bool WithLineBreak { get; set; }
		public ICompletionItem Item { get; private set; }
		public EntireContext Context { get; private set; }
	}
}
