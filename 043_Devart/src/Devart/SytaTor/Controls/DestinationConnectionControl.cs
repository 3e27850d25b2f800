/*
 * Shows a connection picker and a server-version label for a destination and keeps them in step
 * with an IConnectionDestinationPresenter. Assigning DestinationPresenter subscribes to the
 * presenter's property-change event, binds the label's Text and Enabled to ServerVersionText and
 * ServerVersionEnabled, and loads the presenter's provider and connection into the combo. A
 * connection the user picks in the combo is written back through SetProperty as ConnectionSupport.
 * Presenter changes are pushed into the combo and re-raised as this control's own
 * BindablePropertyChanged. The isProviderUpdating flag keeps the initial load from being echoed
 * back to the presenter.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.IntegratedModel;
using Devart.SytaTor.Interfaces.Data;
using Devart.SytaTor.UI.Interfaces;
using Devart.SytaTor.UI.Objects;
using Devart.Shell;
using Devart.Windows.Forms;
using Devart.Shell.Controls;
using Devart.Windows.Forms.XtraEditors;
using Devart.SytaTor.Utils;
using UIRes = Devart.SytaTor.UIRes;

namespace Devart.SytaTor.Controls
{
	public sealed class DestinationConnectionControl : ScalableControl, IBindablePropertyProvider<DestinationProperty>
	{
		readonly ConnectionComboBox cbConnection;
		/// <summary>
		/// True only while the DestinationPresenter setter loads the combo, so
		/// cbConnection_EditValueChanged ignores the value changes that the load itself causes.
		/// </summary>
		bool isProviderUpdating;
		DLabelControl lbServerVersion;
		IConnectionDestinationPresenter destinationPresenter;

		#region properties

		public bool AllowEditConnections
		{
			get { return cbConnection.Properties.IsActive; }
			set { cbConnection.Properties.IsActive = value; }
		}
		public IConnectionDestinationPresenter DestinationPresenter
		{
			get { return destinationPresenter; }
			set
			{
				// A null assignment is ignored and leaves the current presenter and its bindings
				// in place.
				if (value == null)
				{
					return;
				}

				// The old presenter is detached first, so the handler and the label bindings are
				// never registered twice.
				if (destinationPresenter != null)
				{
					destinationPresenter.BindablePropertyChanged -= destinationPresenter_BindablePropertyChanged;
					lbServerVersion.DataBindings.Clear();
				}

				destinationPresenter = value;
				destinationPresenter.BindablePropertyChanged += destinationPresenter_BindablePropertyChanged;
				lbServerVersion.DataBindings.Add("Text", destinationPresenter, "ServerVersionText");
				lbServerVersion.DataBindings.Add("Enabled", destinationPresenter, "ServerVersionEnabled");

				isProviderUpdating = true;
				try
				{
					// The provider is set before the connection value, and a null
					// ConnectionSupport leaves whatever value the combo already shows.
					cbConnection.Provider = DestinationPresenter.ProviderId;
					if (destinationPresenter.ConnectionSupport != null)
					{
						cbConnection.SetValue(DestinationPresenter.ConnectionSupport);
					}
				}
				finally
				{
					isProviderUpdating = false;
				}
			}
		}

		public bool ShowServerVersion
		{
			get { return lbServerVersion.Visible; }
			set { lbServerVersion.Visible = value; }
		}

		#endregion properties

		#region ctor, dispose

		public DestinationConnectionControl()
		{
			Dock = DockStyle.Fill;
			Margin = Padding.Empty;
			Name = "DestinationConnectionControl";
			
			var tlpConnectionMain = new DTableLayoutPanel { ColumnCount = 1, Name = "tlpConnectionMain", RowCount = 3 };
			tlpConnectionMain.SuspendLayout();

			tlpConnectionMain.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tlpConnectionMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpConnectionMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tlpConnectionMain.RowStyles.Add(new RowStyle(SizeType.AutoSize));

			DLabelControl lbConnection = new DLabelControl { Name = "lbConnection", Text = UIRes.DestinationConnectionControl_lbConnection_Text };
			tlpConnectionMain.Controls.Add(lbConnection, 0, 0);

			cbConnection = new ConnectionComboBox { CanBeEmpty = false, Dock = DockStyle.Fill, ForceRefresh = true, Initialized = false, Name = "cbConnection", ObjectsGetter = null };
			// Selection changes made by the user reach the presenter through
			// cbConnection_EditValueChanged.
			cbConnection.EditValueChanged += cbConnection_EditValueChanged;
			tlpConnectionMain.Controls.Add(Paddings.Stick(cbConnection, AnchorStyles.Top), 0, 1);

			lbServerVersion = new DLabelControl { Name = "lbServerVersion", Text = UIRes.DestinationConnectionControl_lbServerVersion_Text };
			tlpConnectionMain.Controls.Add(lbServerVersion, 0, 2);
			tlpConnectionMain.ResumeLayout();

			Controls.Add(tlpConnectionMain);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Detaching stops the presenter from calling back into a disposed control; setting
				// ConnectionSupport to null clears it on the presenter itself, which any other
				// holder of the same presenter will also see.
				if (destinationPresenter != null)
				{
					destinationPresenter.BindablePropertyChanged -= destinationPresenter_BindablePropertyChanged;
					destinationPresenter.ConnectionSupport = null;
				}
			}
			base.Dispose(disposing);
		}

		#endregion ctor, dispose

		#region methods

		/// <summary>
		/// Reloads the combo from the presenter's current ConnectionSupport, first resetting
		/// Initialized to false as the constructor does; DestinationPresenter must already be
		/// assigned.
		/// </summary>
		internal void UpdateConnection()
		{
			cbConnection.Initialized = false;
			cbConnection.SetValue(DestinationPresenter.ConnectionSupport);
			cbConnection.Refresh();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// Under the Dbx IDE type the connection list is made read-only; when Shell is null,
			// editing stays as it was configured.
			if (ServiceManager.Shell != null && ServiceManager.Shell.IdeType == IdeType.Dbx)
			{
				AllowEditConnections = false;
			}
		}
		#endregion

		/// <summary>
		/// These three members forward to the presenter, so DestinationPresenter must be assigned
		/// before any of them is called.
		/// </summary>
		public void SetProperty(DestinationProperty propertyId, object value)
		{
			DestinationPresenter.SetProperty(propertyId, value);
		}

		public object GetProperty(DestinationProperty propertyId)
		{
			return DestinationPresenter.GetProperty(propertyId);
		}

		public bool IsPropertySupported(DestinationProperty propertyId)
		{
			return DestinationPresenter.IsPropertySupported(propertyId);
		}

		public event System.EventHandler<PropertyChangedEventArgs<DestinationProperty>> BindablePropertyChanged;

		void cbConnection_EditValueChanged(object sender, EventArgs e)
		{
			if (isProviderUpdating)
			{
				return;
			}
			// The selected item is cast, so it must be an IDataConnectionSupport or null.
			SetProperty(DestinationProperty.ConnectionSupport, (IDataConnectionSupport)cbConnection.SelectedItem);
		}

		void destinationPresenter_BindablePropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
		{
			// Only a ConnectionSupport change refreshes the combo, but every property id,
			// including that one, is re-raised to this control's subscribers.
			if (e.PropertyId == DestinationProperty.ConnectionSupport)
			{
				cbConnection.SetValue(DestinationPresenter.ConnectionSupport);
				cbConnection.Refresh();
			}
			OnBindablePropertyChanged(e.PropertyId);
		}

		void OnBindablePropertyChanged(DestinationProperty propertyId)
		{
			// The delegate is copied to a local so a handler removed between the null check and
			// the call cannot cause a null invocation.
			var changedHandler = BindablePropertyChanged;
			if (changedHandler != null)
			{
				changedHandler(this, new PropertyChangedEventArgs<DestinationProperty>(propertyId));
			}
		}
	}
}
