using Devart.SytaTor.VersionControl.ViewModels;

namespace Devart.SytaTor.VersionControl.UI
{
  /// <summary>
  /// The proxy settings under the name the proxy editor binds: 052's ProxyInfoViewModel, whose user and password
  /// the editor reaches as its credentials.
  /// </summary>
  internal class ProxySettingsModel : ProxyInfoViewModel
  {
    public AuthenticationInfoViewModel GetCredentials()
    {
      return AuthenticationInfo;
    }
  }
}
