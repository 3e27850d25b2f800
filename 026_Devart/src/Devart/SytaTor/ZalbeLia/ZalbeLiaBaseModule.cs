/*
 * Base for language modules that plug a ZalbeLia option group, option pages and command routing
 * into the shell. Attach registers help keywords and builds the auto-refresh manager; Detach
 * unsubscribes from option changes and disposes that manager, so it expects Attach to have run
 * first. Creating the module's own option group subscribes to OptionsChanged, and each change to
 * that group copies the EnableZalbeLia setting into the shared IZalbeLiaService. Command calls go
 * to a CommandTargetHelper, and the redirect helpers forward commands to the service, which routes
 * them to the active editor host. Subclasses supply OptionGroupId, which keys the group, the
 * pages, the refresh manager and the event filter.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
using Devart.Shell.Options;
using Devart.Shell.Utils;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Languages.Sql;
using Devart.SytaTor.Resources;
using HelpKeywordRegistration;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
  public abstract class ZalbeLiaBaseModule : IModule, IOptionProvider, ICommandTarget
  {
    private Guid providerId;
    private AutoRefreshManager refreshManager;
    /// <summary>
    /// Holds the handlers registered through RegisterCommandHandlers and answers the ICommandTarget
    /// calls in the region below.
    /// </summary>
    private CommandTargetHelper commandTargetHelper = new CommandTargetHelper();

    [MethodImpl(MethodImplOptions.NoInlining)]
    public ZalbeLiaBaseModule(Guid provider)
    {
      providerId = provider;
    }

    /// <summary>
    /// Called from Attach; subclasses can override it to supply another manager for the same option
    /// group.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual AutoRefreshManager CreateRefreshManager()
    {
      return new AutoRefreshManager(OptionGroupId);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Attach()
    {
      HelpKeywordInstaller.RegisterHelpKeywords();
      refreshManager = CreateRefreshManager();
    }

    /// <summary>
    /// Returns null for every window id, so the module offers no tool windows.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void Detach()
    {
      ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;
      refreshManager.Dispose();
    }

    /// <summary>
    /// Returns null for every service id unless a subclass overrides it.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual object GetService(Guid serviceId)
    {
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual void SetupUI()
    {
    }

    /// <summary>
    /// Subscribes to OptionsChanged when the module's own group is created, once however often
    /// that group is created.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public IOptionGroup CreateOptionGroup(string id)
    {
      // Only the module's own group id yields a group; any other id returns null and subscribes
      // nothing.
      var group = id == OptionGroupId ? CreateOptionGroup() : null;
      if (group != null)
      {
        ServiceManager.Options.OptionsChanged -= Options_OptionsChanged;
        ServiceManager.Options.OptionsChanged += Options_OptionsChanged;
      }
      return group;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual IOptionPage CreateOptionPage(string id)
    {
      // Unknown page ids return null. "General" and "GeneralPOS" build the same page type and
      // differ only in its boolean argument.
      switch (id)
      {
        case "General":
          return new GeneralOptionPage(OptionGroupId, false);
        case "GeneralPOS":
          return new GeneralOptionPage(OptionGroupId, true);
        case "ListMembers":
          return new ListMembersOptionsPage(OptionGroupId);
        case "Advanced":
          return new AdvancedOptionPage(OptionGroupId);
        case "Alias":
          return new AliasOptionsPage(OptionGroupId);
      }
      return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected virtual ZalbeLiaOptionGroup CreateOptionGroup()
    {
      return new ZalbeLiaOptionGroup();
    }

    /// <summary>
    /// Identifies this module's option group; it must be stable because it is compared against
    /// incoming group ids and event arguments.
    /// </summary>
    protected abstract string OptionGroupId
    {
      get;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void Options_OptionsChanged(object sender, OptionsChangedEventArgs args)
    {
      // Events for other modules' option groups are ignored.
      if (OptionGroupId == args.OptionGroupId)
      {
        // The service's setter does nothing when the value is unchanged, so repeated option saves
        // do not rebuild hosts.
        ServiceManager.GetService<IZalbeLiaService>().Enabled = ZalbeLiaOptionGroup.EnableZalbeLia;
      }
    }

    #region ICommandTarget

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return commandTargetHelper.InvokeCommand(command, instance);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    public string ShortcutContext
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return commandTargetHelper.ShortcutContext;
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return commandTargetHelper.UpdateCommand(command, instance);
    }

    #endregion

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ClearSuggestions_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // Clears every stored declaration; when the service is enabled, the shell's ZalbeLia
      // "Refresh" command is then run.
      ServiceManager.GetService<IDeclarationRepository>().Clear();
      if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
      {
        ServiceManager.Commands.InvokeCommand("Refresh", "ZalbeLia", null);
      }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void DatabaseChanged_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      RedirectInvokeCommand(command, ref status, instance);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void RedirectInvokeCommand(ICommand command, ref CommandStatus status, object instance)
    {
      // The service routes the command to the active host's manager, and its status is written
      // back through the ref parameter.
      status = ServiceManager.GetService<IZalbeLiaService>().InvokeCommand(command, instance);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    protected void RedirectUpdateCommmand(ICommand command, ref CommandStatus status, object instance)
    {
      status = ServiceManager.GetService<IZalbeLiaService>().UpdateCommand(command, instance);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private bool CanUpdateScope(IConnectable connectable)
    {
      // True only when the connectable, its ConnectionSupport and a non-empty connection string
      // are all present.
      return connectable != null && connectable.ConnectionSupport != null && !string.IsNullOrEmpty(connectable.ConnectionSupport.ConnectionString);
    }
  }
}
