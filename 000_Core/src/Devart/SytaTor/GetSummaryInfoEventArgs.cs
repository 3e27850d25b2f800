using System;
using System.ComponentModel;

namespace Devart.SytaTor
{
  /// <summary>The end of a summary controller's request: the object and what was loaded for it.</summary>
  public class GetSummaryInfoEventArgs : AsyncCompletedEventArgs
  {
    private readonly ISummaryObject summaryObject;
    private readonly ISummaryInfo summaryInfo;

    public GetSummaryInfoEventArgs(ISummaryObject summaryObject, ISummaryInfo summaryInfo, Exception error, bool cancelled, object userState)
      : base(error, cancelled, userState)
    {
      this.summaryObject = summaryObject;
      this.summaryInfo = summaryInfo;
    }

    public ISummaryObject SummaryObject
    {
      get { return summaryObject; }
    }

    public ISummaryInfo SummaryInfo
    {
      get { return summaryInfo; }
    }
  }
}
