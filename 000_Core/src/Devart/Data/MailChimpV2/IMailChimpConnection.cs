using System;
using Newtonsoft.Json.Linq;

namespace Devart.Data.MailChimpV2
{
  /// <summary>
  /// The MailChimp (API 2.0) inner connection as its commands and readers call it: the command
  /// contract plus the service calls of MailChimpConnection, each sending one request built from its
  /// settings and the command's parameters.
  /// </summary>
  internal interface IMailChimpConnection : IDataCommand, IDisposable
  {
    string GetApiKey();

    JToken SendRequest(ApiRequestConfig request, IParameterCollection context);

    JToken SubscribeAndReturn(ApiRequestConfig request, IParameterCollection context);

    JToken UpdateMember(ApiRequestConfig request, IParameterCollection context);

    void ExecuteAndCheck(ApiRequestConfig request, IParameterCollection context);
  }
}
