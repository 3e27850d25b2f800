/*
 * Builds the Visual Studio command bars and their controls for the shell's CommandBarsBase.
 * CreateCommandBar picks the bar class from the type: menu bars become MyMenuBar, context menus
 * MyCommandBar, and menus with a parent bar MyBar; any other case yields null and nothing is
 * listed. The constructor subscribes to shell broadcast messages, which can hide an open popup,
 * and Unload undoes that subscription. MyMenuBar first tries to show its popup as a shell context
 * menu and falls back to the base menu.
 */
using System;
using Microsoft.VisualStudio.Shell.Interop;
using DevExpress.XtraBars;
using System.Drawing;
using System.Collections.Generic;

namespace Devart.Shell.Vs
{
  internal class MyCommandBars : CommandBarsBase, IVsBroadcastMessageEvents
  {
    #region Constructors And Destructors

    /// <summary>
    /// The shell is fetched by the SVsShell GUID and the broadcast subscription cookie is kept so
    /// Unload can release it.
    /// </summary>
    public MyCommandBars(IVsServiceProvider sp)
    {
      if (sp == null)
        throw new ArgumentNullException("serviceProvider");
      this.ServiceProvider = sp;
      this.shell = (IVsShell)sp.GetService(typeof(SVsShell).GUID);
      shell.AdviseBroadcastMessages(this, out broadcastCookie);
   }

    #endregion

    #region Methods

    protected override void Initialize()
    {
      base.Initialize();
      // CreateCommandBar passes barManager to MyMenuBar and MyBar, so any bar made before this
      // assignment receives null.
      barManager = (BarManager)ServiceManager.Globals["BarManager"];
    }

    protected override ICommandBar CreateCommandBar(CommandBarType type, string name, string displayName, ICommand cmd, string parent,
      int position, Guid guid, ICommandBar parentBar, bool visible)
    {
      ICommandBar commandBar = null;
      // A Menu without parentBar falls through every branch and returns null without being listed.
      if(type == CommandBarType.MenuBar)
        commandBar = new MyMenuBar(ServiceProvider, barManager, name, guid);
      else if (type == CommandBarType.ContextMenu)
        commandBar = new MyCommandBar(type, name, displayName, parent, guid);
      else if (type == CommandBarType.Menu && parentBar != null)
      {
        // Visibility is applied after construction, so the MyBar constructor does not receive it.
        commandBar = new MyBar(barManager, parentBar, name, displayName, position, cmd, guid);
        commandBar.Visible = visible;
      }

      // Only successfully created bars enter List.
      if (commandBar != null)
        this.List.Add(commandBar);
      return commandBar;
    }

    protected override ICommandBarControl CreateCommandControl(CommandBarControlType type, ICommand cmd,
      string parent, int position, int flags, bool visible, ICommandBar bar)
    {
      // Controls go only onto menu bars, which must be MyMenuBar for the cast to succeed, and onto
      // menus; context menus and other types get null.
      if (bar == null)
        return null;
      if(bar.Type == CommandBarType.MenuBar)
        return ((MyMenuBar)bar).AddControl(cmd, type, position);
      if (bar.Type == CommandBarType.Menu)
        return bar.AddControl(cmd, type, position);

      return null;
    }

    protected override void AttachCommandBarToControl(ICommandBar bar, ICommandBarControl ctrl)
    {
    }

    public override void UpdateControls()
    {
      // Serializes calls from this instance; the 0 argument asks the shell for a non-immediate
      // refresh of command states.
      lock (lockObject)
      {
        IVsUIShell shell = (IVsUIShell)ServiceProvider.GetService(typeof(SVsUIShell));
        shell.UpdateCommandUI(0);
      }
    }

    public override void Unload()
    {
      // A zero cookie means there is nothing to unsubscribe; resetting it makes a second Unload
      // skip this block.
      if (broadcastCookie != 0)
      {
        if(shell != null)
          shell.UnadviseBroadcastMessages(broadcastCookie);
        broadcastCookie = 0;
      }
      this.shell = null; 
      base.Unload();
    }
    #endregion

    private IVsServiceProvider ServiceProvider;
    private uint broadcastCookie;
    private IVsShell shell;
    private object lockObject = new object();
    #region IVsBroadcastMessageEvents Members

    /// <summary>
    /// Message 28 closes any open popup through HidePopup; every other message is ignored, and 0 is
    /// returned in all cases.
    /// </summary>
    public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam)
    {
      switch (msg)
      {
        case 28:
          {
            HidePopup();
            break;
          }
      }
      return 0;
    }

    #endregion
  }

  internal class MyMenuBar : MenuBarBase
  {
    #region Constructors And Destructors

    public MyMenuBar(IVsServiceProvider sp, BarManager barManager, string name, Guid id)
      : base(barManager, name, id)
    {
      ServiceProvider = sp;
    }

    #endregion

    #region Methods

    /// <summary>
    /// A bar whose Id is Guid.Empty goes straight to the base popup.
    /// </summary>
    public override void ShowPopup(Point point, ICommandTarget target)
    {
      Guid guid = Id;
      if (guid != Guid.Empty)
      {
        POINTS[] pp = new POINTS[1];
        // Coordinates are cast to short, so values outside -32768..32767 wrap around.
        pp[0].x = (short)point.X;
        pp[0].y = (short)point.Y;
        IVsUIShell uiShell = ServiceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;

        // Asks the shell to show the context menu with the bar's Id as group and 1 as menu id,
        // routing commands to target; a non-negative HRESULT means it was shown, so the base menu
        // is skipped.
        if (uiShell.ShowContextMenu(0, ref guid, (int)1, pp, new CommandTargetBridge(target)) >= 0)
        {
          HidePopup();
          return;
        }
      }
      base.ShowPopup(point, target);
    }

    #endregion

    private IVsServiceProvider ServiceProvider;
  }
}
