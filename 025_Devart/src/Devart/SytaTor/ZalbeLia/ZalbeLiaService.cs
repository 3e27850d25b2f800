/*
 * Keeps one HostManager for each completion window host while completion is enabled, and remembers
 * each host's environment descriptor while it is disabled. AddZalbeLiaHost and RemoveZalbeLiaHost
 * choose between the managers and disabledEnvironments dictionaries by the current Enabled value.
 * The Enabled setter moves hosts between the two dictionaries, disposing managers or building new
 * ones. Commands are routed to host managers, and the command is turned off while completion is
 * disabled. Power events switch completion off on suspend and restore it on resume. After Unload,
 * Enabled can no longer change and hosts are no longer recorded.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia
{
  public class ZalbeLiaService : IZalbeLiaService, IService, ICommandTarget
  {
    /// <summary>
    /// The Enabled value saved at suspend; at resume it is ORed with the option.
    /// </summary>
    private bool storedEnabledState;
    /// <summary>
    /// Set once by Unload. After that, the Enabled setter returns at once and disabled hosts are no
    /// longer remembered.
    /// </summary>
    private bool isUnloaded;
    private bool enabled;
    /// <summary>
    /// Language ids whose built-in scope has been requested. It stops the same scope from being
    /// added twice, and repository_ScopeAdded removes the id again.
    /// </summary>
    private List<string> loadingScopes = new List<string>();
    private GeneralMessagesProvider messagesProvider = new GeneralMessagesProvider();

    /// <summary>
    /// A host sits in managers while completion is enabled and in disabledEnvironments while it is
    /// disabled. Adding the same host twice to either dictionary throws from Dictionary.Add.
    /// </summary>
    private Dictionary<IZalbeLiaWindowHost, HostManager> managers = new Dictionary<IZalbeLiaWindowHost, HostManager>();
    private Dictionary<IZalbeLiaWindowHost, IZalbeLiaEnvironmentDescriptor> disabledEnvironments
      = new Dictionary<IZalbeLiaWindowHost, IZalbeLiaEnvironmentDescriptor>();

    public ZalbeLiaService()
    {
      SystemEvents.PowerModeChanged += new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
      // The starting state is read from the stored "EnableZalbeLia" option.
      enabled = ServiceManager.Options.GetValue<bool>("ZalbeLiaOptions", "EnableZalbeLia");
    }

    #region IZalbeLiaService Members

    public event EventHandler EnabledChanged;

    public bool Enabled
    {
      get { return enabled; }
      set
      {
        // Does nothing when the value is unchanged or after Unload, so EnabledChanged fires only
        // on a real switch.
        if (isUnloaded || enabled == value)
        {
          return;
        }

        if (!value)
        {
          // Iterates over a copy because RemoveZalbeLiaHost removes entries from managers while
          // the loop runs.
          foreach (KeyValuePair<IZalbeLiaWindowHost, HostManager> pair in new Dictionary<IZalbeLiaWindowHost, HostManager>(managers))
          {
            // The environment is recorded before removal. RemoveZalbeLiaHost runs while enabled
            // is still true, so it disposes the manager instead of touching disabledEnvironments.
            disabledEnvironments.Add(pair.Key, pair.Value.Environment);
            RemoveZalbeLiaHost(pair.Key);
          }
          managers.Clear();
        }

        // Must be set before re-adding hosts, because AddZalbeLiaHost builds managers only when
        // Enabled is true.
        enabled = value;

        if (value)
        {
          // It is safe to iterate disabledEnvironments here because AddZalbeLiaHost now takes the
          // enabled branch and adds only to managers.
          foreach (KeyValuePair<IZalbeLiaWindowHost, IZalbeLiaEnvironmentDescriptor> pair in disabledEnvironments)
          {
            AddZalbeLiaHost(pair.Key, pair.Value);
          }
          disabledEnvironments.Clear();
        }

        // Copying the delegate into a local prevents a null call if the last handler is removed
        // between the check and the call.
        EventHandler handler = EnabledChanged;
        if (handler != null)
          handler(this, EventArgs.Empty);
      }
    }

    public void AddZalbeLiaHost(IZalbeLiaWindowHost host, IZalbeLiaEnvironmentDescriptor environment)
    {
 			// In the Standalone and Vsx IDE types, the license is validated each time a host is
 			// added; other IDE types skip this step.
 			if ((ServiceManager.Shell.IdeType == IdeType.Standalone) || (ServiceManager.Shell.IdeType == IdeType.Vsx))
			{
				ILicenseInfo licenseInfo = ServiceManager.Shell.ProductInfo as ILicenseInfo;
				if (licenseInfo != null)
				{
					licenseInfo.ValidateLicense(true);
				}
			}

      if (Enabled)
      {
        IIocContainer container = ServiceManager.GetContainer(environment.FactoryId);

        // Built-in declarations for the host's database language are loaded before the manager is
        // created.
        LoadBuiltInDeclarations(container);

        IZalbeLiaFactory factory = container.Resolve<IZalbeLiaFactory>();
        IDbLanguageService languageService = container.ResolveDbLanguage();

        HostManager manager = new HostManager(container, host, environment, factory, languageService);

        Tracer.WriteInfoLine("ZalbeLiaService.AddZalbeLiaHost: {0} ({1})", host.Handle, host.GetHashCode());

        managers.Add(host, manager);
        messagesProvider.AddHost(manager);
      }
      else if (!isUnloaded)
      {
        disabledEnvironments.Add(host, environment);
      }
    }

    /// <summary>
    /// Adds the built-in scope for the container's database language at most once. It returns early
    /// when there is no repository, when the language id is already loading, or when the repository
    /// already has a location for it. Example: a second host with the same language finds the id in
    /// loadingScopes and returns without calling AddScope again.
    /// </summary>
    public void LoadBuiltInDeclarations(IIocContainer container)
    {
      IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();
      // The language service's Id serves both as the scope moniker and as the loadingScopes key.
      string dbLanguageKey = ((ILanguageService)container.ResolveDbLanguage()).Id.ToString();

      if (repository == null || loadingScopes.Contains(dbLanguageKey) || repository.GetScopeLocation(dbLanguageKey) != null)
      {
        return;
      }

      loadingScopes.Add(dbLanguageKey);

      IScopeProviderFactory factory = container.Resolve<IScopeProviderFactory>();
      IScopeProvider provider = factory.GetScopeProvider("BuiltInScopeProvider");
      repository.AddScope(dbLanguageKey, provider, true);
    }

    /// <summary>
    /// Mirrors AddZalbeLiaHost: while enabled the manager is disposed; while disabled only the
    /// remembered environment is forgotten.
    /// </summary>
    public void RemoveZalbeLiaHost(IZalbeLiaWindowHost host)
    {
      if (Enabled)
      {
        HostManager manager = null;
        if (managers.TryGetValue(host, out manager))
        {
          manager.Dispose();
          managers.Remove(host);

          Tracer.WriteInfoLine("ZalbeLiaService.RemoveZalbeLiaHost: {0} ({1})", host.Handle, host.GetHashCode());

          messagesProvider.RemoveHost(manager);
        }
      }
      else if (!isUnloaded)
      {
        disabledEnvironments.Remove(host);
      }
    }

    /// <summary>
    /// Returns the first host in managers that reports IsActive, together with its environment.
    /// When no host is active or completion is disabled, it returns null and the environment is
    /// null.
    /// </summary>
    public IZalbeLiaWindowHost GetActiveHost(out IZalbeLiaEnvironmentDescriptor environment)
    {
      environment = null;
      foreach (KeyValuePair<IZalbeLiaWindowHost, HostManager> pair in managers)
      {
        if (pair.Key.IsActive)
        {
          environment = pair.Value.Environment;
          return pair.Key;
        }
      }
      return null;
    }
    #endregion

    #region IService Members

    public void Unload()
    {
      if (!isUnloaded)
      {
        // This runs before isUnloaded is set, so the setter still works: it disposes the managers
        // and moves their environments into disabledEnvironments, which is cleared below.
        Enabled = false;
        isUnloaded = true;
        SystemEvents.PowerModeChanged -= new PowerModeChangedEventHandler(SystemEvents_PowerModeChanged);
        messagesProvider.Dispose();
        managers.Clear();
        disabledEnvironments.Clear();
      }
    }

    #endregion

    #region ICommandTarget Members

    /// <summary>
    /// Passes the command to the first active host's manager, or, for "DatabaseChanged", to the
    /// first manager whether active or not. With no match the result is NotSupported.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      foreach (KeyValuePair<IZalbeLiaWindowHost, HostManager> pair in managers)
      {
        if (pair.Key.IsActive || IsCommandAllowedOnInactiveHost(command))
        {
          return pair.Value.InvokeCommand(command, instance);
        }
      }
      return CommandStatus.NotSupported;
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
    }

    public string ShortcutContext
    {
      get { return null; }
    }

    /// <summary>
    /// Unlike InvokeCommand, every active host is asked and the last one's status wins. The
    /// command's Enabled flag is then ANDed with Enabled, so the command is off while completion is
    /// disabled.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      CommandStatus status = CommandStatus.NotSupported;
      foreach (KeyValuePair<IZalbeLiaWindowHost, HostManager> pair in managers)
      {
        if (pair.Key.IsActive)
        {
          status = pair.Value.UpdateCommand(command, instance);
        }
      }
      command.Enabled &= Enabled;
      return status;
    }

    private bool IsCommandAllowedOnInactiveHost(ICommand command)
    {
      return command.Name == "DatabaseChanged";
    }

    #endregion

    /// <summary>
    /// Removes the moniker from loadingScopes, ending the guard that LoadBuiltInDeclarations set.
    /// </summary>
    private void repository_ScopeAdded(string moniker, IScope addedScope)
    {
      loadingScopes.Remove(moniker);
    }

    private void SystemEvents_PowerModeChanged(object sender, PowerModeChangedEventArgs e)
    {
      Tracer.WriteInfoLine("Power mode: {0}; Current State: {1}", e.Mode.ToString(), Enabled);

      switch (e.Mode)
      {
        case PowerModes.Resume:
          // Completion comes back on if it was on before suspend or if the option now enables it.
          // Example: stored false and option true give true.
          Enabled = storedEnabledState | ZalbeLiaOptionGroup.EnableZalbeLia;
          break;
        case PowerModes.Suspend:
          // Saves the current state, then disables completion, which disposes every host manager.
          storedEnabledState = Enabled;
          Enabled = false;
          break;
      }
    }
  }
}
