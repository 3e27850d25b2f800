using System;

namespace Devart.Common
{
  /// <summary>What a provider tells of itself: its namespace, its name and its default port.</summary>
  internal abstract class DAConfiguration
  {
    protected DAConfiguration(string providerNamespace, string name, int defaultPort)
    {
      ProviderNamespace = providerNamespace;
      Name = name;
      DefaultPort = defaultPort;
    }

    public string ProviderNamespace { get; private set; }
    public string Name { get; private set; }
    public int DefaultPort { get; private set; }
  }
}
