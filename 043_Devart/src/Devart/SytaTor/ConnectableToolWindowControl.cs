/*
 * Provides a tool-window control whose toolbar holds a combo box for showing and switching the
 * data connection. Normally the combo holds only the current connection. Opening its popup runs
 * ItemsFill, which loads the provider's connections and can add a new-connection entry. Picking an
 * item sets ConnectionSupport, which calls OnConnectionChanging, then SetConnectionSupport (which
 * refreshes the controls), then Reload. A subscription to the connection service rebuilds the
 * combo when the current connection is modified, and UpdateControls uses a flag to collapse
 * overlapping refresh requests.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Devart.SytaTor.Controls;
using Devart.SytaTor.Ui;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Windows.Forms.XtraBars;
using Devart.Windows.Forms.XtraEditors.Controls;
using Devart.Windows.Forms.XtraEditors.Repository;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace Devart.SytaTor
{
	public class ConnectableToolWindowControl : ToolWindowControlWithToolbar, IConnectable
	{
		private Guid providerGuid;

		private readonly Lazy<IDataConnectionService> dataConnectionService = new Lazy<IDataConnectionService>(
			ServiceManager.GetService<IDataConnectionService>);

		private readonly CategoryHelper categoryHelper;

		private readonly IDisposable serviceSubscription;

		private DBarEditItem connectionListItem;

		private DRepositoryItemImageComboBoxEdit connectionListRepositoryItem;

		private Container components;

		private IDataConnectionSupport connectionSupport;

        private bool canUpdateControls = true;

		private bool allowNewConnection = true;

		private bool connectOnActivate = true;

		public virtual bool AllowChangeConnection => true;

		public bool ConnectOnActivate
		{
			get
			{
				return connectOnActivate;
			}
			set
			{
				connectOnActivate = value;
			}
		}

		public virtual IDataConnectionSupport ConnectionSupport
		{
			get
			{
				return connectionSupport;
			}
			set
			{
				if (connectionSupport != value)
				{
					OnConnectionChanging();
					SetConnectionSupport(value, false);
					Reload();
				}
			}
		}

		public Guid Provider
		{
			get
			{
				// The provider passed to the constructor wins; the connection's provider is used
				// only when that guid is empty and a connection is set, otherwise Guid.Empty is
				// returned.
				if (!(providerGuid == Guid.Empty) || ConnectionSupport == null)
				{
					return providerGuid;
				}
				return ConnectionSupport.Provider;
			}
		}

		public virtual string DatabaseName
		{
			get
			{
				return ConnectionSupport.Database;
			}
			set
			{
				throw new InvalidOperationException();
			}
		}

		public ConnectableToolWindowControl(Guid provider)
		{
			InitializeComponent();
			// With no provider given, the provider is taken from the provider service only when
			// exactly one is registered; with zero or several it stays empty.
			if (provider == default(Guid))
			{
				IDatabaseProviderService sytaTorProviderService = ServiceManager.TryGetService<IDatabaseProviderService>();
				if (sytaTorProviderService != null && sytaTorProviderService.Count == 1)
				{
					provider = sytaTorProviderService[0].Guid;
				}
			}
			providerGuid = provider;
			// The returned handle is disposed in Dispose, which detaches the ConnectionModified
			// handler again.
			serviceSubscription = ServiceManager.DoWhenServiceCreated<IDataConnectionService>(SubscribeToConnectionService, UnsubscribeFromConnectionService);
			AllowNewConnection = true;
			// No helper is used when the feature is off or no provider is known, so SmallImages
			// becomes null through the null-conditional below.
			categoryHelper = (!ServiceManager.Features.IsAvailable("DocumentsCategories") || Provider == Guid.Empty) ? null : CategoryHelper.Instances[Provider];
			connectionListRepositoryItem.SmallImages = categoryHelper?.ImageProvider.GetImageList().Images;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				serviceSubscription?.Dispose();
				components?.Dispose();
			}
			base.Dispose(disposing);
		}

		protected bool ConnectionSelectorEnabled
		{
			get
			{
				return connectionListItem.Enabled;
			}
			set
			{
				connectionListItem.Enabled = value;
			}
		}

		protected bool AllowNewConnection
		{
			get
			{
				return allowNewConnection;
			}
			set
			{
				allowNewConnection = value;
			}
		}

		protected virtual void SetConnectionSupport(IDataConnectionSupport newConnectionSupport, bool silent)
		{
			connectionSupport = newConnectionSupport;
			UpdateControls();
		}

		protected virtual void Reload()
		{
		}

		protected virtual void OpenConnection()
		{
			if (ConnectionSupport == null)
			{
				throw new InvalidOperationException("ConnectionSupport == null");
			}
			if (!ConnectionSupport.IsOpen)
			{
				try
				{
					ConnectionSupport.Open();
				}
				catch
				{
					// A failed open clears ConnectOnActivate before the original exception is
					// rethrown unchanged.
					ConnectOnActivate = false;
					throw;
				}
			}
		}

		protected override void UpdateControls()
		{
			// While a refresh is queued or running, further calls are dropped; UpdateControlsCore
			// resets the flag in its finally block, even if the refresh throws.
			if (canUpdateControls)
			{
				canUpdateControls = false;
				ServiceManager.SyncInvoke.InvokeIfRequired(new Action(UpdateControlsCore), true);
            }
		}

		protected virtual void OnConnectionChanging()
		{
		}

		protected override bool OnToolWindowClosing()
		{
			try
			{
				OnClosing();
			}
			catch (OperationCanceledException)
			{
				// An OperationCanceledException from OnClosing vetoes the close; the base check is
				// then skipped.
				return false;
			}
			return base.OnToolWindowClosing();
		}

		protected virtual void OnClosing()
		{
		}

		private void InitializeComponent()
		{
            components = new Container();
            BarManager.BeginUpdate();
			((Control)this).SuspendLayout();
			DRepositoryItemImageComboBoxEdit dRepositoryItemImageComboBoxEdit = new DRepositoryItemImageComboBoxEdit();
			((RepositoryItemComboBox)dRepositoryItemImageComboBoxEdit).AutoComplete = false;
			((RepositoryItem)dRepositoryItemImageComboBoxEdit).AllowFocused = true;
			((RepositoryItemComboBox)dRepositoryItemImageComboBoxEdit).DropDownRows = 25;
			((RepositoryItemButtonEdit)dRepositoryItemImageComboBoxEdit).TextEditStyle = TextEditStyles.HideTextEditor;
			connectionListRepositoryItem = dRepositoryItemImageComboBoxEdit;
			((RepositoryItemComboBox)connectionListRepositoryItem).SelectedIndexChanged += ConnectionList_SelectedIndexChanged;
			((RepositoryItemPopupBase)connectionListRepositoryItem).QueryPopUp += ConnectionList_QueryPopUp;
			connectionListRepositoryItem.ItemStyle += ConnectionList_ItemStyle;
			components.Add(connectionListRepositoryItem);
			DBarEditItem dBarEditItem = new DBarEditItem();
			((BarItem)dBarEditItem).Id = 1;
			((BarItem)dBarEditItem).Name = "cbConnectionList";
			((BarEditItem)dBarEditItem).Edit = connectionListRepositoryItem;
			((BarItem)dBarEditItem).PaintStyle = BarItemPaintStyle.CaptionGlyph;
			((BarItem)dBarEditItem).Caption = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Caption;
			((BarItem)dBarEditItem).Hint = DbStringsRes.ConnectableToolWindowControl_cbConnectionList_Hint;
			((BarItem)dBarEditItem).Width = 180;
			connectionListItem = dBarEditItem;
			BarManager.Items.Add(connectionListItem);
			ToolBar.ItemLinks.Add(connectionListItem);
			((Control)this).Name = "ConnectableToolWindowControl";
			BarManager.EndUpdate();
			((Control)this).ResumeLayout(false);
		}

		private void SelectedConnection(ComboBoxEdit c)
		{
			// The new-connection entry is recognised by its string value. If CreateConnection
			// returns null, the current connection is kept.
			if (c.SelectedItem is ImageComboBoxItem selectedItem && selectedItem.Value?.ToString() == DbStringsRes.ConnectionNewItem)
			{
				IDataConnection connection = Events.Connectivity.CreateConnection(Provider, null);
				if (connection != null)
				{
					ConnectionSupport = connection.ConnectionSupport;
				}
				return;
			}
			if (c.EditValue is IDataConnectionSupport selectedConnectionSupport)
			{
				ConnectionSupport = selectedConnectionSupport;
			}
		}

		private void ConnectionList_SelectedIndexChanged(object c, EventArgs e)
		{
			SelectedConnection((ComboBoxEdit)c);
		}

		private void DataConnectionService_ConnectionModified(object c, ConnectionModifiedEventArgs e)
		{
            // Open/close changes are ignored; any other property change on the same connection
            // rebuilds the combo's single item so it shows the new details.
            if (ConnectionSupport != null && e.Connection.ConnectionSupport.IsSameConnection(ConnectionSupport) && e.PropertyName != "IsOpen")
			{
				SetConnection(ConnectionSupport);
			}
		}

		private void ConnectionList_ItemStyle(object c, ItemStyleEventArgs e)
		{
			IDataConnection currentConnection = DataConnectionUtils.GetCurrentConnection();
			// The item matching the globally current connection is drawn bold, matched by its
			// model Id.
			if (e.Item is ConnectionImageComboItem value && value.ConnectionSupport.DataConnectionModel.Id == currentConnection?.ConnectionSupport.DataConnectionModel.Id)
			{
				e.Appearance.FontStyleDelta = FontStyle.Bold;
			}
		}

		private void ConnectionList_QueryPopUp(object c, CancelEventArgs e)
		{
            if (AllowChangeConnection)
			{
				ItemsFill((ComboBoxEdit)c);
			}
		}

		private void SubscribeToConnectionService(IDataConnectionService c)
		{
			c.ConnectionModified += DataConnectionService_ConnectionModified;
		}

		private void UnsubscribeFromConnectionService(IDataConnectionService c)
		{
			c.ConnectionModified -= DataConnectionService_ConnectionModified;
		}

		private void UpdateControlsCore()
		{
			try
			{
				// The refresh can run later on the UI thread, after the control is disposed, so it
				// is skipped then.
				if (!IsDisposed)
				{
					base.UpdateControls();
					SetConnection(ConnectionSupport);
				}
			}
			finally
			{
				canUpdateControls = true;
			}
		}

		private void SetConnection(IDataConnectionSupport c)
		{
			connectionListItem.BeginUpdate();
			try
			{
				// The list is reduced to one item for the current connection, or left empty when
				// there is none.
				connectionListRepositoryItem.Items.Clear();
				connectionListItem.EditValue = null;
				if (c != null)
				{
					var value = new ConnectionImageComboItem(c);
                    connectionListRepositoryItem.Items.Add(value);
					connectionListItem.EditValue = value.Value;
					// If the combo's editor is open, it is given the value too, so it shows the
					// new connection at once.
					if (connectionListItem.Manager.ActiveEditor != null && connectionListItem.Manager.ActiveEditItemLink?.Edit == connectionListRepositoryItem)
					{
						connectionListItem.Manager.ActiveEditor.EditValue = value.Value;
					}
				}
			}
			finally
			{
				connectionListItem.EndUpdate();
			}
		}

		private void ItemsFill(ComboBoxEdit c)
		{
			((RepositoryItem)c.Properties).BeginUpdate();
			try
			{
				// The selection is saved before Clear so it can be restored afterwards.
				ImageComboBoxItem imageComboBoxItem = (ImageComboBoxItem)c.SelectedItem;
				c.Properties.Items.Clear();
				if (AllowNewConnection)
				{
                    c.Properties.Items.Add(new ImageComboBoxItem(DbStringsRes.ConnectionNewItem));
                }
				IEnumerable<ImageComboBoxItem> source = (from i in dataConnectionService.Value.GetConnections(Provider)
					select (ImageComboBoxItem)new ConnectionImageComboItem(i));
				// The current connection is added if the service does not list it, so the
				// selection below still points to an item; the saved selection is then replaced by
				// this new item.
				if (ConnectionSupport != null && !source.Any(IsCurrentConnectionItem))
				{
					imageComboBoxItem = new ConnectionImageComboItem(ConnectionSupport);
					source = source.Append(imageComboBoxItem);
				}
				c.Properties.Items.AddRange(source.ToArray());
				c.SelectedItem = imageComboBoxItem;
            }
            finally
			{
				((RepositoryItem)c.Properties).EndUpdate();
			}
		}

		private bool IsCurrentConnectionItem(ImageComboBoxItem c)
		{
			// Items match only when their Value is the current ConnectionSupport object itself
			// (reference equality).
			return c.Value == ConnectionSupport;
		}
	}
}
