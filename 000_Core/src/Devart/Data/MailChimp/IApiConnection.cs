using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimp
{
  /// <summary>
  /// The MailChimp inner connection as its commands and readers call it (the counterpart of
  /// Bigcommerce's IBigcommerceConnection): the command contract plus the service calls, each sending
  /// one request built from its settings and the command's parameters. MailChimpConnection implements it.
  /// </summary>
  internal interface IApiConnection : IDataCommand, IDisposable
  {
    string GetApiKey();

    JToken ExecuteRequest(ApiRequestSettings request, IParameterCollection parameters);

    JToken SendRequest(ApiRequestSettings request, IParameterCollection parameters);

    JToken SendQuery(ApiRequestSettings request, IParameterCollection parameters);

    void Submit(ApiRequestSettings request, IParameterCollection parameters);
  }
}
