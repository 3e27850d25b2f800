// Stand-in for VaultClientNetLib.ClientService.VaultService, the Vault server's web service. No Vault server can be had here: the stand-in asks the address and fails as a client does when no Vault service answers there.
using System;
using System.Net;

namespace VaultClientNetLib.ClientService
{
  public class VaultService
  {
    public string Url { get; set; }

    /// <summary>The versions of those given that the server takes. Throws WebException when nothing answers at Url, NotSupportedException when something does (the service's protocol is not part of this stand-in).</summary>
    public int[] ValidateServiceVersions(int[] versions)
    {
      var request = WebRequest.Create(Url);
      request.Method = "HEAD";
      request.Timeout = 10000;
      using (request.GetResponse())
      {
      }
      throw new NotSupportedException("The Vault web service at " + Url + " is not supported by this build.");
    }
  }
}
