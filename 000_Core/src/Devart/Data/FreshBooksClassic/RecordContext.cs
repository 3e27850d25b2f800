using System;
using System.Xml.Linq;

namespace Devart.Data.FreshBooksClassic
{
  /// <summary>
  /// The classic FreshBooks inner connection as its commands and readers see it (the counterpart
  /// of the FreshBooks RequestContext): it sends an XML request and hands back the answer, the new id of a create or the status of a write.
  /// ClassicConnection implements it.
  /// </summary>
  internal interface RecordContext : IDataCommand, IDisposable
  {
    XDocument SendRawRequest(string request);

    string SendAndReadValue(string request);

    int SendAndCheckStatusFor(string request, string tableName);

    int SendAndCheckStatus(string request);
  }
}
