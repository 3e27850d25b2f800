using System;

namespace Devart.SytaTor.VersionControl.VaultProxy
{
  /// <summary>
  /// Where the client libraries of one Vault version lie, and the application domain that loads them.
  /// </summary>
  [Serializable]
  public class BindingInfo
  {
    public string Subfolder { get; set; }

    public Version ExactVaultVersion { get; set; }

    [NonSerialized]
    private AppDomain cachedDomain;

    public AppDomain CachedDomain
    {
      get { return cachedDomain; }
      set { cachedDomain = value; }
    }
  }
}
