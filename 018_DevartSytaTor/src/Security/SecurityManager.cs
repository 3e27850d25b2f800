/*
 * Passes each ISecurityManager, command and shortcut-context call on to a DbSecurityManager
 * control hosted in the tool window whose id is given to the constructor. The control is fetched
 * on first use, which shows the window, and is then cached. Security objects and hierarchies for a
 * connection come from a private DataConnectionResolver rather than from the control. Command and
 * shortcut calls cast the control to ToolWindowControl.
 */
using Devart.SytaTor;
using Devart.SytaTor.Security;
using Devart.Shell;
using Devart.Shell.ApplicationObjects;
using Devart.Shell.Controls;
using Devart.Shell.IoC;
using System;
using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.Security {
  /// <summary>
  /// Manager for the sytaTor Security window. 
  /// </summary>
  public abstract class SecurityManager : ISecurityManager, ICommandTarget, IShortcutContextProvider {
    /// <summary>
    /// Stays null until SecurityControl first runs, then holds the hosted control for the rest of
    /// this instance's life.
    /// </summary>
    private DbSecurityManager securityControl;
    private Guid ToolWindowId { get; set; }

    /// <summary>
    /// Each manager owns its own resolver, so resolved objects are cached per manager even though
    /// the resolver's locks are static.
    /// </summary>
    private DataConnectionResolver Resolver = new DataConnectionResolver();

    public SecurityManager(Guid toolWindowId) {
      this.ToolWindowId = toolWindowId;
    }

    #region ISecurityManager Members

    public IDbObject EditingObject {
      get { return SecurityControl.EditingObject; }
    }

    /// <summary>
    /// Setting this property the first time can show the tool window, because SecurityControl is
    /// resolved before the value is passed on.
    /// </summary>
    public IDataConnectionSupport ConnectionSupport { 
      get { return SecurityControl.ConnectionSupport; }
      set { 
        SecurityControl.ConnectionSupport = value; 
      }
    }

    public IToolWindow Window {
      // Both accessors cast the hosted control, so it must be a ToolWindowControl as well as a
      // DbSecurityManager.
      get { return ((ToolWindowControl)SecurityControl).Window; }
      set { ((ToolWindowControl)SecurityControl).Window = value; }
    }

    public void AddNewObject(IDbObject dbObject) {
      SecurityControl.AddNewObject(dbObject);
    }

    public void AddNewObject(string objectType) {
      SecurityControl.AddNewObject(objectType);
    }

    public void FindObject(IDbObject dbObject) {
      SecurityControl.FindObject(dbObject);
    }

    public void FindObjectCollection(IDbObjectCollection collection) {
      // The built control (001's DbSecurityManager) finds objects only: the collection's owner is found.
      SecurityControl.FindObject(collection.OwnerObject);
    }

    /// <summary>
    /// On a second call with the same connection, the instance created the first time is returned.
    /// </summary>
    public IDbSecurityObject GetSecurityObject(IDataConnectionSupport connection) {
      return Resolver.GetSecurityObject(connection);
    }

    public IHierarchy GetHierarchy(IDataConnectionSupport dataConnection) {
      return Resolver.GetHierarchy(dataConnection);
    }

    public void ShowObjectPrivileges(IDbObject dbObject) {
      SecurityControl.ShowObjectPrivileges(dbObject);
    }

    #endregion

    private DbSecurityManager SecurityControl
    {
      get
      {
        if (securityControl != null) {
          return securityControl;
        }
        IToolWindow window = ServiceManager.Windows.FindToolWindow(ToolWindowId);
        window.Show();
        // The window's hosted control is assumed to be a DbSecurityManager, and the cast
        // throws otherwise. The instance is cached, so later accesses do not show the window
        // again.
        securityControl = (DbSecurityManager)window.HostedControl;
        return securityControl;
      }
    } 

    #region ICommandTarget Members


    /// <summary>
    /// Handlers are registered on the cached control, so registering before first use also shows
    /// the tool window.
    /// </summary>
    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invokeHandler, CommandHandler updateHandler) {
      ((ToolWindowControl)SecurityControl).RegisterCommandHandlers(commandName, commandGroup, invokeHandler, updateHandler);
    }

    /// <summary>
    /// Returns the status produced by the control's own command routing, without adding any
    /// handling here.
    /// </summary>
    public CommandStatus UpdateCommand(ICommand command, object instance) {
      return ((ToolWindowControl)SecurityControl).UpdateCommand(command, instance);
    }

    public CommandStatus InvokeCommand(ICommand command, object instance) {
      return ((ToolWindowControl)SecurityControl).InvokeCommand(command, instance);
    }

    #endregion

    #region IShortcutContextProvider Members

    public string ShortcutContext {
      get { return ((ToolWindowControl)SecurityControl).ShortcutContext; }
    }

    #endregion
  }
}
