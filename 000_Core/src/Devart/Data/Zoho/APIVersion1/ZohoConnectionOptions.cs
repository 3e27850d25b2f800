using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// The API 1 inner connection as its readers and metadata loader see it (the counterpart of the
  /// classic FreshBooks RecordContext): the service's base address, the account's time zone, and
  /// the request that readers and the metadata loader send. ZohoProvider implements it.
  /// </summary>
  internal interface ZohoConnectionOptions : IDataCommand, IDisposable
  {
    string BaseUrl { get; }

    TimeZoneInfo TimeZone { get; }

    JToken Request(string url);
  }
}
