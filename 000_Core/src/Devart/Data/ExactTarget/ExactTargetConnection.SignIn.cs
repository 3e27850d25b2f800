using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// The ExactTarget connection's sign-in, which no file held (ConnectionBase calls it on Prepare
  /// and again when IsSessionLost says the token expired): a user name and password sign in with
  /// every request at the Url setting's SOAP address; an App Center client first asks the token
  /// service for a token (its legacy token goes in the SOAP header) and then calls the Url setting's
  /// address, else the service's own. Requests go through the proxy settings, if any.
  /// </summary>
  internal sealed partial class ExactTargetConnection
  {
    protected override void ResetConnection()
    {
      IExactTargetSettings settings = (IExactTargetSettings)Options;
      iwebproxy = settings.CreateProxy();
      if (settings.AuthenticationType == AuthenticationType.AppCenterClient)
        RequestToken(settings);
      string url = string.IsNullOrEmpty(settings.ServerUrl) ? "https://webservice.exacttarget.com/Service.asmx" : settings.ServerUrl;
      webServiceUri = new Uri(url.Contains("://") ? url : "https://" + url);
    }

    private void RequestToken(IExactTargetSettings settings)
    {
      JObject body = new JObject();
      body["clientId"] = settings.ClientId;
      body["clientSecret"] = settings.ClientSecret;
      if (!string.IsNullOrEmpty(RefreshKey))
        body["refreshToken"] = RefreshKey;
      string host = settings.Mode ? "auth-test.exacttargetapis.com" : "auth.exacttargetapis.com";
      HttpWebRequest request = CreateWebRequest("https://" + host + "/v1/requestToken?legacy=1");
      request.Method = "POST";
      request.ContentType = "application/json";
      byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
      using (Stream stream = request.GetRequestStream())
        stream.Write(bytes, 0, bytes.Length);
      JObject answer;
      using (WebResponse response = request.GetResponse())
      using (StreamReader reader = new StreamReader(response.GetResponseStream()))
        answer = JObject.Parse(reader.ReadToEnd());
      accessToken = (string)answer["accessToken"] ?? string.Empty;
      RefreshKey = (string)answer["refreshToken"] ?? string.Empty;
      legacyAuthToken = (string)answer["legacyToken"] ?? string.Empty;
      if (legacyAuthToken.Length == 0)
        throw new ExactTargetException("The token service gave no token.");
    }
  }
}
