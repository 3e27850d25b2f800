using System;

namespace Devart.SytaTor
{
  /// <summary>
  /// Loads the summary of the objects of one type for the summary window, one request at a time
  /// on a worker; each request ends with GetSummaryInfoCompleted carrying the caller's user state.
  /// </summary>
  public interface ISummaryController
  {
    event EventHandler<GetSummaryInfoEventArgs> GetSummaryInfoCompleted;

    /// <summary>Whether a request is running.</summary>
    bool IsBusy { get; }

    void GetSummaryInfoAsync(object userState, ISummaryObject summaryObject, SummaryTypes summaryType, bool changeObject);

    /// <summary>The same for an object named in the history: found again by its owner's and its own names on the connection.</summary>
    void GetSummaryInfoAsync(object userState, IDataConnectionSupport connectionSupport, string ownerName, string ownerType, string objectName, string itemType, SummaryTypes summaryType, bool changeObject);

    void CancelAsync(object userState);

    /// <summary>The object one level up (Navigate Up); null at the top.</summary>
    ISummaryObject GetParent(ISummaryObject summaryObject);

    int GetIconIndex(ISummaryObject summaryObject);
  }
}
