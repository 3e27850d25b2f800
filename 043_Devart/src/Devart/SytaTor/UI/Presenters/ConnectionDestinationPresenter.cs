/*
 * A destination presenter whose single bindable property, DataConnection, is an
 * IDataConnectionSupport. The ConnectionSupport setter is the only place the value changes. It
 * moves the StateChanged subscription from the old support to the new one and raises both the
 * ordinary and the bindable change notifications. Copying, comparing and content setup with
 * another destination all read or write that destination through GetProperty and SetProperty. The
 * other destination must therefore also implement IBindablePropertyProvider, or the cast throws
 * InvalidCastException.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using Devart.ComponentModel.MVVM;
using Devart.SytaTor.Controls;
using Devart.Shell;

namespace Devart.SytaTor.UI.Presenters
{
	public class ConnectionDestinationPresenter :
		ViewModelBase,
		IConnectionDestinationPresenter,
		IDestination,
		IBindablePropertyProvider<DestinationProperty>,
		INotifyPropertyChanged
	{
		protected IIocContainer container;
		protected IIocDependency<ISchemaObjectNameConverter> nameConverter;
		private IDataConnectionSupport _connectionSupport;
		private StorageTypes _destinationType;

		public event EventHandler<PropertyChangedEventArgs<DestinationProperty>> BindablePropertyChanged;

		public ConnectionDestinationPresenter(IIocContainer container)
		{
			this.container = container;
			nameConverter = container.CreateDependency<ISchemaObjectNameConverter>();
		}

		public Guid ProviderId
		{
			get { return container.Id; }
		}

		public IDataConnectionSupport ConnectionSupport
		{
			get { return _connectionSupport; }
			set
			{
				// Assigning the same instance again returns early, so no notifications fire and
				// the subscription stays as it is.
				if (_connectionSupport == value)
					return;

				// Unsubscribe before replacing, so the old support no longer raises refreshes on
				// this presenter.
				if (_connectionSupport != null)
					_connectionSupport.StateChanged -= OnConnectionSupportStateChanged;
				_connectionSupport = value;
				// The dependent enabled flags are re-announced along with ConnectionSupport,
				// because both flags are computed from it.
				OnPropertyChanged(nameof(ConnectionSupport), nameof(ServerVersionEnabled),
					nameof(EditConnectionEnabled));
				OnBindablePropertyChanged(DestinationProperty.DataConnection);
				if (_connectionSupport != null)
					_connectionSupport.StateChanged += OnConnectionSupportStateChanged;
			}
		}

		public virtual string ServerVersionText
		{
			get
			{
				// The formatted version text appears only with a connection that is open and
				// reports a non-empty version; otherwise the default label text is shown. A
				// non-null Connection also implies a non-null ConnectionSupport.
				if (Connection != null && ConnectionSupport.IsOpen && !string.IsNullOrEmpty(ConnectionSupport.ServerInformation.ServerVersion))
					return string.Format(CultureInfo.CurrentCulture, DbStringsRes.ServerVersion, ConnectionSupport.ServerInformation.ServerVersion);
				return UIRes.DestinationConnectionControl_lbServerVersion_Text;
			}
		}

		public bool ServerVersionEnabled
		{
			get { return Connection != null && ConnectionSupport.IsOpen; }
		}


		public bool EditConnectionEnabled
		{
			get { return Connection != null; }
		}

		public virtual bool IsValid
		{
			// True as soon as a support object is set, even if it has no DataConnection yet.
			get { return ConnectionSupport != null;}
		}

		protected ISchemaObjectNameConverter NameConverter
		{
			get { return nameConverter.GetValue(); }
		}

		public bool CanCopy
		{
			get { return true; }
		}

		public StorageTypes Type
		{
			get { return _destinationType; }
			protected set { _destinationType = value; }
		}

		public bool IsBusy
		{
			get { return false; }
		}

		private IDataConnection Connection
		{
			get { return ConnectionSupport?.DataConnection; }
		}
		public virtual bool NeedChangeProvider(IMetadataProvider provider)
		{
			// Returns true for no provider or a non-database provider. A database provider needs
			// changing only when its ConnectionSupport is a different instance; the cast runs only
			// after Type is checked.
			return provider == null ||
					provider.Type != StorageTypes.Database ||
					((IDatabaseMetadataProvider)provider).ConnectionSupport != ConnectionSupport;
		}

		public virtual void CopyFrom(IDestination destination)
		{
			// Goes through SetProperty, so copying raises the same notifications as assigning
			// ConnectionSupport directly.
			SetProperty(DestinationProperty.DataConnection, ((IBindablePropertyProvider<DestinationProperty>)destination).GetProperty(DestinationProperty.DataConnection));
		}

		public virtual bool Equals(IDestination target)
		{
			var value = (IDataConnectionSupport)((IBindablePropertyProvider<DestinationProperty>)target).GetProperty(DestinationProperty.DataConnection);
			// Compares references, so two distinct supports for the same server count as
			// different.
			return ConnectionSupport == value;
		}

		public virtual void SetupContent(IDestination target, IDestination source)
		{
			((IBindablePropertyProvider<DestinationProperty>)target).SetProperty(DestinationProperty.DataConnection,
				((IBindablePropertyProvider<DestinationProperty>) source).GetProperty(DestinationProperty.DataConnection));
		}

		public virtual bool ContentEquals(IDestination target)
		{
			IDataConnectionSupport connectionSupport = (IDataConnectionSupport)((IBindablePropertyProvider<DestinationProperty>)target).GetProperty(DestinationProperty.DataConnection);
			// Unlike Equals, this defers to DataConnectionUtils.AreTheSameOrNulls instead of
			// comparing references.
			return DataConnectionUtils.AreTheSameOrNulls(ConnectionSupport, connectionSupport);
		}

		public void UpdateProperty(DestinationProperty property)
		{
		}

		public virtual bool IsPropertySupported(DestinationProperty propertyId)
		{
			return propertyId == DestinationProperty.DataConnection;
		}

		public virtual object GetProperty(DestinationProperty propertyId)
		{
			if (propertyId == DestinationProperty.DataConnection)
				return ConnectionSupport;
			// Every other property id throws, matching IsPropertySupported.
			throw new NotSupportedException();
		}

		public virtual void SetProperty(DestinationProperty propertyId, object value)
		{
			if (propertyId == DestinationProperty.DataConnection)
				ConnectionSupport = (IDataConnectionSupport)value;
			else
				throw new NotSupportedException();
		}

		protected void OnBindablePropertyChanged(DestinationProperty propertyId)
		{
			if (BindablePropertyChanged != null)
				BindablePropertyChanged(this, new PropertyChangedEventArgs<DestinationProperty>(propertyId));
		}

		private void OnConnectionSupportStateChanged(object sender, EventArgs e)
		{
			// A connection state change, such as opening, can flip ServerVersionEnabled, so the
			// flags are re-announced.
			OnPropertyChanged(nameof(ServerVersionEnabled), nameof(EditConnectionEnabled));
		}
	}
}
