/*
 * Keeps an ordered list of project configurations and one active configuration, and reports
 * changes through two events. ConfigurationsChanged covers adds, removals and refreshes, and
 * ActiveConfigurationChanged covers the active entry. Subclasses supply CreateConfiguration, which
 * builds each entry (optionally copied from another), and CreateInstance, which Clone uses to get
 * an empty provider for the same project. While Reload runs, the loading flag holds back the
 * active-change event that AddConfiguration raises for the first entry. Listeners therefore get
 * one Refresh and one active change at the end.
 */
using System;
using System.Data.Common;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Devart.Shell;
using System.ComponentModel;

namespace Devart.SytaTor.Projects
{
  #region ProjectConfiguration
  public abstract class ProjectConfigurationProvider : IProjectConfigurationProvider
  {
    private ProjectHierarchy project;
    private List<IProjectConfiguration> configurations = new List<IProjectConfiguration>();
    private IProjectConfiguration activeConfiguration;
    private bool loading;
    private EventHandler<ConfigurationChangedEventArgs> activeConfigurationChanged;
    private CollectionChangeEventHandler configurationsChanged;

    protected ProjectConfigurationProvider(ProjectHierarchy project)
    {
      this.project = project;
    }

    /// <summary>
    /// Each entry is copied by name through AddConfiguration, and the copy at the same position as
    /// this provider's active entry becomes active in the clone. For example, with the active entry
    /// at index 1, the clone first makes index 0 active on its first add, then switches to index 1.
    /// </summary>
    public object Clone()
    {
      ProjectConfigurationProvider ret = CreateInstance(this.project);
      foreach (IProjectConfiguration configuration in configurations)
      {
        ret.AddConfiguration(configuration.Name, configuration);
        if (configuration == activeConfiguration)
          ret.ActiveConfiguration = ret[ret.ConfigurationCount - 1];
      }
      return ret;
    }

    public IProjectConfiguration this[int index]
    {
      get
      {
        return configurations[index];
      }
      set
      {
        configurations[index] = value;
      }
    }

    public int ConfigurationCount
    {
      get { return configurations.Count; }
    }

    /// <summary>
    /// Only a configuration built without a source gets ResetBuildOrder; a copy keeps its source's
    /// order. The first entry added to an empty list becomes active. Names are not checked for
    /// duplicates.
    /// </summary>
    public IProjectConfiguration AddConfiguration(string name, IProjectConfiguration copyFrom)
    {
      IProjectConfiguration newConfig = CreateConfiguration(name, copyFrom);
      if (copyFrom == null)
        newConfig.ResetBuildOrder();
      configurations.Add(newConfig);
      if (configurations.Count == 1)
      {
        activeConfiguration = newConfig;
        if (!loading)
          OnActiveConfigurationChanged(newConfig);
      }
      OnConfigurationsChanged(CollectionChangeAction.Add, newConfig);
      return newConfig;
    }
    
    /// <summary>
    /// Compares names ignoring case with the invariant culture and returns the first match, or
    /// null.
    /// </summary>
    public IProjectConfiguration FindConfiguration(string name)
    {
      for (int i = 0; i < configurations.Count; i++)
      {
        if (String.Compare(configurations[i].Name, name, StringComparison.InvariantCultureIgnoreCase) == 0)
          return configurations[i];
      }
      return null;
    }

    public void RemoveConfiguration(IProjectConfiguration configuration)
    {
      configurations.Remove(configuration);
      OnConfigurationsChanged(CollectionChangeAction.Remove, configuration);
    }

    public void RemoveConfiguration(int index)
    {
      IProjectConfiguration configuration = configurations[index];
      configurations.RemoveAt(index);
      OnConfigurationsChanged(CollectionChangeAction.Remove, configuration);
    }

    /// <summary>
    /// Clearing raises Remove for each old entry even while loading. The new active entry is
    /// matched to source.ActiveConfiguration by reference. If nothing matches, the first copy stays
    /// active as set by AddConfiguration, or null when source is empty. The finally block resets
    /// loading even if an add throws.
    /// </summary>
    public void Reload(IProjectConfigurationProvider source)
    {
      loading = true;
      try
      {
        ClearConfigurations();
        foreach (IProjectConfiguration srcCfg in (IEnumerable)source)
        {
          IProjectConfiguration newConfig = AddConfiguration(srcCfg.Name, srcCfg);
          if (srcCfg == source.ActiveConfiguration)
            activeConfiguration = newConfig;
        }
        OnConfigurationsChanged(CollectionChangeAction.Refresh, null);
        OnActiveConfigurationChanged(activeConfiguration);
      }
      finally
      {
        loading = false;
      }
    }

    #region ActiveConfiguration
    public event EventHandler<ConfigurationChangedEventArgs> ActiveConfigurationChanged
    {
      // Synchronized accessors lock on this provider instance while handlers are added or removed.
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      add { activeConfigurationChanged += value; }
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      remove { activeConfigurationChanged -= value; }
    }
    
    public IProjectConfiguration ActiveConfiguration
    {
      get
      {
        return activeConfiguration;
      }
      set
      {
        // Membership is checked by name through IndexOf, not by reference. An unknown name throws
        // before any event is raised, and assigning the current value does nothing.
        if (activeConfiguration != value)
        {
          int i = IndexOf(value.Name);
          if (i >= 0)
            activeConfiguration = value;
          else
            throw new ArgumentException("Configuration doesn't exist");
          OnActiveConfigurationChanged(activeConfiguration);
        }
      }
    }
    #endregion
    #region IEnumerable
    public IEnumerator GetEnumerator()
    {
      return configurations.GetEnumerator();
    }
    #endregion

    #region Configurations
    public event CollectionChangeEventHandler ConfigurationsChanged
    {
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      add { configurationsChanged += value; }
      [MethodImplAttribute(MethodImplOptions.Synchronized)]
      remove { configurationsChanged -= value; }
    }

    /// <summary>
    /// Removes from the end and raises Remove for each entry, then clears activeConfiguration
    /// without raising ActiveConfigurationChanged.
    /// </summary>
    public void ClearConfigurations()
    {
      for (int i = configurations.Count - 1; i >= 0; i--)
      {
        IProjectConfiguration p = configurations[i];
        configurations.RemoveAt(i);
        OnConfigurationsChanged(CollectionChangeAction.Remove, p);
      }
      activeConfiguration = null;
    }
    #endregion

    /// <summary>
    /// Unlike FindConfiguration, this ignores case using the current culture; -1 means no match.
    /// </summary>
    public int IndexOf(string configurationName)
    {
      for (int i = 0; i < configurations.Count; i++)
      {
        if (String.Compare(configurations[i].Name, configurationName, true) == 0)
          return i;
      }
      return -1;
    }

    /// <summary>
    /// Handlers are invoked only when at least one is attached; the argument may be null after
    /// Reload from an empty source.
    /// </summary>
    public void OnActiveConfigurationChanged(IProjectConfiguration configuration)
    {
      if (activeConfigurationChanged != null)
        activeConfigurationChanged(this, new ConfigurationChangedEventArgs(configuration));
    }

    public void OnConfigurationsChanged(CollectionChangeAction action, IProjectConfiguration configuration)
    {
      if (configurationsChanged != null)
        configurationsChanged(this, new CollectionChangeEventArgs(action, configuration));
    }

    /// <summary>
    /// copyFrom is null for a fresh configuration, and AddConfiguration then resets its build
    /// order.
    /// </summary>
    abstract protected IProjectConfiguration CreateConfiguration(string name, IProjectConfiguration copyFrom);

    abstract protected ProjectConfigurationProvider CreateInstance(ProjectHierarchy project);

    protected ProjectHierarchy Project
    {
      get { return project; }
    }
  }

  #endregion
}
