using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// The "ItemInserted" event of a window's controllers: the member list item that was inserted,
  /// the member list view model it was picked from, and whether a typed character inserted it
  /// (022's SmartTagController reads these).
  /// </summary>
  public class InsertItemEventArgs : ZalbeLiaEventArgs
  {
    public InsertItemEventArgs(string eventId, ICompletionItem item, MemberListViewModel viewModel)
      : base(eventId)
    {
      Item = item;
      ViewModel = viewModel;
    }

    public ICompletionItem Item { get; private set; }

    public MemberListViewModel ViewModel { get; private set; }

    public bool WithCharTyped { get; set; }
  }
}
