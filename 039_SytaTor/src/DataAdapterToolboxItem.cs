/*
 * Toolbox item that drops a data adapter selecting every row of one database object. The query
 * text comes from the object's name and the adapter from the factory's AdoNetProviderSupport.
 * After references are added, its select command is bound to a connection on the design surface,
 * and then the adapter and command are placed in the container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using Devart.Shell.Utils;

internal class DataAdapterToolboxItem: ConnectionAwareToolboxItem
{
	IDbObject m_dbObject;

	public DataAdapterToolboxItem(IDataConnectionSupport connectable, IDbObject dbObject)
		: base(connectable)
	{
		m_dbObject = dbObject;
	}

	/// <summary>
	/// Create DataAdapter component.
	/// </summary>
	/// <param name="host">Form designer interface.</param>
	/// <returns>Component that was created or null.</returns>
	protected override System.ComponentModel.IComponent[] CreateComponentsCore(IDesignerHost host)
	{
		try
		{
			AdoNetProviderSupport AdoNetProviderSupport = (AdoNetProviderSupport)((IFactory)dataConnectionSupport.Factory).CreateObject("AdoNetProviderSupport");
			string tableName;
			// Objects owned by a database other than the connection's current one get FullName.
			// Otherwise the schema-qualified name comes from DbObject, a cast that throws
			// InvalidCastException (caught below) for other IDbObject types.
			if (dataConnectionSupport.Database != m_dbObject.Owner)
				tableName = m_dbObject.FullName;
			else
				tableName = ((DbObject)m_dbObject).GetNameWithSchema();

             // tableName now holds the query, e.g. SELECT * FROM followed by the name chosen
             // above.
             tableName = string.Format("SELECT * FROM {0}", tableName);
        
             IDataConnection dc = dataConnectionSupport.DataConnection;
             string connectionString;
             if (dc.SavePassword)
                 connectionString = dataConnectionSupport.ConnectionString;
             else
                 connectionString = dc.DisplayConnectionString;
             
             AdoNetProviderSupport connectionSupport = (AdoNetProviderSupport)((IFactory)dataConnectionSupport.Factory).CreateObject("AdoNetProviderSupport");
			 createdComponent = connectionSupport.CreateDataAdapter(tableName, connectionString);
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
            ServiceManager.Messages.ShowError(null, ex);
		}

		if (createdComponent != null && AddDevartReferences())
		{
			// Binding runs before the adds, so the select command either points at an equal
			// existing connection or has its own connection added to the container. The command is
			// added too, but only the adapter is returned.
			BindConnection(host, ((IDbDataAdapter)createdComponent).SelectCommand);
			host.Container.Add((IComponent)createdComponent);
			host.Container.Add((IComponent)((IDbDataAdapter)createdComponent).SelectCommand);
			return new IComponent[] { (IComponent)createdComponent };
		}

		return new IComponent[] { };
	}
}
