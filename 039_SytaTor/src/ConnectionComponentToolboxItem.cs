/*
 * Toolbox item that drops a connection component onto the form designer. It builds the connection
 * through the factory's AdoNetProviderSupport, adds the needed references, and places the
 * connection in the container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;

internal class ConnectionComponentToolboxItem: ConnectionAwareToolboxItem
{
	public ConnectionComponentToolboxItem(IDataConnectionSupport connectable)
		: base(connectable)
	{
	}

	/// <summary>
	/// Create connection component.
	/// </summary>
	/// <param name="host">Form designer interface.</param>
	/// <returns>Component that was created or null.</returns>
	protected override System.ComponentModel.IComponent[] CreateComponentsCore(IDesignerHost host)
	{
		try
		{
			AdoNetProviderSupport connectionSupport = (AdoNetProviderSupport)((IFactory)dataConnectionSupport.Factory).CreateObject("AdoNetProviderSupport");
            string connectionString;
            // With SavePassword set, the full ConnectionString is used; otherwise the connection's
            // DisplayConnectionString is used.
            if (dataConnectionSupport.DataConnection.SavePassword)
                connectionString = dataConnectionSupport.ConnectionString;
            else
                connectionString = dataConnectionSupport.DataConnection.DisplayConnectionString;
			createdComponent = connectionSupport.CreateConnection(connectionString);
		}
		catch (Exception ex)
		{
			// Creation errors are logged and shown, then control falls through; with
			// createdComponent unset, the method returns an empty array.
			Tracer.WriteException(ex);
            ServiceManager.Messages.ShowError(null, ex);
		}

		// If AddDevartReferences fails, nothing is added to the container and an empty array is
		// returned.
		if (createdComponent != null && AddDevartReferences())
		{
			host.Container.Add((IComponent)createdComponent);
			return new IComponent[] { (IComponent)createdComponent };
		}

		return new IComponent[] { };
	}
}
