using System;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>The active configuration of a project has changed to the given one.</summary>
  public class ConfigurationChangedEventArgs : EventArgs
  {
    private readonly IProjectConfiguration configuration;

    public ConfigurationChangedEventArgs(IProjectConfiguration configuration)
    {
      this.configuration = configuration;
    }

    public IProjectConfiguration Configuration
    {
      get { return configuration; }
    }
  }
}
