/*
 * Provides a tool window base with a toolbar combo box of data connections that tracks the current
 * IDataConnectionSupport and keeps the list in step with the connection service. Service events
 * are attached once the service exists and go through DelayedReload, which restarts a 200 ms timer
 * or only marks the list stale while the window is off screen. The list is rebuilt on a timer
 * tick, before the popup opens or on activation. When changing connections is allowed, item 0
 * prompts for a new connection, and other items are passed to the "ConnectionList" command.
 * Subclasses may throw OperationCanceledException from OnClosing or OnConnectionChanging to veto
 * closing, modification or removal.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Controls;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor
{
	#region ConnectableToolWindowControl

	public class ConnectableToolWindowControl : Devart.Shell.ToolWindowControlWithToolbar, IConnectable
	{
        #region Programming interface

        /// <summary>
        /// Provider id.
        /// </summary>
		private Guid provider = Guid.Empty;

		private System.ComponentModel.Container components;
		private DevExpress.XtraBars.BarEditItem cbConnectionList;
		private RepositoryItemImageComboBoxEx cf;
		/// <summary>
		/// A 200 ms WinForms timer that merges several connection-collection events into one
		/// FillConnectionList call.
		/// </summary>
		private System.Windows.Forms.Timer cancelTimer;
		/// <summary>
		/// This is true only while OpenConnection is inside ConnectionSupport.Open.
		/// </summary>
		protected bool connectionOpening;
		private bool connectOnActivate;
		private System.Windows.Forms.ImageList imageList;
		/// <summary>
		/// Marks the combo list as stale. It is set by a connection change or by a collection event
		/// while off screen, and cleared at the start of FillConnectionList.
		/// </summary>
		private bool connectionChanged;
		/// <summary>
		/// Guards against re-entry, so nested FillConnectionList calls return at once while a
		/// rebuild is running.
		/// </summary>
		private bool fillConnectionList;
		private bool firstActivation;
		/// <summary>
		/// Set while a new connection is being prompted for, so that selection changes raised
		/// meanwhile are ignored.
		/// </summary>
		private bool modifying;
		/// <summary>
		/// True during OnToolWindowActivated, so the ConnectionSupport setter accepts changes even
		/// before IsOnScreen becomes true.
		/// </summary>
		private bool showingUI;
		/// <summary>
		/// Set once modules start unloading, after which OnToolWindowActivated returns at once.
		/// </summary>
		private bool darkStart;
		/// <summary>
		/// Lets UpdateControls queue only one BeginInvoke at a time.
		/// </summary>
		protected bool canUpdateCommands = true;

        /// <summary> 
        /// Constructor.
        /// </summary>
        public ConnectableToolWindowControl(Guid provider)
		{
			InitializeComponent();
			this.provider = provider;
			cbConnectionList.Caption = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Caption;
			cbConnectionList.Hint = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Hint;

			// Handlers are attached only once the IDataConnectionService exists, by OnCreated, and
			// Dispose detaches them.
			MiscUtils.DoWhenServiceCreated<IDataConnectionService>(OnCreated);

			// subscribe once to allow unloading of dataaccess
			ServiceManager.Shell.ModulesUnloading += new ModulesUnloadingEventHandler(OnUnloading);

			this.connectionChanged = true;
			this.firstActivation = true;
			// normalFont keeps the editor font for ordinary items. boldFont has the same family
			// and size in bold, becomes the drop-down font that GetFont returns for the current
			// connection, and is disposed in Dispose.
			this.normalFont = this.cf.Appearance.Font;
			WinUtils.FixFPU();
			this.cf.AppearanceDropDown.Font = this.boldFont = new System.Drawing.Font(this.cf.Appearance.Font.FontFamily, this.cf.Appearance.Font.Size, System.Drawing.FontStyle.Bold);
			this.cf.DrawItem += new ListBoxDrawItemEventHandler(cf_DrawItem);
		}


        /// <summary>
        /// <see cref="Control.Dispose(bool)"/>
        /// </summary>
		protected override void Dispose(bool disposing)
		{
			// The IsDisposed check stops a second Dispose(true) from detaching handlers and
			// disposing members twice.
			if (disposing && !IsDisposed)
			{
				IDataConnectionService service = ServiceManager.TryGetService<IDataConnectionService>();
				if (service != null)
				{
					// Removing a new delegate instance works because delegates compare equal by
					// target and method.
					service.ConnectionAdded -= new ConnectionEventHandler(OnConnectionCollectionChanged);
					service.ConnectionRemoved -= new ConnectionEventHandler(OnConnectionCollectionChanged);
					service.NodeMoved -= new EventHandler<NodeAddedEventArgs>(OnConnectionCollectionChanged);
					service.NodeChanged -= new EventHandler<NodeEventArgs>(OnConnectionCollectionChanged);
					service.ConnectionModifying -= new EventHandler<ConnectionCancelEventArgs>(service_ConnectionModifying);
					service.ConnectionRemoving -= new EventHandler<ConnectionsCancelEventArgs>(service_ConnectionRemoving);
				}

				ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(OnUnloading);

				if (cancelTimer != null)
				{
					cancelTimer.Tick -= new EventHandler(cancelTimer_Tick);
					cancelTimer.Stop();
					cancelTimer = null;
				}

				if (cf != null)
				{
					cf.Dispose();
					cf = null;
				}
				if (boldFont != null)
					boldFont.Dispose();

                if (barManager != null)
				{
					barManager.Dispose();
					barManager = null;
				}
				if (components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Handling of the collection changes

        protected virtual ComboBoxEdit ConnectionListComboBox
		{
			get { return null; }
		}


        protected virtual bool MultypleProvidersSupported
		{
			get { return false; }
		}

        protected bool IsFirstActivation
		{
			get { return firstActivation; }
		}

		protected bool WasClosed
		{
			get { return wasClosed; }
		}

		private bool wasClosed;

        public override void OnToolWindowActivated()
		{
			base.OnToolWindowActivated();
			if (darkStart)
				return;
			showingUI = true;

			try
			{
				// A window reopened after closing, or set to ConnectOnActivate, picks up the
				// current connection through Reload(true).
				if (wasClosed || ConnectOnActivate)
				{
					wasClosed = false;
					firstActivation = false;
					Reload(true);
				}

				// The current connection is chosen and the list rebuilt only when the list is
				// stale and the service holds at least one connection.
				if (connectionChanged && ServiceManager.GetService<IDataConnectionService>().Count > 0)
				{
					// select the current connection
					if (ConnectionSupport == null)
					{
						// When this window has a fixed Provider and the current connection belongs
						// to another provider, the service's default connection for this provider
						// is used instead.
						IDataConnection conn = SytaTorUtils.GetCurrentConnection(true);
						// check that the connection supports the provider!!!
						if (this.Provider != Guid.Empty && conn != null && conn.Provider != this.Provider)
							conn = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(this.Provider);
						if (conn != null)
							SetConnectionSupport(conn == null ? null : conn.ConnectionSupport, true);
					}
					// SetConnectionSupport may already have rebuilt the list through
					// UpdateConnection and cleared the flag, so checking again avoids a second
					// rebuild.
					if (connectionChanged)
						FillConnectionList();
				}

				// On first activation with a connection that is already open, the window reloads
				// without changing its connection support.
				if (firstActivation && ConnectionSupport != null && ConnectionSupport.IsOpen)
					Reload(false);

				firstActivation = false;
			}
			finally
			{
				showingUI = false;
			}
		}


        public override void OnToolWindowClosed()
		{
			base.OnToolWindowClosed();
			wasClosed = true;
		}

		#endregion

		#region Methods

        protected override void InitializeToolbar()
		{
			base.InitializeToolbar();
			barManager.Images = ServiceManager.Images.ImageList;
			BindButton(cbConnectionList, "ConnectionList", "SytaTor", false, false);
		}


        protected virtual void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
		{
			// Using |= means a pending stale flag is never cleared here, because only
			// FillConnectionList clears it.
			connectionChanged |= (connectionSupport != newConnectionSupport);
			connectionSupport = newConnectionSupport;
			// UpdateControls runs later through BeginInvoke, while UpdateConnection either
			// rebuilds a stale list or just shows the current name.
			UpdateControls();
			UpdateConnection();
		}


        protected void Reload(bool changeConnectionSupport)
		{
			if (changeConnectionSupport)
			{
				// The current connection takes priority. Without one, the existing support is kept
				// unless its DataConnection is gone, in which case it becomes null.
				IDataConnection connection = SytaTorUtils.GetCurrentConnection(true);

				IDataConnectionSupport newConnectionSupport = this.ConnectionSupport;
				if (connection != null)
					newConnectionSupport = connection.ConnectionSupport;
				else if (newConnectionSupport != null && newConnectionSupport.DataConnection == null)
					newConnectionSupport = null;

				SetConnectionSupport(newConnectionSupport, false);
			}
			InternalReload();
		}


        /// <summary>
        /// This virtual hook rebuilds the list in the base class only when it is stale.
        /// </summary>
        protected virtual void InternalReload()
		{
			if (connectionChanged)
				FillConnectionList();
		}

		protected virtual void OpenConnection()
		{
			// Requires ConnectionSupport to be set and does nothing if the connection is already
			// open. If Open fails, ConnectOnActivate is cleared so that later activations do not
			// reconnect, and the exception is rethrown.
			if (ConnectionSupport == null)
				throw new InvalidOperationException("ConnectionSupport == null");

			if (ConnectionSupport.IsOpen)
				return;

			connectionOpening = true;
			try
			{
				ConnectionSupport.Open();
			}
			catch
			{
				ConnectOnActivate = false;
				throw;
			}
			finally
			{
				connectionOpening = false;
			}
		}

        protected override void UpdateControls()
		{
			// The flag is cleared before queueing and restored in the queued delegate's finally
			// block, so calls made before the delegate runs are dropped and one base update covers
			// them. The delegate does nothing if the control has been disposed by then.
			if (canUpdateCommands)
			{
				canUpdateCommands = false;

				ServiceManager.SyncInvoke.BeginInvoke(
					new MethodInvoker(delegate
						{
							try
							{
								if (IsDisposed)
									return;
								base.UpdateControls();
								cbConnectionList.Enabled = true;
							}
							finally
							{
								canUpdateCommands = true;
							}
						}), null);
			}
		}


        protected void OnConnectionListSelectedIndexChanged()
		{
			if (!AllowChangeConnection || modifying)
				return;

			// Reads the index from the subclass combo when one is supplied, and otherwise from the
			// toolbar item's active editor.
			int index = (ConnectionListComboBox ?? ((DevExpress.XtraEditors.ComboBoxEdit)cbConnectionList.Manager.ActiveEditor)).SelectedIndex;

			// AllowChangeConnection was checked above, so index 0 here is always the
			// new-connection entry added first by FillConnectionList.
			if (index == 0)
			{
				try
				{
					modifying = true;
					IDataConnection conn = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(this.Provider, true);
					// A new connection is applied through the ConnectionSupport setter. If the
					// prompt returns null, DelayedReload restores the list.
					if (conn != null)
						ConnectionSupport = conn.ConnectionSupport;
					else
						DelayedReload();
				}
				finally
				{
					modifying = false;
				}
			}
			else
			{
				// Skips the new-connection entry so the index matches the command's list, for
				// example combo index 3 becomes command index 2. An index of -1 stays -1, so the
				// command is updated but not invoked.
				if (index > 0)
					index--;

				IListCommand command = ServiceManager.Commands.FindCommand("ConnectionList", "SytaTor") as IListCommand;
				try
				{
					ServiceManager.Commands.UpdateCommand(command, this);
					command.SelectedIndex = index;
					if (index >= 0)
						ServiceManager.Commands.InvokeCommand(command, this);
				}
				finally
				{
					// The list is rebuilt even when the command throws, so the displayed items
					// reflect the current state.
					FillConnectionList();
				}
			}
		}


		#region Connection list

		private void FillConnectionList()
		{
			// Does nothing while the control is disposing or disposed, while modules unload, or
			// while a rebuild is already running.
			if (IsDisposed || Disposing || ServiceManager.IsUnloading || fillConnectionList)
				return;

			connectionChanged = false;
			fillConnectionList = true;

			try
			{
				System.Collections.Generic.IList<IDataConnection> list = null;

				IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();
				// When several providers are supported, every connection in the service is listed;
				// otherwise the list is what GetConnectionList returns for this control.
				if (MultypleProvidersSupported)
				{
					list = new System.Collections.Generic.List<IDataConnection>(service.Count);
					foreach (IDataConnection conn in service)
						list.Add(conn);
				}
				else
					list = ServiceManager.GetService<IDataConnectionService>().GetConnectionList(MultypleProvidersSupported ? null : this);
					
				
				RepositoryItemComboBox ri = ConnectionListComboBox == null ? this.cf : ConnectionListComboBox.Properties;
				RepositoryItemImageComboBox ric = ri as RepositoryItemImageComboBox;
				// SmallImages is detached and the images cleared so image indexes start again from
				// zero, and AddConnection attaches the list again when it adds an image.
				if (ric != null)
					ric.SmallImages = null;
				this.imageList.Images.Clear();

				ri.Items.Clear();

				// The new-connection entry goes first, which the index-0 handling in
				// OnConnectionListSelectedIndexChanged depends on.
				if (AllowChangeConnection)
					AddConnection(ri, DbStringsRes.ConnectionNewItem);

				foreach (IDataConnection connection in list)
					AddConnection(ri, connection);

				// connectionChanged was cleared at the start, so UpdateConnection only shows the
				// current name here and does not rebuild again.
				UpdateConnection();
			}
			finally
			{
				fillConnectionList = false;
			}
		}

		private void AddConnection(RepositoryItemComboBox ri, IDataConnection connection)
		{
			RepositoryItemImageComboBox ric = ri as RepositoryItemImageComboBox;

			if (ric == null)
				ri.Items.Add(connection.Name);
			else
			{
				ICategoryService service = ServiceManager.TryGetService<ICategoryService>();
				if (service != null)
				{
					// Images are keyed by the category id string, and IndexOfKey returns the first
					// image stored under a key. Connections in the same category therefore show
					// the first image added for it, and a connection whose category has no image
					// gets index -1.
					System.Drawing.Image image = service.GetCategoryImageProvider(connection.Provider).GetImage(connection.CategoryId);
					if (image != null)
					{
						ric.SmallImages = this.imageList;
						this.imageList.Images.Add(connection.CategoryId.ToString(), image);
					}
					ric.Items.Add(new ImageComboBoxItem(connection.Name, this.imageList.Images.IndexOfKey(connection.CategoryId.ToString())));
				}
				else
					ric.Items.Add(new ImageComboBoxItem(connection.Name));
			}
		}

		private void AddConnection(RepositoryItemComboBox ri, string o)
		{
			RepositoryItemImageComboBox ric = ri as RepositoryItemImageComboBox;

			if (ric == null)
				ri.Items.Add(o);
			else
				ric.Items.Add(new ImageComboBoxItem(o));
		}

	#region Notification of modifications
		private void UpdateConnection()
		{
			if (connectionChanged)
			{
				FillConnectionList();
				return;
			}

			// With no connection support or no DataConnection, the empty name clears the displayed
			// text.
			String name = String.Empty;
			if (ConnectionSupport != null && ConnectionSupport.DataConnection != null)
				name = ConnectionSupport.DataConnection.Name;
			
			if (ConnectionListComboBox == null)
				cbConnectionList.EditValue = name;
			else
				ConnectionListComboBox.EditValue = name;
		}

		private void DelayedReload()
		{
			// While the window is off screen, or without a timer, the list is only marked stale
			// and rebuilt on the next activation, popup or connection change. Otherwise Stop and
			// Start restart the 200 ms window.
			if (cancelTimer == null || !IsOnScreen)
			{
				connectionChanged = true;
				return;
			}

			cancelTimer.Stop();
			cancelTimer.Start();
		}
		#endregion

	#endregion

        #region Connection

        /// <summary>
		/// True if changing of connection is allowed.
		/// </summary>
		public virtual bool AllowChangeConnection
		{
			get { return true; }
		}

        /// <summary>
        /// True to open the default connection whan the control is loaded. 
        /// </summary>
        public bool ConnectOnActivate
        {
            get { return connectOnActivate; }
            set { connectOnActivate = value; }
        }

		private IDataConnectionSupport connectionSupport;


        public virtual IDataConnectionSupport ConnectionSupport
		{
			get { return connectionSupport; }
			set
			{
				// A change made while the window is hidden and not activating is discarded, and
				// wasClosed is set so the next activation calls Reload(true) to fetch the current
				// connection.
				if (!IsOnScreen && !showingUI)
				{
					wasClosed = true;
					return;
				}

				if (connectionSupport != value)
				{
					// OnConnectionChanging(false) runs before the switch, so an override can throw
					// and stop the change.
					OnConnectionChanging(false);
					SetConnectionSupport(value, false);
					Reload(false);
				}
			}
		}


        public virtual Guid Provider
		{
			get
			{
				// With no fixed provider, the provider of the current connection support is
				// reported, or Guid.Empty when there is none.
				if (provider == Guid.Empty && ConnectionSupport != null)
					return ConnectionSupport.Provider;
				return provider;
			}
			protected set
			{
				provider = value;
			}
		}

        /// <summary>
        /// <seealso cref="IConnectable.OnConnectionChanging"/>
        /// </summary>
		public virtual void OnConnectionChanging(bool deleting)
		{
			// When the shown connection is being deleted, any pending delayed reload is stopped.
			if (deleting)
			{
				cancelTimer.Stop();
			}
		}

		#endregion

		#region Closing

        public override bool OnToolWindowClosing()
		{
			// An OperationCanceledException from OnClosing keeps the window open by returning
			// false without consulting the base class.
			try
			{
				OnClosing();
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			return base.OnToolWindowClosing();
		}

        /// <summary>
        /// Called when the window is about to be closed.
        /// </summary>
        public virtual void OnClosing()
		{
			if (cancelTimer != null)
				cancelTimer.Stop();
		}

		#endregion

		#endregion

		#endregion

		#region Misc Implementation

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.cancelTimer = new System.Windows.Forms.Timer();
			this.cbConnectionList = new DevExpress.XtraBars.BarEditItem();
			this.cf = new RepositoryItemImageComboBoxEx();
			this.imageList = new System.Windows.Forms.ImageList();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			this.SuspendLayout();
			// 
			// barManager
			// 
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] { this.cbConnectionList });
			// 
			// toolBar
			// 
			this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] { new DevExpress.XtraBars.LinkPersistInfo(this.cbConnectionList) });
			// 
			// cbConnectionList
			// 
			this.cbConnectionList.Id = 1;
			this.cbConnectionList.Name = "cbConnectionList";
			this.cbConnectionList.Edit = this.cf;
			this.cbConnectionList.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Caption;
			this.cbConnectionList.Width = 150;
			// 
			// imageList
			// 
			this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			// 
			// cf
			// 
			this.cf.AutoComplete = false;
			this.cf.AllowFocused = true;
			this.cf.DropDownRows = 25;
			this.cf.TextEditStyle = TextEditStyles.HideTextEditor;
			this.cf.SelectedIndexChanged += new EventHandler(this.OnSelectedIndexChanged);
			this.cf.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.cf_QueryPopUp);
			// 
			// cancelTimer
			// 
			this.cancelTimer.Interval = 200;
			this.cancelTimer.Tick += new EventHandler(this.cancelTimer_Tick);
			this.components.Add(this.cancelTimer);
			this.components.Add(this.imageList);
			// 
			// ConnectableToolWindowControl
			// 
			this.Name = "ConnectableToolWindowControl";
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion

		#region Event handlers
		private void OnSelectedIndexChanged(object sender, EventArgs e)
		{
			OnConnectionListSelectedIndexChanged();
		}

        /// <summary>
        /// <seealso cref="System.Windows.Forms.Timer.Tick"/>
        /// </summary>
		private void cancelTimer_Tick(object sender, EventArgs e)
		{
			// The timer is stopped first, so one burst of events leads to a single rebuild.
			cancelTimer.Stop();
			FillConnectionList();
		}

		private void cf_QueryPopUp(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Before the drop-down opens, a pending or stale reload is done at once so the popup
			// shows current items.
			if (cancelTimer.Enabled || connectionChanged)
			{
				cancelTimer.Stop();
				FillConnectionList();
			}
		}

		System.Drawing.Font normalFont;
		System.Drawing.Font boldFont;

		/// <summary>
		/// Returns normalFont when there is no current connection, for the new-connection entry,
		/// and for items whose text differs from the current connection's name. Otherwise it
		/// returns the bold drop-down font, so with current connection "Prod" only the item "Prod"
		/// is bold.
		/// </summary>
		private System.Drawing.Font GetFont(object aItem, int index)
		{
			IDataConnection c = SytaTorUtils.GetCurrentConnection(false);

			String name = c == null ? null : c.Name;

			if (name == null || (this.AllowChangeConnection && index == 0) || (aItem != null && aItem.ToString() != name))
				return normalFont;
			return this.cf.AppearanceDropDown.Font;
		}
        
        private void OnConnectionCollectionChanged(object sender, NodeAddedEventArgs e) { DelayedReload(); }
        
        private void OnConnectionCollectionChanged(object sender, NodeEventArgs e) { DelayedReload(); }
        
        private void OnConnectionCollectionChanged(object sender, IDataConnection connection) { DelayedReload(); }

		/// <summary>
		/// The handler detaches itself, and darkStart makes later activations return immediately.
		/// </summary>
		private void OnUnloading()
		{
			ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(OnUnloading);
			darkStart = true;
		}

        /// <summary>
        /// <see cref="DevExpress.XtraEditors.ListBoxDrawItemEventHandler"/>
        /// </summary>
		private void cf_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			e.Appearance.Font = GetFont(e.Item, e.Index);
		}

        private void service_ConnectionRemoving(object sender, ConnectionsCancelEventArgs e)
		{
			// Only the connection shown in this window matters; OperationCanceledException from an
			// override cancels the removal.
			if (!e.Cancel && ConnectionSupport != null && e.Connections.Contains(ConnectionSupport.DataConnection))
			{
				try
				{
					OnConnectionChanging(true);
				}
				catch (OperationCanceledException)
				{
					e.Cancel = true;
				}
			}
		}

        private void service_ConnectionModifying(object sender, ConnectionCancelEventArgs e)
		{
			// Reacts only when the connection being modified is the one shown here, and an
			// OperationCanceledException from OnConnectionChanging cancels the modification.
			if (!e.Cancel && ConnectionSupport != null && ConnectionSupport.DataConnection == e.Connection)
			{
				try
				{
					OnConnectionChanging(false);
				}
				catch (OperationCanceledException)
				{
					e.Cancel = true;
				}
			}
		}

        /// <summary>
        /// Called when the service is loaded.
        /// </summary>
		private void OnCreated(IDataConnectionService service)
		{
			// Collection changes all lead to DelayedReload, while the Modifying and Removing
			// events give OnConnectionChanging a chance to veto.
			service.ConnectionAdded += new ConnectionEventHandler(OnConnectionCollectionChanged);
			service.ConnectionRemoved += new ConnectionEventHandler(OnConnectionCollectionChanged);
			service.NodeMoved += new EventHandler<NodeAddedEventArgs>(OnConnectionCollectionChanged);
			service.NodeChanged += new EventHandler<NodeEventArgs>(OnConnectionCollectionChanged);
			service.ConnectionModifying += new EventHandler<ConnectionCancelEventArgs>(service_ConnectionModifying);
			service.ConnectionRemoving += new EventHandler<ConnectionsCancelEventArgs>(service_ConnectionRemoving);
		}
		#endregion


		class RepositoryItemImageComboBoxEx : RepositoryItemImageComboBox
		{
			public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
			{
				base.CreateViewInfo();
				// Returns ImageComboBoxEditViewInfoEx as the view info, and the result of the base
				// call is not used.
				return new ImageComboBoxEditViewInfoEx(this);
			}
		}

		#endregion
	}

	#endregion
}
