/*
 * Presents a data connection as a destination. It tracks the current connection and exposes that
 * connection's support, server version text and validity. It re-raises the support's StateChange
 * event as ConnectionSupportStateChanged. Setting Connection detaches from the old support, clears
 * the cached name converter and attaches to the new support, so the handler is attached to at most
 * one support. Destinations are compared and copied through their Connection property, and
 * ModifyConnection passes the connection to the shell's connection service unless its support is
 * busy.
 */
using System;
using System.Windows.Forms;

using Devart.SytaTor.Controls;
using Devart.SytaTor.Resources;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell;

namespace Devart.SytaTor.UI.Presenters
{
	public class DestinationPresenter : IDestinationPresenter
	{
		protected IIocContainer container;
		protected ISchemaObjectNameConverter nameConverter;
        public event EventHandler ConnectionSupportStateChanged;

		/// <summary>
		/// True only while the handler is attached to the current ConnectionSupport, so the handler
		/// is never removed when it was never added.
		/// </summary>
		private bool subscribed;
		private IDataConnection connection;

		public DestinationPresenter(IIocContainer container)
		{
			subscribed = false;
			this.container = container;
		}
		
		#region IDestinationPresenter Members

		public IDataConnection Connection
		{
			get { return connection; }
			set
			{
				// Must run before the field changes, because SubscribeStateChange reads
				// ConnectionSupport through the current connection; unsubscribing afterwards would
				// detach from the new support instead of the old one.
				SubscribeStateChange(false);
				this.connection = value;
				// Cleared so that NameConverter resolves a new converter from the container on its
				// next read for the new connection.
				this.nameConverter = null;
				SubscribeStateChange(true);
			}
		}

		public string ServerVersionText
		{
			get
			{
				// Falls back to the plain label text when there is no connection, the connection
				// is closed or no version is reported; otherwise the version is formatted into the
				// resource string with the current culture.
				if (Connection == null || !Connection.IsOpen || String.IsNullOrEmpty(ConnectionSupport.ServerInformation.ServerVersion))
					return UIRes.DestinationControl_lbServerVersion_Text;
				else
					return String.Format(System.Globalization.CultureInfo.CurrentCulture,
						DbStringsRes.ServerVersion,
						ConnectionSupport.ServerInformation.ServerVersion);
			}
		}

		public IDataConnectionSupport ConnectionSupport
		{
			get
			{
				if (Connection != null)
					return Connection.ConnectionSupport;
				else
					return null;
			}
		}

		public virtual bool IsValid
		{
			get { return Connection != null && Connection.ConnectionSupport != null; }
		}

		protected ISchemaObjectNameConverter NameConverter
		{
			get {
				if (nameConverter == null)
					nameConverter = container.Resolve<ISchemaObjectNameConverter>();
				return nameConverter; }
		}

		public virtual bool NeedChangeProvider(IMetadataProvider provider)
		{
			// The provider is cast without a check, so a provider that is not an
			// IDatabaseMetadataProvider throws InvalidCastException. The result is true when the
			// two supports are different instances, including when exactly one of them is null.
			var connSupProvider = ((IDatabaseMetadataProvider)provider).ConnectionSupport;
			var thisConnSup = Connection != null ? Connection.ConnectionSupport : null;

			return !ReferenceEquals(connSupProvider, thisConnSup);
		}

		public virtual void SetupContent(IDestination target, IDestination source)
		{
			target.SetProperty(DestinationProperty.Connection, source.GetProperty(DestinationProperty.Connection));
		}

		public bool ContentEquals(IDestination target)
		{
			// Compares references of the connection, not connection settings.
			return Connection == (IDataConnection)target.GetProperty(DestinationProperty.Connection);
		}

		public void ModifyConnection(IWin32Window window, IWin32Window owner)
		{
			// The else belongs to the inner if. A busy support is not modified, and the user is
			// shown a wait message naming the connection instead.
			if (Connection != null)
				if (Connection.ConnectionSupport.IsBusy)
					ServiceManager.Messages.ShowMessage(window, String.Format(System.Globalization.CultureInfo.CurrentCulture,
						DbStringsRes.WaitConnectionOpen, Connection.Name));
				else
					ServiceManager.GetService<IDataConnectionService>().ModifyConnection(Connection, owner);
		}
		#endregion

		#region Private Methods

		private void SubscribeStateChange(bool subscribe)
		{
			// With no connection or no support there is nothing to attach to or detach from, so
			// both directions return early.
			if (ConnectionSupport == null)
				return;

			if (subscribe)
			{
				ConnectionSupport.StateChange += ConnectionSupport_StateChange;
				subscribed = true;
			}
			else
			{
				if (subscribed)
				{
					ConnectionSupport.StateChange -= ConnectionSupport_StateChange;
					subscribed = false;
				}
			}
		}

        private void ConnectionSupport_StateChange(object sender, EventArgs e)
        {
            // Re-raises with the original sender, so listeners see the connection support, not
            // this presenter, as the sender.
            if (ConnectionSupportStateChanged != null)
                ConnectionSupportStateChanged(sender, e);
        }

		#endregion Private Methods
	}
}
