/*
 * Adapts the shell's command bar model to the Visual Studio host. Toolbars become inert
 * VsCommandBar records that keep only their names and Guid. Context menus first try the IDE's own
 * context menu and fall back to the DevExpress popup. VsCommandBarService creates both kinds,
 * listens to shell broadcast messages until Unload, and closes popups when the application's
 * activation changes.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;
using DevExpress.XtraBars;
using DevExpress.Utils.Menu;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Devart.Shell.Utils;

namespace Devart.Shell.Vs {

    /// <summary>
    /// Holds only identity data. Visible always reads true, Controls and AddControl return null,
    /// and the setters do nothing, so the IDE owns the toolbar's real contents.
    /// </summary>
    class VsCommandBar : ICommandBar {
		private string name;
		private string displayName;
		private string parentName;
		private Guid menuGuid;
		private CommandBarType type;
		private EventHandler CommandBarPopup;

		public VsCommandBar(CommandBarType type, string name, string displayName, string parentName, Guid id) {
			this.type = type;
			this.name = name;
			this.displayName = displayName;
            this.parentName = parentName;
			this.menuGuid = id;
		}

		#region ICommandBar Members

		public string DisplayName {
			get { return this.displayName; }
		}

		public string Name {
			get { return this.name; }
		}

        public Guid Id {
            get { return this.menuGuid; }
        }

        public string ParentName {
			get { return this.parentName; }
		}

		public CommandBarType Type {
			get { return this.type; }
		}

		public bool Visible {
			get { return true; }
			set { }
		}

        public Visibility Visibility {
            get { return Visibility.Automatic; }
            set { }
        }

		public ICommandBarControlCollection Controls {
			get { return null; }
		}

		public ICommandBarControl AddControl(ICommand command, CommandBarControlType type, int position) {
			return null;
		}

		public void RemoveControl(ICommandBarControl control) {}

		/// <summary>
		/// Draws nothing; it only raises the Popup event for handlers added through the Popup
		/// accessor.
		/// </summary>
		public void ShowPopup(Point position, ICommandTarget priorCommandTarget) {
			if(this.CommandBarPopup != null)
				this.CommandBarPopup(this, EventArgs.Empty);
		}

		/// <summary>
		/// Removes this bar from the global command bar list, the same list CreateCommandBar
		/// appends to.
		/// </summary>
		public void Delete() {
			((IList)ServiceManager.CommandBars).Remove(this);
		}

		public event EventHandler Popup {
			add { this.CommandBarPopup += value; }
			remove { this.CommandBarPopup -= value; }
		}
		#endregion
    }

    class VsPopupMenu : PopupMenuBar {
        private IVsServiceProvider serviceProvider;

        public VsPopupMenu(IVsServiceProvider serviceProvider, BarManager barManager, string name, Guid id) 
            : base(barManager, name, id) 
        {
            this.serviceProvider = serviceProvider;
        }

        /// <summary>
        /// With a non-empty Id, the IDE shows the menu with this Guid and menu id 1 and routes its
        /// commands through a bridge to the given target. An empty Id or a failed HRESULT falls
        /// through to the base DevExpress popup.
        /// </summary>
        public override void ShowPopup(Point position, ICommandTarget primaryCommandTarget) {
            Guid id = this.Id;
            if (id != Guid.Empty) {
                // POINTS holds 16-bit coordinates, so the screen position is narrowed with a cast.
                POINTS[] ppPoints = new POINTS[1];
                ppPoints[0].x = (short)position.X;
                ppPoints[0].y = (short)position.Y;
                IVsUIShell shell = serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
                int showResult  = shell.ShowContextMenu(0, ref id, 1, ppPoints, 
                    new CommandTargetBridge(primaryCommandTarget));
                if (ErrorHandler.Succeeded(showResult)) {
                    this.OnPopup();
                    return;
                }
            }
            base.ShowPopup(position, primaryCommandTarget);
        }
    }

    class VsCommandBarService : IdeCommandBarService, IVsBroadcastMessageEvents {
		private IVsServiceProvider serviceProvider;
		private uint broadcastMsgCookie;
		private IVsShell shell;
        private object lockObject = new object();

		public VsCommandBarService(IVsServiceProvider serviceProvider) {
			if(serviceProvider == null)
				throw new ArgumentNullException("serviceProvider");
			this.serviceProvider = serviceProvider;
			shell = (IVsShell)serviceProvider.GetService(typeof(SVsShell).GUID);
			// The cookie is kept so that Unload can unsubscribe; until then the shell holds this
			// object as a listener.
			shell.AdviseBroadcastMessages(this, out broadcastMsgCookie);
		}

		protected override void Initialize() {
			base.Initialize();
			// Globals must already hold a BarManager when Initialize runs, because the cast throws
			// for anything else.
			this.barManager = (BarManager)ServiceManager.Globals["BarManager"];
        }

		protected override ICommandBar CreateCommandBar(CommandBarType type, string name, string displayName, ICommand command, string parentName, int position, Guid id, ICommandBar parentBar, bool defaultVisible) {
			ICommandBar commandBar = null;

			// Only context menus, toolbars, and menu bars that have a parent are built. Any other
			// type, or a menu bar without a parent, returns null and is not added to List.
			if(type == CommandBarType.ContextMenu) 
				commandBar = new VsPopupMenu(this.serviceProvider, this.barManager, name, id);
            else if (type == CommandBarType.ToolBar) 
				commandBar = new VsCommandBar(type, name, displayName, parentName, id);
            else if (type == CommandBarType.MenuBar && parentBar != null) {
				commandBar = new MenuBar(this.barManager, parentBar, name, displayName, position, command, id);
				commandBar.Visible = defaultVisible;
			}

			if(commandBar != null)
				this.List.Add(commandBar);
			return commandBar;
		}

		protected override ICommandBarControl CreateCommandControl(CommandBarControlType type, ICommand command, string commandBarName, int position, int width, bool showCaption, ICommandBar parentBar) {
			if(parentBar == null)
				return null;

            // Toolbars get no controls here, which matches VsCommandBar.AddControl returning null.
            if (parentBar.Type == CommandBarType.ContextMenu) 
				return ((VsPopupMenu)parentBar).AddControl(command, type, position);
            else if (parentBar.Type == CommandBarType.MenuBar) 
				return parentBar.AddControl(command, type, position);
		
			return null;
		}

		protected override void AttachCommandBarToControl(ICommandBar commandBar, ICommandBarControl commandControl) {
		}

		public override void UpdateControls() {
            lock (this.lockObject) {
                IVsUIShell shell = this.serviceProvider.GetService(typeof(SVsUIShell)) as IVsUIShell;
                shell.UpdateCommandUI(0);
            }
		}
        
		public override void Unload() {
            // Zeroing the cookie makes a second Unload skip the unsubscribe.
            if (broadcastMsgCookie != 0) {
                if (shell != null)
                    shell.UnadviseBroadcastMessages(broadcastMsgCookie);
                broadcastMsgCookie = 0;
            }
			shell = null;
			base.Unload();
		}

		#region IVsBroadcastMessageEvents Members

		public int OnBroadcastMessage(uint msg, IntPtr wParam, IntPtr lParam) {
			// wParam is not checked, so popups close both when the application is activated and
			// when it is deactivated.
			if (msg == 0x001C) { // WM_ACTIVATEAPP
				this.HidePopup();
			}
			return VSConstants.S_OK;
		}

		#endregion
    }
}
