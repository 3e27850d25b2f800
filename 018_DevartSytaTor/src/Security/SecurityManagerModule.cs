using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Core;
using Devart.Shell.Integration;
using Devart.Shell.Integration.Interfaces;
using Devart.Shell.Common;
using Devart.SytaTor.Data;
using Devart.SytaTor.Security;
using System;

using Devart.Shell.IoC;
using Devart.Shell.ApplicationObjects;
using Devart.Shell.Controls;
using Devart.SytaTor.Events.SecurityManagerEvents;

namespace Devart.SytaTor.Security {
  /// <summary>
  /// The Id must match the ShortcutContext string returned by the module below, or shortcuts will
  /// not bind to this context.
  /// </summary>
  [ShortcutContext(Id="SecurityManager", Name="ContextSecurityManager", Resource=typeof(CommonServicesSR), Feature="SecurityManager")]
  internal class SecurityManagerShortcutContext : IShortcutContextComponent {
    
  }
  /// <summary>
  /// The module that represents the sytaTor Security Manager tool window.
  /// </summary>
  public abstract class SecurityManagerModule : ModuleBase, IShortcutContextProvider {
    #region abstract 
    protected abstract Guid ToolWindowId { get; }
    #endregion

    #region virtual
    /// <summary>
    /// This prefix keeps command groups distinct when several modules share the shell. With the
    /// default empty prefix, CommandGroup is "SecurityManager", and with prefix "X" it is
    /// "XSecurityManager".
    /// </summary>
    protected virtual string ContextPrefix {
      get {
        return String.Empty;
      }
    }
    #endregion

    #region Properties

    protected string CommandGroup {
      get {
        return ContextPrefix + "SecurityManager";
      }
    }
    #endregion


    #region IShortcutContextProvider Members

    public string ShortcutContext {
      get { return "SecurityManager"; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Attaches the specified shell integration.
    /// </summary>
    /// <param name="shellIntegration">The shell integration.</param>
    public override void Attach(IShellIntegration shellIntegration) {
      base.Attach(shellIntegration);
      // The handler is bound to the same ("Security", CommandGroup) pair that RegisterCommands
      // adds, so the two names must stay in step.
      CommandTarget.RegisterCommandHandlers("Security", this.CommandGroup, DatabaseSecurity_Invoke, null);
      ServiceManager.Events.GetEvent<ShowSecurityManagerEvent>().Subscribe(this.ShowSecurityManagerEventHandler, ThreadOption.UIThread);
    }

    /// <summary>
    /// Registers the commands.
    /// </summary>
    /// <param name="commands">The commands.</param>
    public override void RegisterCommands(ICommandsIntegration commands) {
      base.RegisterCommands(commands);
      commands.AddGroup(CommandGroup);
      commands.Add("Security", this.CommandGroup, "Database", SR.ToolsSecurityManagerCmdText, SR.ToolsSecurityManagerCmdTooltip, 918);
      // FindInSecurity (group SytaTor) is added at the start by 054's CommandRegistration, with its image and behaviour.
      commands.Add("ObjectPrivileges", "SytaTor", "Database", DbStringsRes.Privileges, DbStringsRes.Privileges, 918);
      // The event is mapped to the concrete module type, so a ShowSecurityManagerEvent can find
      // this module before anyone has subscribed.
      ServiceManager.Events.MapModule(typeof(ShowSecurityManagerEvent), this.GetType());
    }

    /// <summary>
    /// Shows the security manager for the connection given in the event or the current one.
    /// </summary>
    /// <param name="args">The <see cref="ShowSecurityManagerEventArgs"/> instance containing the event data.</param>
    private void ShowSecurityManagerEventHandler(ShowSecurityManagerEventArgs args) {
      // The tool window is shown before any connection check, so it opens even when there is no
      // connection.
      IToolWindow window = ServiceManager.Windows.FindToolWindow(this.ToolWindowId);
      window.Show();

      // An explicit connection in the event wins. Otherwise the current connection is used, and if
      // neither exists nothing further happens.
      IDataConnectionSupport connection = args.Connection ?? SytaTorUtils.GetCurrentConnection()?.ConnectionSupport;

      if (connection != null) {
        ISecurityManager manager = ServiceManager.GetContainer(connection.Provider).Resolve<ISecurityManager>();
        // This must be read before ConnectionSupport is assigned. Afterwards the two would always
        // be equal.
        bool isSameConnection = manager.ConnectionSupport == connection;
        manager.Window.Show();
        manager.ConnectionSupport = connection;
        manager.ShowObjectPrivileges(null);
        // Assigning the same connection again may not reload anything, so an explicit Refresh is
        // sent to the manager to reload its contents.
        if (isSameConnection) {
          var refresh = ServiceManager.Commands.FindCommand("Refresh", "Standard");
          ServiceManager.Commands.InvokeCommand(refresh, null, new ICommandTarget[] { manager as ICommandTarget });
        }
      }
    }

    /// <summary>
    /// Handles the Security command.
    /// </summary>
    /// <param name="command">The command.</param>
    /// <param name="status">The status.</param>
    /// <param name="instance">The instance.</param>
    private void DatabaseSecurity_Invoke(ICommand command, ref CommandStatus status, object instance) {
      // Empty args mean the handler falls back to the current connection.
      ShowSecurityManagerEventHandler(new ShowSecurityManagerEventArgs());
    }
    #endregion
  }
}
