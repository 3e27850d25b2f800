/*
 * Connects the completion feature to the shell as a module. It supplies option pages and an option
 * group keyed by the subclass's OptionGroupId, and answers commands through a CommandTargetHelper.
 * Attach registers help keywords and builds an AutoRefreshManager only when the container has the
 * "AutoRefreshSuggestionsCache" feature. Detach unsubscribes the options handler and disposes that
 * manager. Creating the option group subscribes to OptionsChanged, so saving that group switches
 * IZalbeLiaService on or off. Several command handlers pass their work to the IZalbeLiaService,
 * cast to ICommandTarget.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia
{
  public abstract class ZalbeLiaBaseModule : IModule, IOptionProvider, ICommandTarget
  {
    private Guid providerId;
    /// <summary>
    /// Null unless Attach found the auto-refresh feature, which is why Detach checks for null
    /// before disposing.
    /// </summary>
    private AutoRefreshManager refreshManager;
    private CommandTargetHelper commandTargetHelper = new CommandTargetHelper();

    /// <summary>
    /// Subclasses supply the id of their option group. It selects the group in CreateOptionGroup,
    /// filters OptionsChanged, and is passed to every option page and to the refresh manager.
    /// </summary>
    protected abstract string OptionGroupId { get; }

    public ZalbeLiaBaseModule(Guid provider)
    {
      providerId = provider;
    }

    /// <summary>
    /// Overridable so a subclass can return its own refresh manager; the default one is keyed by
    /// OptionGroupId.
    /// </summary>
    protected virtual AutoRefreshManager CreateRefreshManager()
    {
      return new AutoRefreshManager(OptionGroupId);
    }

    #region IModule Members

    public virtual void Attach()
    {
		  HelpKeywordRegistrator.Register();

      if (ServiceManager.Container.IsRegistered<IFeature>("AutoRefreshSuggestionsCache"))
      {
        refreshManager = CreateRefreshManager();
      }
    }

    /// <summary>
    /// Returns null for every window id, so this module provides no tool window.
    /// </summary>
    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      return null;
    }

    public virtual void Detach()
    {
      // Undoes the subscription made by CreateOptionGroup.
      ServiceManager.Options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);
      if (refreshManager != null)
      {
        refreshManager.Dispose();
      }
    }

    public virtual object GetService(Guid serviceId)
    {
      return null;
    }

    public virtual void SetupUI()
    {
    }

    #endregion

    #region IOptionProvider Members

    /// <summary>
    /// Only the id matching OptionGroupId yields a group. Each successful call subscribes the
    /// OptionsChanged handler once, replacing any earlier subscription.
    /// </summary>
    public IOptionGroup CreateOptionGroup(string id)
    {
      ZalbeLiaOptionGroup group = (id == OptionGroupId) ? CreateOptionGroup() : null;
      if (group != null)
      {
        ServiceManager.Options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);
        ServiceManager.Options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(Options_OptionsChanged);
      }
      return group;
    }

    /// <summary>
    /// Maps a page id to a new page. "General" and "GeneralPOS" build the same page type and differ
    /// only in the boolean flag. Any other id gives null.
    /// </summary>
    public virtual IOptionPage CreateOptionPage(string id)
    {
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
        default:
          return null;
      }
    }

    protected virtual ZalbeLiaOptionGroup CreateOptionGroup()
    {
      return new ZalbeLiaOptionGroup();
    }

    /// <summary>
    /// Changes to other option groups are ignored. Saving this group pushes EnableZalbeLia into
    /// the completion service, which turns completion on or off for every host.
    /// </summary>
    private void Options_OptionsChanged(object sender, OptionsChangedEventArgs args)
    {
      if (OptionGroupId == args.OptionGroupId)
      {
        ServiceManager.GetService<IZalbeLiaService>().Enabled = ZalbeLiaOptionGroup.EnableZalbeLia;
      }
    }

    #endregion

    #region ICommandTarget Members

    /// <summary>
    /// Routing goes through the helper, which holds the handlers added by RegisterCommandHandlers.
    /// </summary>
    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      return commandTargetHelper.InvokeCommand(command, instance);
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    public string ShortcutContext
    {
      get { return commandTargetHelper.ShortcutContext; }
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return commandTargetHelper.UpdateCommand(command, instance);
    }

    /// <summary>
    /// Empties the declaration repository. Only while completion is enabled, it then runs the
    /// "Refresh" command of the "ZalbeLia" group so the declarations are loaded again.
    /// </summary>
    private void ClearSuggestions_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      ServiceManager.GetService<IDeclarationRepository>().Clear();
      if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
      {
        ServiceManager.Commands.InvokeCommand("Refresh", "ZalbeLia", null);
      }
    }

    private void DatabaseChanged_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      RedirectInvokeCommand(command, ref status, instance);
    }

    /// <summary>
    /// Hands the command to the completion service. That service passes it on to a host manager,
    /// and the status written through ref becomes this handler's result.
    /// </summary>
    private void RedirectInvokeCommand(ICommand command, ref CommandStatus status, object instance)
    {
      status = ((ICommandTarget)ServiceManager.GetService<IZalbeLiaService>()).InvokeCommand(command, instance);
    }

    /// <summary>
    /// Update counterpart of RedirectInvokeCommand. The service ANDs the command's Enabled flag
    /// with its own Enabled state.
    /// </summary>
    protected void RedirectUpdateCommmand(ICommand command, ref CommandStatus status, object instance)
    {
      status = ((ICommandTarget)ServiceManager.GetService<IZalbeLiaService>()).UpdateCommand(command, instance);
    }
    #endregion

    /// <summary>
    /// True only when the object, its ConnectionSupport and a non-empty connection string all
    /// exist. The &amp;&amp; chain stops at the first null, so no member is read from a null
    /// reference.
    /// </summary>
    private bool CanUpdateScope(IConnectable connectable)
    {
      return (connectable != null) && (connectable.ConnectionSupport != null) && !string.IsNullOrEmpty(connectable.ConnectionSupport.ConnectionString);
    }
  }
}
