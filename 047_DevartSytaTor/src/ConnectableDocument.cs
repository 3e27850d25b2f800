/*
 * Base for documents that hold one database connection and expose it to the shell's command
 * system. The constructor picks a provider container, takes the project's connection when the
 * hierarchy is a database project, registers three command handlers and subscribes to category
 * changes; Dispose undoes the subscriptions. Assigning ConnectionSupport passes through the
 * overridable CheckIfCanChangeConnection and AssignConnectionSupport, which moves the StateChanged
 * subscription to the new connection and raises change notifications. The connection list command
 * gets its items lazily from ListCommandFiller, and a selection is matched back to an item by its
 * display text.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Resources;

namespace Devart.SytaTor
{
	public abstract class ConnectableDocument : Document, IConnectable, ICommandTarget, IShortcutContextProvider
	{
		/// <summary>
		/// Keys read from the provider's connection string builder when GenerateTooltip builds its
		/// text.
		/// </summary>
		protected const string ServerParameterName = "server";
		protected const string DatabaseParameterName = "database";
		protected const string IntegratedSecurityParameterName = "Integrated Security";

		/// <summary>
		/// Stores the registered handlers; UpdateCommand and InvokeCommand only forward to it.
		/// </summary>
		private readonly CommandTargetHelper commandTargetHelper = new CommandTargetHelper();

		/// <summary>
		/// Picked per provider in the constructor and used for category ids and image indexes of
		/// connections.
		/// </summary>
		protected CategoryHelper categoryHelper;

		private IDataConnectionSupport connectionSupport;
		private IIocContainer container;
		private Guid provider;

		#region ctor, Dispose

		protected ConnectableDocument(IIocContainer container, IDocumentData docData)
			: base(docData)
		{
			// With a null container, the first entry of the database provider service and its
			// container are used.
			if (container != null)
			{
				Provider = container.Id;
				Container = container;
			}
			else
			{
				Provider = ServiceManager.GetService<IDatabaseProviderService>()[0].Guid;
				Container = ServiceManager.GetContainer(Provider);
			}

			var project = Hierarchy as IDbProject;
			// This goes through the property setter, so the virtual CheckIfCanChangeConnection and
			// AssignConnectionSupport run inside the base constructor, before any derived
			// constructor body.
			if (project != null && project.Connection != null)
				ConnectionSupport = project.Connection.ConnectionSupport;

			categoryHelper = CategoryHelper.Instances[Provider];

			// Both new-connection commands share one invoke and one update handler.
			RegisterCommandHandlers("NewConnection", "SytaTor", NewConnection_Invoke, Command_Update);
			RegisterCommandHandlers("NewConnectionNew", "SytaTor", NewConnection_Invoke, Command_Update);
			RegisterCommandHandlers("ConnectionList", "Document", Connection_Invoke, Connection_Update);

			// Removed again in Dispose so the helper stops raising CategoryId notifications on
			// this document.
			categoryHelper.Changed += CategoryHelper_Changed;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				IsDisposing = true;
				categoryHelper.Changed -= CategoryHelper_Changed;
				commandTargetHelper.Dispose();
				if (connectionSupport != null)
				{
					connectionSupport.StateChanged -= OnConnectionSupportStateChanged;
				}
			}
			base.Dispose(disposing);
		}

		#endregion

		public override Guid CategoryId
		{
			get
			{
				// With no connection, a null server identity is passed; DatabaseName is then null
				// as well.
				return categoryHelper.GetCategoryId(ConnectionSupport?.ServerIdentity, DatabaseName, false);
			}
		}

		#region IConnectable Members

		public IIocContainer Container
		{
			get { return container; }
			private set { container = value; }
		}

		public override string Tooltip
		{
			get
			{
				if (ConnectionSupport != null)
					return base.Tooltip + " - " + GenerateTooltip(ConnectionSupport, DatabaseName);

				return base.Tooltip;
			}
		}

		public override IEnumerable<string> Contexts
		{
			get { return MiscUtils.ConcatArgs(base.Contexts, "Connected"); }
		}

		protected virtual bool CheckIfCanChangeConnection(IDataConnectionSupport newConnectionSupport, bool force)
		{
			return true;
		}

		protected virtual bool ConnectionChangingEnabled => true;

		/// <summary>
		/// The old subscription is dropped first so state changes of the replaced connection no
		/// longer reach this document. Notifications are raised even when value is the current
		/// connection, and OnConnectionChanged may receive null.
		/// </summary>
		protected virtual void AssignConnectionSupport(IDataConnectionSupport value, bool force)
		{
			if (connectionSupport != null)
				connectionSupport.StateChanged -= OnConnectionSupportStateChanged;

			var oldConnection = connectionSupport;
			connectionSupport = value;

			if (connectionSupport != null)
				connectionSupport.StateChanged += OnConnectionSupportStateChanged;

			OnConnectionChanged(oldConnection);
			OnPropertyChanged("ConnectionSupport");
			OnPropertyChanged("CategoryId");
		}

		protected IDataConnectionSupport DetermineDefaultConnection()
		{
			// The project's connection is used only when Item is a project item; otherwise the
			// provider's default connection is taken, and null results when there is neither.
			IDataConnection connection = null;
			var project = Hierarchy as IDbProject;
			if (project != null && Item is IProjectItem)
				connection = project.Connection;

			connection = connection ?? ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(Provider);

			if (connection == null)
				return null;

			return connection.ConnectionSupport;
		}

		/// <summary>
		/// The database comes from the connection string only when currentDatabase is empty.
		/// Reading a key the builder lacks throws ArgumentException, which is caught, so the text
		/// built up to that point is returned. The login is appended only after a server or
		/// database was written.
		/// </summary>
		protected virtual string GenerateTooltip(IDataConnectionSupport connectionSupport, string currentDatabase)
		{
			var serviceContainer = ServiceManager.GetContainer(connectionSupport.Provider);
			var builder = serviceContainer.Resolve<DbConnectionStringBuilder>();
			builder.ConnectionString = connectionSupport.ConnectionString;

			var tooltip = new StringBuilder();
			try
			{
				string server = builder[ServerParameterName] as string;
				if (!string.IsNullOrEmpty(server))
					tooltip.Append(server);

				if (string.IsNullOrEmpty(currentDatabase) && builder.ContainsKey(DatabaseParameterName))
					currentDatabase = builder[DatabaseParameterName] as string;

				if (!string.IsNullOrEmpty(currentDatabase))
				{
					if (tooltip.Length > 0)
						tooltip.Append(".");
					tooltip.Append(currentDatabase);
				}

				if (tooltip.Length > 0)
				{
					string uid = builder["uid"] as string;
					// When the connection string has no uid, the server's Login property is used
					// if the server supports it.
					if (string.IsNullOrEmpty(uid) && connectionSupport.ServerInformation.IsPropertySupported("Login"))
						uid = (string)connectionSupport.ServerInformation.GetProperty("Login");

					if (!string.IsNullOrEmpty(uid))
						tooltip.Append(" (").Append(uid).Append(')');
				}
			}
			catch (ArgumentException ex)
			{
				Tracer.WriteException(ex);
			}

			return tooltip.ToString();
		}

		public virtual bool AllowChangeConnection
		{
			get { return false; }
		}

		public virtual string DatabaseName
		{
			get { return ConnectionSupport?.Database; }
			// Assignment is not supported here; a derived class has to override the setter to
			// allow it.
			set { throw new InvalidOperationException(); }
		}

		public virtual bool ConnectOnActivate
		{
			get { return false; }
		}

		public IDataConnectionSupport ConnectionSupport
		{
			get { return connectionSupport; }
			set
			{
				// Assignment happens only if the check allows it; force is always false on this
				// path.
				if (CheckIfCanChangeConnection(value, false))
					AssignConnectionSupport(value, false);
			}
		}

		public Guid Provider
		{
			get { return provider; }
			private set { provider = value; }
		}

		public virtual string ShortcutContext
		{
			get
			{
				// The active view is cast to DocumentView; with no window or no active view the
				// context is empty.
				if (Window?.ActiveView != null)
					return ((DocumentView)Window.ActiveView).ShortcutContext;

				return string.Empty;
			}
		}

		#endregion

		#region Command Target Helper Members

		public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
		{
			commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
		}

		public void RegisterCommandHandler(string commandName, string commandGroup, ICommandHandler handler)
		{
			commandTargetHelper.RegisterCommandHandler(commandName, commandGroup, handler);
		}

		public CommandStatus UpdateCommand(ICommand command, object instance)
		{
			return commandTargetHelper.UpdateCommand(command, instance);
		}

		public CommandStatus InvokeCommand(ICommand command, object instance)
		{
			return commandTargetHelper.InvokeCommand(command, instance);
		}

		#endregion

		#region Event Handlers

		protected virtual void OnConnectionChanged(IDataConnectionSupport oldConnection)
		{
		}

		protected virtual void OnConnectionSupportStateChanged(object sender, EventArgs e)
		{
		}

		private void Connection_Update(ICommand command, ref CommandStatus status, object instance)
		{
			var listCommand = (IImageListCommand)command;
			// The cast requires the ConnectionList command to be an image list command; Enabled
			// follows ConnectionChangingEnabled, not AllowChangeConnection.
			listCommand.Enabled = ConnectionChangingEnabled;
			listCommand.ImageList = categoryHelper.ImageProvider?.GetImageList();
			listCommand.LoadAction = ListCommandFiller;

			if (ConnectionSupport != null)
			{
				string text = ServiceManager.GetService<IDataConnectionService>().GetConnectionDisplayText(ConnectionSupport);
				listCommand.SelectedItem = new ConnectionListItem
				{
					Connection = ConnectionSupport,
					ImageIndex = categoryHelper.ImageProvider?.GetImageIndex(GetConnectionCategoryId(ConnectionSupport)) ?? -1,
					Text = text
				};
				listCommand.ToolTip = GenerateTooltip(ConnectionSupport, DatabaseName);
			}
			else
			{
				listCommand.SelectedItem = null;
			}
		}

		private Guid GetConnectionCategoryId(IDataConnectionSupport c)
		{
			return categoryHelper.GetCategoryId(c.ServerIdentity, c.Database, false);
		}

		private void ListCommandFiller(IListCommandLoadParams param)
		{
			var connectionService = ServiceManager.GetService<IDataConnectionService>();

			// Select is deferred, so each enumeration creates new items; the FirstOrDefault below
			// enumerates again and yields an object distinct from the ones in param.Items.
			var items = this.GetConnections()
				.Select(c => new ConnectionListItem
				{
					Connection = c,
					ImageIndex = categoryHelper.ImageProvider?.GetImageIndex(GetConnectionCategoryId(c)) ?? -1,
					Text = connectionService.GetConnectionDisplayText(c),
				});
			param.Items = items;

			if (ConnectionSupport == null)
			{
				param.SelectedItem = null;
				return;
			}

			// Selection uses login equivalence with the current connection's model, not reference
			// equality.
			param.SelectedItem = items.FirstOrDefault(i => i.Connection.LoginEquivalentTo(ConnectionSupport.DataConnectionModel));
		}

		private void Connection_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			// instance holds the chosen text; the first item with equal Text wins, and when none
			// matches, ConnectionSupport becomes null.
			if (!AllowChangeConnection || instance == null)
				return;

			var listCommand = (IListCommand) command;
			var selItem = listCommand.Items.OfType<ConnectionListItem>().FirstOrDefault(i => i.Text.Equals(instance));

			ConnectionSupport = selItem?.Connection;
		}

		private void NewConnection_Invoke(ICommand command, ref CommandStatus status, object instance)
		{
			IDataConnectionSupport oldConnection = ConnectionSupport;
			IDataConnection newConnection = Events.Connectivity.CreateConnection(Guid.Empty, null);
			// The connection is compared with its value from before CreateConnection so that one
			// assigned meanwhile is not overwritten.
			if (newConnection != null && ConnectionSupport == oldConnection)
			{
				ConnectionSupport = newConnection.ConnectionSupport;
			}
		}

		private void Command_Update(ICommand command, ref CommandStatus status, object instance)
		{
			// AllowChangeConnection is false unless overridden, so both new-connection commands
			// start disabled.
			command.Enabled = AllowChangeConnection;
		}

		#endregion

		private void CategoryHelper_Changed(object sender, EventArgs e)
		{
			// CategoryId is derived through the helper, so a helper change is reported as a
			// CategoryId change.
			OnPropertyChanged("CategoryId");
		}

		#region ConnectionListItem class

		/// <summary>
		/// Pairs the list text and image with the connection it stands for, so Connection_Invoke
		/// can assign it.
		/// </summary>
		private class ConnectionListItem : ListCommandImageItem
		{
			private IDataConnectionSupport connectionSupport;
			public IDataConnectionSupport Connection
			{
				get { return connectionSupport; }
				set { connectionSupport = value; }
			}
		}

		#endregion
	}
}
