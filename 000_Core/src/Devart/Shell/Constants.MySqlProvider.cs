using System;

namespace Devart.Shell
{
  /// <summary>
  /// The id of the studio's MySQL provider, under which its container is found (006's profiler and
  /// history serializer, 019's security pages ask it for the provider's services). No file holds the
  /// provider's id, so this one is the studio's own, as are the ids of its module, SQL document factory
  /// and language service.
  /// </summary>
  internal static partial class Constants
  {
    internal const string MySqlProviderIdString = "C5A0B136-CDED-4A8B-A374-957139FDACE2";

    internal static readonly Guid MySqlProviderId = new Guid(MySqlProviderIdString);

    internal static readonly Guid ModuleIdMySqlProvider = new Guid("B7DD02E9-8C39-48CD-BDF1-8BF5BFAD50DE");

    internal static readonly Guid MySqlDocumentFactoryId = new Guid("79D1C50A-B0D7-4BA0-8657-7D09B1B54781");

    internal static readonly Guid LanguageServiceIdMySql = new Guid("85B48BA2-B274-427B-8C11-16F45FB3CAE6");
  }
}
