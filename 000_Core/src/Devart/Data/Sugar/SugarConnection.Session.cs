using System.Collections.Generic;
using System.IO;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Sugar
{
  /// <summary>
  /// The half of 105's SugarConnection that no file holds, written from its callers: the sign-in (the
  /// service's OAuth password grant, whose access token every request then carries as OAuth-Token), the
  /// signed-in user's id (getuserid), a record's create or update (GetText, GetTextAt: its id back) and
  /// delete (CheckExists), and the paged reader's request. Requests go under RestUrl, the Server setting's
  /// address.
  /// </summary>
  internal partial class SugarConnection
  {
    protected override void ResetConnection()
    {
      client = new Devart.Data.Rest.RestClient(options.CreateProxy(), options.GetIgnoreCertificateUntrusted(), options.GetIgnoreCertificateNameMismatch());
      JObject grant = new JObject();
      grant["grant_type"] = "password";
      grant["client_id"] = "sugar";
      grant["client_secret"] = "";
      grant["username"] = options.GetUserId();
      grant["password"] = options.GetPassword();
      grant["platform"] = "base";
      JToken answer = Send(RestUrl + "/oauth2/token", "POST", grant.ToString(), false);
      token = answer == null ? null : (string)answer["access_token"];
      if (string.IsNullOrEmpty(token))
        throw new SugarException("The service gave no access token.");
    }

    private string GetCurrentUserId()
    {
      JToken answer = Send(RestUrl + "/me", "GET", null, true);
      return answer == null ? null : (string)answer.SelectToken("current_user.id");
    }

    /// <summary>Creates a record (no id) or updates the record of the id; the service's id of the record.</summary>
    private string SaveRecord(string module, string json, string id)
    {
      string url = RestUrl + "/" + module + (id == null ? "" : "/" + System.Uri.EscapeDataString(id));
      JToken answer = ExecuteWithRetry<JToken>(() => Send(url, id == null ? "POST" : "PUT", json, true));
      return answer == null ? null : (string)answer["id"];
    }

    /// <summary>Deletes the record of the id; the id the service answers with, null when none.</summary>
    private string DeleteRecord(string module, string id)
    {
      string url = RestUrl + "/" + module + "/" + System.Uri.EscapeDataString(id);
      JToken answer = ExecuteWithRetry<JToken>(() => Send(url, "DELETE", null, true));
      return answer == null || answer.Type != JTokenType.Object ? null : (string)answer["id"];
    }

    private JToken Send(string url, string method, string body, bool signed)
    {
      Dictionary<string, string> headers = new Dictionary<string, string>();
      if (signed)
        headers.Add("OAuth-Token", token);
      Stream stream = body == null ? null : ToMemoryStream(body);
      try
      {
        HttpWebResponse response = client.SendRequest(url, method, stream, body == null ? null : "application/json", headers, null, CommandTimeout, null, null, null);
        return client.ParseResponseToken(response, true);
      }
      finally
      {
        if (stream != null)
          stream.Dispose();
      }
    }
  }
}
