/*
 * Lists whether a query builder is valid, not connected, or failed parsing.
 */
#region Using Directives


#endregion

namespace Devart.SytaTor
{
  internal enum QueryBuilderState
  {
    Valid,
    NotConnected,
    ParsingFailed
  }
}
