using System;
using System.Collections.Generic;
using Devart.Data.Marketo.Types;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Marketo
{
  /// <summary>
  /// The Marketo REST connection (MarketoConnection2) as its commands and readers see it: its
  /// public calls, under its own names (the callers' GetObject/GetMarketoData/SendRequest =
  /// FetchPage, hf = CreateBulkExport, hg = ReadExportResults, GetObjectStore/Metadata =
  /// ToDataReader, MinDate = GetLastActivityDate).
  /// </summary>
  internal interface IMarketoClient : IDataCommand
  {
    MarketoObjectStore ToDataReader();

    MarketoResponse FetchPage(PagedGetRequest cmd, IParameterCollection parameters);

    JArray CreateBulkExport(MarketoCommandBase cmd, IParameterCollection parameters);

    IEnumerable<MarketoResult> ReadExportResults(RequestBody cmd, IParameterCollection parameters);

    IEnumerable<MarketoResult> ReadAllResults(RequestBody cmd, IReadOnlyParameterCollection parameters);

    DateTime GetLastActivityDate();
  }
}
