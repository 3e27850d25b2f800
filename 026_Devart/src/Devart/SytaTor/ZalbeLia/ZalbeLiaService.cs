/*
 * Keeps a HostManager for each editor window host while ZalbeLia is enabled. While it is disabled,
 * it parks each host with its environment descriptor so the manager can be rebuilt on enable.
 * Turning Enabled off disposes every manager and parks its host; turning it on replays the parked
 * hosts through AddZalbeLiaHost. Built-in declarations are added to the shared repository once per
 * database language. Shell commands go to the active host's manager. Power suspend and resume turn
 * the service off and back on. After Unload, Enabled no longer changes and hosts are no longer
 * parked.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Security;
using System.Windows.Forms;

using Microsoft.Win32;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Starters;
using Devart.Shell.LanguageService;
using Devart.Shell.Options;
using Devart.Shell.Utils;

using Devart.Data;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Intellisense;
using Devart.SytaTor.Resources;
using ZalbeLiaHosts;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
  public class ZalbeLiaService : IZalbeLiaService, IService, ICommandTarget
  {
    /// <summary>
    /// Language ids whose built-in scope this service added, so the scope is not added again;
    /// OnScopeUnloadded removes an id.
    /// </summary>
    private List<string> loadedScopes = new List<string>();

    /// <summary>
    /// Each HostManager is attached here when built and detached when removed; Unload disposes it.
    /// </summary>
    private ZalbeLiaHostRouter autoRefreshManager = new ZalbeLiaHostRouter();

    /// <summary>
    /// Filled only while enabled.
    /// </summary>
    private Dictionary<IZalbeLiaWindowHost, HostManager> hostManagers = new Dictionary<IZalbeLiaWindowHost, HostManager>();

    /// <summary>
    /// Hosts parked while disabled; they are replayed into AddZalbeLiaHost when Enabled becomes
    /// true.
    /// </summary>
    private Dictionary<IZalbeLiaWindowHost, IZalbeLiaEnvironmentDescriptor> hostEnvironments = new Dictionary<IZalbeLiaWindowHost, IZalbeLiaEnvironmentDescriptor>();

    /// <summary>
    /// The Enabled value captured at suspend and used again on resume.
    /// </summary>
    private bool restoreEnabled;

    /// <summary>
    /// Set by Unload; blocks later Enabled changes and parking.
    /// </summary>
    private bool disposed;

    private bool enabled;

    private EventHandler enabledChanged;
    public bool Enabled
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return enabled;
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      set
      {
        // Returns early when unchanged or after Unload, so EnabledChanged fires only on a real
        // transition.
        if (disposed || enabled == value)
          return;

        if (!value)
        {
          // The loop iterates over a copy because RemoveZalbeLiaHost removes entries from
          // hostManagers. Environments are saved first, while enabled is still true, so the
          // removal disposes the managers.
          foreach (var pair in new Dictionary<IZalbeLiaWindowHost, HostManager>(hostManagers))
          {
            hostEnvironments.Add(pair.Key, pair.Value.Environment);
            RemoveZalbeLiaHost(pair.Key);
          }
          hostManagers.Clear();
        }

        // Must be set before re-adding hosts. AddZalbeLiaHost only builds managers when Enabled
        // is already true, and otherwise it would put the host back into hostEnvironments.
        enabled = value;

        if (value)
        {
          // Enabled is already true, so each replay builds a HostManager instead of parking the
          // host again.
          foreach (var pair in hostEnvironments)
          {
            AddZalbeLiaHost(pair.Key, pair.Value);
          }
          // Cleared after the loop, because changing the dictionary during enumeration would
          // throw.
          hostEnvironments.Clear();
        }

        if (enabledChanged != null)
          enabledChanged(this, EventArgs.Empty);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void AddZalbeLiaHost(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment)
    {
      // For the two BrilaBex IDE types, when the product info implements ILaysenseInfo,
      // ValidateLaysense is called first, whether or not the service is enabled.
      if (ServiceManager.Shell.IdeType == IdeType.BrilaBex || ServiceManager.Shell.IdeType == IdeType.BrilaBexStarter)
      {
        ILaysenseInfo laysenseInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
        if (laysenseInfo != null)
          laysenseInfo.ValidateLaysense(-1); 
      }


      if (Enabled)
      {
        // Declarations for the language resolved from the container are loaded before the manager
        // is built; adding an already-present host throws, because Dictionary.Add rejects
        // duplicate keys.
        var container = ServiceManager.GetContainer(environment.FactoryId);
        LoadBuiltInDeclarations(container);

        var factory = container.Resolve<IZalbeLiaFactory>();
        var dbLanguage = container.ResolveDbLanguage();

        var manager = new HostManager(container, host, environment, factory, dbLanguage);
        Tracer.WriteInfoLine("ZalbeLiaService.AddZalbeLiaHost: {0} ({1})", host.Handle, host.GetHashCode());
        hostManagers.Add(host, manager);
        autoRefreshManager.Attach(manager);
        return;
      }

      // While disabled, the host is parked for a later enable unless Unload has run.
      if (!disposed)
      {
        hostEnvironments.Add(host, environment);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void LoadBuiltInDeclarations(IIocContainer container)
    {
      IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
      string languageId = container.ResolveDbLanguage().Id.ToString();
      // For example, a second host with the same language returns here without touching the
      // repository.
      if (repository == null || loadedScopes.Contains(languageId))
        return;
      // If the repository already has a scope for this language, nothing is added or recorded, so
      // this check runs again on the next host.
      if (repository.GetScopeLocation(languageId) == null)
      {
        loadedScopes.Add(languageId);
        IScopeProvider engine = container.Resolve<IScopeProviderFactory>().GetScopeProvider("BuiltInScopeProvider");
        repository.AddScope(languageId, engine, true);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RemoveZalbeLiaHost(IZalbeLiaWindowHost host)
    {
      // An unknown host is ignored; a known one has its manager disposed, removed and detached
      // from the router.
      if (Enabled)
      {
        HostManager manager = null;
        if (hostManagers.TryGetValue(host, out manager))
        {
          manager.Dispose();
          hostManagers.Remove(host);
          Tracer.WriteInfoLine("ZalbeLiaService.RemoveZalbeLiaHost: {0} ({1})", host.Handle, host.GetHashCode());

          autoRefreshManager.Detach(manager);
        }
        return;
      }

      if (!disposed)
      {
        // Drops a parked host, if there is one, so a later enable does not rebuild it.
        hostEnvironments.Remove(host);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void OnScopeUnloadded(string location, IScope scope)
    {
      loadedScopes.Remove(location);
    }
    
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ZalbeLiaService()
    {
      // Unload unsubscribes; until then the static SystemEvents event keeps this service
      // reachable.
      SystemEvents.PowerModeChanged += SystemEvents_PowerModeChanged;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public IZalbeLiaWindowHost GetActiveHost(out IZalbeLiaEnvironmentDescriptor environment)
    {
      environment = null;

      // Returns the first active host in enumeration order; it returns null, with a null
      // environment, when no host is active or the service is disabled.
      foreach (KeyValuePair<IZalbeLiaWindowHost, HostManager> pair in hostManagers)
      {
        if (pair.Key.IsActive)
        {
          environment = pair.Value.Environment;
          return pair.Key;
        }
      }

      return null;
    }

    public event EventHandler EnabledChanged
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      add
      {
        // Lock-free add: if another thread swaps the delegate between the read and the
        // CompareExchange, the loop rereads and retries.
        EventHandler oldValue = enabledChanged;
        EventHandler newValue;
        EventHandler currentValue;

        do
        {
          currentValue = oldValue;
          newValue = currentValue + value;
          oldValue = Interlocked.CompareExchange(ref enabledChanged, newValue, currentValue);
        }
        while (oldValue != currentValue);
      }
      [MethodImpl(MethodImplOptions.NoInlining)]
      remove
      {
        EventHandler oldValue = enabledChanged;
        EventHandler newValue;
        EventHandler currentValue;

        do
        {
          currentValue = oldValue;
          newValue = currentValue - value;
          oldValue = Interlocked.CompareExchange(ref enabledChanged, newValue, currentValue);
        }
        while (oldValue != currentValue);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Unload()
    {
      if (!disposed)
      {
        // Disabling runs before disposed is set, so the managers are still disposed; the parked
        // hosts are then discarded by the Clear below.
        Enabled = false;
        disposed = true;

        SystemEvents.PowerModeChanged -= SystemEvents_PowerModeChanged;

        autoRefreshManager.Dispose();
        hostManagers.Clear();
        hostEnvironments.Clear();
      }
    }

    #region ICommandTarget

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      foreach (var pair in hostManagers)
      {
        // "DatabaseChanged" goes to the first manager even when no host is active; other commands
        // go only to the first active one.
        if (pair.Key.IsActive || isDatabaseChangedCommand(command))
        {
          return pair.Value.InvokeCommand(command, instance);
        }
      }
      // Also the result when no managers exist, for example while disabled.
      return CommandStatus.NotSupported;
    }

    /// <summary>
    /// Registrations are ignored; routing comes only from hostManagers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
    }

    public string ShortcutContext
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get { return null; }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      CommandStatus status = CommandStatus.NotSupported;

      // The loop does not stop, so when several hosts report active, the last one's status wins.
      foreach (var pair in hostManagers)
      {
        if (pair.Key.IsActive)
        {
          status = pair.Value.UpdateCommand(command, instance);
        }
      }

      // A disabled service keeps the command disabled even if a manager enabled it.
      command.Enabled &= Enabled;

      return status;
    }

    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool isDatabaseChangedCommand(ICommand command)
    {
      return command.Name == "DatabaseChanged";
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
      Tracer.WriteInfoLine("Power mode: {0}; Current State: {1}", e.Mode.ToString(), Enabled);
      switch (e.Mode)
      {
        case PowerModes.Resume:
          // For example, a service that was enabled at suspend comes back enabled even when the
          // option is off.
          Enabled = restoreEnabled || ZalbeLiaOptionGroup.EnableZalbeLia;
          break;
        case PowerModes.Suspend:
          // Disabling disposes every manager and parks its host, so Resume rebuilds them.
          restoreEnabled = Enabled;
          Enabled = false;
          break;
      }
    }
  }
}
