using System;
using System.Collections;
using System.ComponentModel;
using Devart.Shell;

namespace Devart.SytaTor.Projects
{
  /// <summary>
  /// The build configurations of a project (Debug, Release...): the list, the active one, and the
  /// events of their changes. Enumerates the configurations.
  /// </summary>
  public interface IProjectConfigurationProvider : IEnumerable, ICloneable
  {
    IProjectConfiguration this[int index] { get; }

    int ConfigurationCount { get; }

    IProjectConfiguration ActiveConfiguration { get; set; }

    event EventHandler<ConfigurationChangedEventArgs> ActiveConfigurationChanged;

    event CollectionChangeEventHandler ConfigurationsChanged;

    /// <summary>Adds a configuration of the name, a copy of copyFrom when given.</summary>
    IProjectConfiguration AddConfiguration(string name, IProjectConfiguration copyFrom);

    IProjectConfiguration FindConfiguration(string name);

    void RemoveConfiguration(IProjectConfiguration configuration);

    void RemoveConfiguration(int index);

    void ClearConfigurations();

    /// <summary>The index of the configuration of the name (any case); -1 when there is none.</summary>
    int IndexOf(string configurationName);

    /// <summary>Replaces the configurations by copies of the source's, its active one made active.</summary>
    void Reload(IProjectConfigurationProvider source);
  }
}
