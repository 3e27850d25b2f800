// The connection's metadata provider, on the session's client (written from SalesforceConnection2.GetMetadataProvider, its only caller).
namespace Devart.Data.Salesforce
{
  internal sealed class SalesforceMetadataProvider
  {
    public SalesforceMetadataProvider(ISalesforceClient client)
    {
      Client = client;
    }

    public ISalesforceClient Client { get; }
  }
}
