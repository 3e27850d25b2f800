using System;

namespace Devart.Data.Zoho.APIVersion1
{
  /// <summary>
  /// The API 1 inner connection as its readers and metadata loader see it (the counterpart of the
  /// classic FreshBooks RecordContext): the service's base address and the account's time zone.
  /// ZohoProvider implements it.
  /// </summary>
  internal interface ZohoConnectionOptions : IDataCommand, IDisposable
  {
    string BaseUrl { get; }

    TimeZoneInfo TimeZone { get; }
  }
}
