/*
 * A tool-window base control that keeps a toolbar combo box of data connections in step with the
 * connection service and with the window's current connection support. The constructor subscribes
 * to connection service events, and each of those events either restarts a 200 ms timer or marks
 * the list stale with NeedRefresh. Activation, closing and the ConnectionSupport setter decide
 * when to adopt the current connection and reload. Picking item 0 prompts for a new connection,
 * while other picks are shifted down by one and passed to the ConnectionList command. The updating
 * flag stops list rebuilds from re-entering each other, and canUpdateCommands merges repeated
 * UpdateControls calls into one deferred call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Devart.Shell;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.Shell.Controls;
using Devart.Shell.Utils;
using DevExpress.XtraEditors;

namespace Devart.SytaTor
{
	/// <summary>
	/// Subclasses may override ConnectionListComboBox to supply their own combo box. While it
	/// returns null, the toolbar item cbConnectionList and its RepositoryItemComboBox are used.
	/// </summary>
	public class ConnectableToolWindowControl : ToolWindowControlWithToolbar, IConnectable
	{
		/// <summary>
		/// Fixed at construction. When it is Guid.Empty, the Provider property falls back to the
		/// provider of the current connection support.
		/// </summary>
		private Guid provider;

		private System.ComponentModel.Container components = null;
		private BarEditItem cbConnectionList;
		private RepositoryItemImageComboBoxEx RepositoryItemComboBox;
		/// <summary>
		/// Debounce timer with a 200 ms interval set in InitializeComponent. Each restart postpones
		/// the rebuild, so a burst of service events causes a single reload.
		/// </summary>
		private Timer _updateTimer;
		/// <summary>
		/// True only while OpenConnection is inside ConnectionSupport.Open. It is reset in a
		/// finally block even when opening fails.
		/// </summary>
		protected bool connectionOpening;

		bool _connectOnActivate;

		private ImageList _imageList;
		private IDataConnectionSupport connectionSupport;
		/// <summary>
		/// Marks the list as possibly stale. Only ReloadConnectionList clears it, and it does so
		/// before rebuilding.
		/// </summary>
		private bool NeedRefresh;
		/// <summary>
		/// Re-entrancy guard: ReloadConnectionList returns at once while this is true. The
		/// ConnectionSupport setter also accepts values during an update even when the window is
		/// hidden.
		/// </summary>
		private bool updating;
		/// <summary>
		/// Set on close, or when ConnectionSupport is assigned while the window is hidden. The next
		/// activation then reloads from the current connection.
		/// </summary>
		private bool wasClosed;
		private bool _firstActivation;
		private Font _itemFont;
		private Font _boldFont;
		/// <summary>
		/// Set once the shell starts unloading modules. From then on, activation does nothing
		/// beyond the base call.
		/// </summary>
		private bool inActive;
		/// <summary>
		/// Blocks nested selection handling while PromptAndAddConnection runs and the new
		/// connection is assigned.
		/// </summary>
		private bool noAssigningConnection;
		protected bool canUpdateCommands = true;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ConnectableToolWindowControl(Guid provider)
		{
			InitializeComponent();

			this.provider = provider;

			cbConnectionList.Caption = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Caption;
			cbConnectionList.Hint = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Hint;

			// The subscriptions are made through DoWhenServiceCreated. Dispose detaches the same
			// handlers if TryGetService finds the service.
			MiscUtils.DoWhenServiceCreated<IDataConnectionService>(delegate(IDataConnectionService connectionService)
				{
					connectionService.ConnectionAdded += connectionListChanged;
					connectionService.ConnectionRemoved += connectionListChanged;
					connectionService.NodeMoved += connectionService_NodeMoved;
					connectionService.NodeChanged += connectionService_NodeChanged;
					connectionService.ConnectionModifying += connectionService_ConnectionModifying;
					connectionService.ConnectionRemoving += connectionService_ConnectionRemoving;
				});

			ServiceManager.Shell.ModulesUnloading += new ModulesUnloadingEventHandler(Shell_ModulesUnloading);

			// Starts stale so that the first activation builds the list.
			NeedRefresh = true;
			_firstActivation = true;

			// _itemFont is the appearance's own font and is not disposed here. The bold copy is
			// owned and is disposed in Dispose. SelectFont draws only the current connection in
			// bold.
			_itemFont = RepositoryItemComboBox.Appearance.Font;
			WinUtils.FixFPU();
			_boldFont = new Font(this.RepositoryItemComboBox.Appearance.Font.FontFamily, this.RepositoryItemComboBox.Appearance.Font.Size, FontStyle.Bold);
			this.RepositoryItemComboBox.AppearanceDropDown.Font = _boldFont;
			this.RepositoryItemComboBox.DrawItem += new ListBoxDrawItemEventHandler(RepositoryItemComboBox_DrawItem);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && !this.IsDisposed)
			{
				IDataConnectionService connectionService = ServiceManager.TryGetService<IDataConnectionService>();
				if (connectionService != null)
				{
					connectionService.ConnectionAdded -= connectionListChanged;
					connectionService.ConnectionRemoved -= connectionListChanged;
					connectionService.NodeMoved -= connectionService_NodeMoved;
					connectionService.NodeChanged -= connectionService_NodeChanged;
					connectionService.ConnectionModifying -= connectionService_ConnectionModifying;
					connectionService.ConnectionRemoving -= connectionService_ConnectionRemoving;
				}
				// Removing a new delegate instance still works, because delegate equality compares
				// the target and the method.
				ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(Shell_ModulesUnloading);

				if (_updateTimer != null)
				{
					_updateTimer.Tick -= _updateTimer_Tick;
					_updateTimer.Stop();
					_updateTimer = null;
				}

				if (RepositoryItemComboBox != null)
				{
					RepositoryItemComboBox.Dispose();
					RepositoryItemComboBox = null;
				}

				if (_boldFont != null)
				{
					_boldFont.Dispose();
					_boldFont = null;
				}

				if (barManager != null)
				{
					barManager.Dispose();
					barManager = null;
				}

				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		protected virtual ComboBoxEdit ConnectionListComboBox
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return null; }
		}

		protected virtual bool MultypleProvidersSupported
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		protected bool IsFirstActivation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _firstActivation; }
		}

		protected bool WasClosed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return wasClosed; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnToolWindowActivated()
		{
			base.OnToolWindowActivated();
			if (inActive)
				return;

			// Held true for the whole activation so list rebuilds triggered by nested calls are
			// suppressed; the explicit ReloadConnectionList call below clears it briefly so the
			// list is rebuilt.
			updating = true;
			try
			{

				if (wasClosed || ConnectOnActivate)
				{
					wasClosed = false;
					_firstActivation = false;
					Reload(true);
				}

				// Example: the window's provider is A and the current connection uses provider B,
				// so the default connection for A is used instead.
				if (NeedRefresh && ServiceManager.GetService<IDataConnectionService>().Count > 0)
				{
					if (ConnectionSupport == null)
					{
						IDataConnection connection = SytaTorUtils.GetCurrentConnection(true);
						if (Provider != Guid.Empty && connection != null && connection.Provider != Provider)
						{
							connection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(Provider);
						}
						if (connection != null)
						{
							SetConnectionSupport(connection == null ? null : connection.ConnectionSupport, true);
						}
					}

					// The nested NarrowServerExplorerDBList call could not rebuild while updating
					// was true, so NeedRefresh is still set. The flag is lowered briefly so this
					// rebuild goes through.
					if (NeedRefresh)
					{
						updating = false;
						ReloadConnectionList();
						updating = true;
					}
				}

				// The first activation with an already open connection runs InternalReload, which
				// subclasses may override to load their content.
				if (_firstActivation && ConnectionSupport != null && ConnectionSupport.IsOpen)
				{
					Reload(false);
				}
				_firstActivation = false;
			}
			finally
			{
				updating = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnToolWindowClosed()
		{
			base.OnToolWindowClosed();

			wasClosed = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void InitializeToolbar()
		{
			base.InitializeToolbar();

			barManager.Images = ServiceManager.Images.ImageList;

			this.BindButton(cbConnectionList, "ConnectionList", "SytaTor", false, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
		{
			// Only ever sets the flag and never clears it, so switching to a different support
			// forces a rebuild.
			NeedRefresh |= connectionSupport != newConnectionSupport;
			connectionSupport = newConnectionSupport;
			UpdateControls();

			// Either rebuilds the list, when it is stale, or just shows the current connection's
			// name.
			NarrowServerExplorerDBList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void Reload(bool changeConnectionSupport)
		{
			// Adopts the current connection if there is one. Otherwise it keeps the existing
			// support, unless that support has lost its DataConnection, in which case it becomes
			// null.
			if (changeConnectionSupport)
			{
				IDataConnection connection = SytaTorUtils.GetCurrentConnection(true);
				IDataConnectionSupport newConnectionSupport = ConnectionSupport;
				if (connection != null)
				{
					newConnectionSupport = connection.ConnectionSupport;
				}
				else if (newConnectionSupport != null && newConnectionSupport.DataConnection == null)
				{
					newConnectionSupport = null;
				}
				SetConnectionSupport(newConnectionSupport, false);
			}
			InternalReload();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void InternalReload()
		{
			if (NeedRefresh)
			{
				ReloadConnectionList();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void OpenConnection()
		{
			// Throws when there is no support and does nothing if the connection is already open.
			// A failed open clears ConnectOnActivate so the next activation does not retry, then
			// rethrows.
			if (ConnectionSupport == null)
			{
				throw new InvalidOperationException("ConnectionSupport == null");
			}
			if (ConnectionSupport.IsOpen)
			{
				return;
			}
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void UpdateControls()
		{
			// The first call posts DeferredUpdateControls. Further calls are ignored until that
			// deferred call's finally block sets the flag back.
			if (canUpdateCommands)
			{
				canUpdateCommands = false;
				ServiceManager.SyncInvoke.BeginInvoke(new MethodInvoker(DeferredUpdateControls), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void DeferredUpdateControls()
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
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void OnConnectionListSelectedIndexChanged()
		{
			if (AllowChangeConnection && !noAssigningConnection)
			{
				// Without an override, the selection is read from the toolbar item's active
				// in-place editor, cast to ComboBoxEdit.
				var conList = ConnectionListComboBox ?? (ComboBoxEdit)cbConnectionList.Manager.ActiveEditor;
				int selIndex = conList.SelectedIndex;
				// Index 0 is the "new connection" item that ReloadConnectionList adds while
				// AllowChangeConnection is true.
				if (selIndex == 0)
				{
					try
					{
						noAssigningConnection = true;
						IDataConnection newConnection = ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(Provider, true);
						if (newConnection != null)
						{
							ConnectionSupport = newConnection.ConnectionSupport;
						}
						else
						{
							ReloadConnectionListLater();
						}
					}
					finally
					{
						noAssigningConnection = false;
					}
				}
				else
				{
					// Removes the offset of the "new connection" item. For example, combo index 2
					// becomes command index 1. A value of -1 (no selection) stays -1, so the
					// command is updated but not invoked.
					if (selIndex > 0)
					{
						selIndex--;
					}
					IListCommand cmd = ServiceManager.Commands.FindCommand("ConnectionList", "SytaTor") as IListCommand;
					try
					{
						ServiceManager.Commands.UpdateCommand(cmd, this);
						cmd.SelectedIndex = selIndex;
						if (selIndex >= 0)
						{
							ServiceManager.Commands.InvokeCommand(cmd, this);
						}
					}
					finally
					{
						// Rebuilt in every case so the combo reflects the command's result, even
						// if the command threw.
						ReloadConnectionList();
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReloadConnectionList()
		{
			// Skipped during disposal, during module unloading, or while another update runs.
			// NeedRefresh then stays set.
			if (IsDisposed || Disposing || ServiceManager.IsUnloading || updating)
				return;

			// Cleared before the rebuild so that the closing NarrowServerExplorerDBList call only
			// sets the text and does not recurse.
			NeedRefresh = false;
			updating = true;
			try
			{
				IList<IDataConnection> collection = null;
				IDataConnectionService dataConnections = ServiceManager.GetService<IDataConnectionService>();
				if (MultypleProvidersSupported)
				{
					collection = new List<IDataConnection>(dataConnections.Count);
					foreach (IDataConnection cn in dataConnections)
					{
						collection.Add(cn);
					}
				}
				else
				{
					collection = ServiceManager.GetService<IDataConnectionService>().GetConnectionList(this);
				}
				RepositoryItemComboBox repositoryItem = (this.ConnectionListComboBox == null)
					? this.RepositoryItemComboBox
					: this.ConnectionListComboBox.Properties;

				var imageItem = repositoryItem as RepositoryItemImageComboBox;
				// The images are detached and cleared before the items are rebuilt.
				// AddRepositoryItemComboBoxItem reattaches the list when it adds an image.
				if (imageItem != null)
				{
					imageItem.SmallImages = null;
				}
				_imageList.Images.Clear();

				repositoryItem.Items.Clear();
				// When this item is present, every connection's combo index is one above its
				// command index.
				if (AllowChangeConnection)
				{
					AddRepositoryItemComboBoxItem(repositoryItem, DbStringsRes.ConnectionNewItem);
				}

				foreach (IDataConnection connection in collection)
				{
					AddRepositoryItemComboBoxItem(repositoryItem, connection);
				}
				NarrowServerExplorerDBList();

			}
			finally
			{
				updating = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddRepositoryItemComboBoxItem(RepositoryItemComboBox items, IDataConnection connection)
		{
			var imageItem = items as RepositoryItemImageComboBox;
			if (imageItem == null)
			{
				items.Items.Add(connection.Name);
				return;
			}

			// Images are keyed by category id. ImageList's IndexOfKey returns -1 when no image
			// exists under that key, which gives an item without an icon.
			ICategoryService categoryService = ServiceManager.TryGetService<ICategoryService>();
			if (categoryService != null)
			{
				ICategoryImageProvider categoryImageProvider = categoryService.GetCategoryImageProvider(connection.Provider);

				Image img = categoryImageProvider.GetImage(connection.CategoryId);

				if (img != null)
				{
					imageItem.SmallImages = _imageList;
					_imageList.Images.Add(connection.CategoryId.ToString(), img);
				}
				imageItem.Items.Add(new ImageComboBoxItem(connection.Name, _imageList.Images.IndexOfKey(connection.CategoryId.ToString())));
			}
			else
			{
				imageItem.Items.Add(new ImageComboBoxItem(connection.Name));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AddRepositoryItemComboBoxItem(RepositoryItemComboBox items, string text)
		{
			var imageItem = items as RepositoryItemImageComboBox;
			if (imageItem == null)
			{
				items.Items.Add(text);
				return;
			}
			imageItem.Items.Add(new ImageComboBoxItem(text));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void NarrowServerExplorerDBList()
		{
			if (NeedRefresh)
			{
				ReloadConnectionList();
				return;
			}
			else
			{
				// An empty string is shown when there is no support or the support has no
				// DataConnection.
				string newText = String.Empty;
				if (ConnectionSupport != null && ConnectionSupport.DataConnection != null)
					newText = ConnectionSupport.DataConnection.Name;
				if (ConnectionListComboBox == null)
					this.cbConnectionList.EditValue = newText;
				else
					this.ConnectionListComboBox.EditValue = newText;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReloadConnectionListLater()
		{
			// While the window is shown, Stop followed by Start restarts the full interval.
			// Otherwise the list is only marked stale, and the next activation or popup rebuilds
			// it.
			if (_updateTimer != null && IsOnScreen)
			{
				_updateTimer.Stop();
				_updateTimer.Start();
			}
			else
			{
				NeedRefresh = true;
			}
		}

		public virtual bool AllowChangeConnection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		public bool ConnectOnActivate
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _connectOnActivate; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _connectOnActivate = value; }
		}

		public virtual IDataConnectionSupport ConnectionSupport
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return connectionSupport;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				// While the window is hidden and no update runs, the value is ignored. wasClosed
				// makes the next activation adopt the current connection instead.
				if (!IsOnScreen && !updating)
				{
					wasClosed = true;

					return;
				}
				if (connectionSupport != value)
				{
					// Lets subclasses react before the switch. Here it passes false, so the timer
					// keeps running.
					OnConnectionChanging(false);
					SetConnectionSupport(value, false);
					Reload(false);
				}
			}
		}

		public virtual Guid Provider
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (provider == Guid.Empty && ConnectionSupport != null)
				{
					return ConnectionSupport.Provider;
				}
				return provider;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			protected set
			{
				provider = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void OnConnectionChanging(bool deleting)
		{
			// Stops the pending rebuild timer only when the connection is being deleted.
			if (deleting)
			{
				_updateTimer.Stop();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool OnToolWindowClosing()
		{
			// Throwing OperationAbortedException from OnClosing cancels the close by returning
			// false.
			try
			{
				OnClosing();
			}
			catch (OperationAbortedException)
			{
				return false;
			}
			return base.OnToolWindowClosing();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual void OnClosing()
		{
			if (_updateTimer != null)
			{
				_updateTimer.Stop();
			}
		}

		#region DesignerSupport

		/// <summary>
		/// The timer and image list are added to components, so disposing components in Dispose
		/// releases them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this._updateTimer = new System.Windows.Forms.Timer();
			this.cbConnectionList = new BarEditItem();
			this.RepositoryItemComboBox = new RepositoryItemImageComboBoxEx();
			this._imageList = new ImageList();

			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			this.SuspendLayout();

			// 
			// barManager
			// 
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.cbConnectionList});
			// 
			// toolBar
			// 
			this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.cbConnectionList)});
			// 
			// cbConnectionList
			// 
			this.cbConnectionList.Id = 1;
			this.cbConnectionList.Name = "cbConnectionList";
			this.cbConnectionList.Edit = this.RepositoryItemComboBox;
			this.cbConnectionList.PaintStyle = BarItemPaintStyle.Caption;
			this.cbConnectionList.Width = 150;
			this._imageList.ColorDepth = ColorDepth.Depth32Bit;
			// 
			// RepositoryItemComboBox
			// 
			this.RepositoryItemComboBox.AutoComplete = false;
			this.RepositoryItemComboBox.AllowFocused = true;
			this.RepositoryItemComboBox.DropDownRows = 25;
			this.RepositoryItemComboBox.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			this.RepositoryItemComboBox.SelectedIndexChanged += new System.EventHandler(this.cbConnectionList_SelectedIndexChanged);
			this.RepositoryItemComboBox.QueryPopUp += new System.ComponentModel.CancelEventHandler(this.RepositoryItemComboBox_QueryPopUp);
			// 
			// _updateTimer
			// 
			this._updateTimer.Interval = 200;
			this._updateTimer.Tick += new System.EventHandler(this._updateTimer_Tick);
			// 
			//  components
			// 
			this.components.Add(_updateTimer);
			this.components.Add(_imageList);
			// 
			// ConnectableToolWindowControl
			// 
			this.Name = "ConnectableToolWindowControl";
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			this.ResumeLayout(false);
		}

		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void cbConnectionList_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnConnectionListSelectedIndexChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _updateTimer_Tick(object sender, EventArgs e)
		{
			// One-shot: stopped first so each restart produces exactly one rebuild.
			_updateTimer.Stop();
			ReloadConnectionList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RepositoryItemComboBox_QueryPopUp(object sender, CancelEventArgs e)
		{
			// Opening the dropdown forces any pending or stale rebuild at once, so the list is
			// current when it appears.
			if (_updateTimer.Enabled || NeedRefresh)
			{
				_updateTimer.Stop();
				ReloadConnectionList();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Font SelectFont(object it, int index)
		{
			IDataConnection con = SytaTorUtils.GetCurrentConnection(false);
			string selName = con == null ? null : con.Name;

			// For example, if the current connection is "db1" and AllowChangeConnection is true,
			// item 0 and every item whose text is not "db1" get the normal font. Only "db1" gets
			// the bold dropdown font.
			if ((selName == null) || (AllowChangeConnection && index == 0) || ((it != null) && (it.ToString() != selName)))
				//The first item in this dropdownlist is not a connection
				return _itemFont;

			return RepositoryItemComboBox.AppearanceDropDown.Font;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void connectionService_NodeMoved(object sender, Devart.Shell.NodeAddedEventArgs e)
		{
			ReloadConnectionListLater();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void connectionService_NodeChanged(object sender, Devart.Shell.NodeEventArgs e)
		{
			ReloadConnectionListLater();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void connectionListChanged(object sender, IDataConnection connection)
		{
			ReloadConnectionListLater();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void Shell_ModulesUnloading()
		{
			// The handler detaches itself, so it runs at most once.
			ServiceManager.Shell.ModulesUnloading -= new ModulesUnloadingEventHandler(Shell_ModulesUnloading);
			inActive = true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void RepositoryItemComboBox_DrawItem(object sender, ListBoxDrawItemEventArgs e)
		{
			e.Appearance.Font = SelectFont(e.Item, e.Index);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void connectionService_ConnectionRemoving(object sender, ConnectionCancelEventArgs e)
		{
			// Only the connection shown here matters. OnConnectionChanging(true) stops the timer,
			// and a subclass that throws OperationAbortedException cancels the removal.
			if (!e.Cancel && ConnectionSupport != null && ConnectionSupport.DataConnection == e.Connection)
			{
				try
				{
					OnConnectionChanging(true);
				}
				catch (OperationAbortedException)
				{
					e.Cancel = true;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void connectionService_ConnectionModifying(object sender, ConnectionCancelEventArgs e)
		{
			// Same check as for removal, but passes false so the timer is not stopped. An
			// OperationAbortedException cancels the modification.
			if (!e.Cancel && ConnectionSupport != null && ConnectionSupport.DataConnection == e.Connection)
			{
				try
				{
					OnConnectionChanging(false);
				}
				catch (OperationAbortedException)
				{
					e.Cancel = true;
				}
			}
		}

		#region RepositoryItemImageComboBoxEx

		/// <summary>
		/// Supplies ImageComboBoxEditViewInfoEx as the view info for this combo box repository
		/// item.
		/// </summary>
		private class RepositoryItemImageComboBoxEx : RepositoryItemImageComboBox
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public override DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo CreateViewInfo()
			{
				base.CreateViewInfo();
				return new ImageComboBoxEditViewInfoEx(this);
			}
		}
		#endregion
	}
}
