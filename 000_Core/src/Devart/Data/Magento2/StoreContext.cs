using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Magento2
{
  /// <summary>
  /// The REST inner connection as the Magento commands and readers see it (the counterpart of 088's
  /// RequestContext): each request built by MagentoRequestBuilder is sent with its parameters and the service's
  /// JSON answer handed back. Devart.Data.Magento2.MagentoConnection implements it.
  /// </summary>
  internal interface StoreContext : IDataCommand, IDisposable
  {
    JToken ExecuteRequest(MagentoRequestBuilder request, IParameterCollection parameters);

    JToken ExecuteGet(MagentoRequestBuilder statement, IParameterCollection parameters);

    JToken ExecutePut(MagentoRequestBuilder statement, IParameterCollection parameters);

    void SendRequestNoResult(MagentoRequestBuilder statement, IParameterCollection parameters);
  }
}
