/*
 * Toolbox item that drops a stored-procedure command onto the form designer. It opens a connection
 * with the full connection string and derives the procedure's parameters through the provider's
 * CommandBuilder, found by reflection. It then closes the connection and resets its string, and
 * the command is bound to a design-surface connection and added to the container.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Reflection;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using Devart.Shell.Utils;

internal class StoredProcedureToolboxItem : ConnectionAwareToolboxItem
{
	IDbObject m_dbObject;

	public StoredProcedureToolboxItem(IDataConnectionSupport connectable, IDbObject dbObject)
		: base(connectable)
	{
		m_dbObject = dbObject;
	}

	/// <summary>
	/// Create stored procedure command component.
	/// </summary>
	/// <param name="host">Form designer interface.</param>
	/// <returns>Component that was created or null.</returns>
	protected override System.ComponentModel.IComponent[] CreateComponentsCore(IDesignerHost host)
	{
		try
		{
            AdoNetProviderSupport connectionSupport = (AdoNetProviderSupport)((IFactory)dataConnectionSupport.Factory).CreateObject("AdoNetProviderSupport");
            IDataConnection dc = dataConnectionSupport.DataConnection;

            // The full ConnectionString is used here whatever SavePassword says, since the
            // connection must open. A null result leaves createdComponent unset.
            IDbConnection connection = connectionSupport.CreateConnection(dataConnectionSupport.ConnectionString);
            if (connection != null)
            {
                IDbCommand sp_command = connection.CreateCommand();
                sp_command.CommandText = m_dbObject.FullName; 
                sp_command.CommandType = CommandType.StoredProcedure;
				Type DCType ;
                try
                {
                    sp_command.Connection.Open();
                    // The builder type is looked up by name in the command's own assembly as
                    // NamespascePrefix + "CommandBuilder". If it is absent, GetType returns null,
                    // and the next call throws an exception caught by the general handler below.
                    DCType = sp_command.GetType().Assembly.GetType(connectionSupport.NamespascePrefix + "CommandBuilder");
                    // DeriveParameters is static and reads the parameter list from the server,
                    // which is why the connection was opened first.
                    DCType.InvokeMember("DeriveParameters", BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod,
												null, null, new object[] { sp_command });
                }
                catch (TargetInvocationException ex) 
                {
                    // Reflection wraps the builder's exception in TargetInvocationException; its
                    // inner exception is the one logged and shown.
                    Tracer.WriteException(ex.InnerException);
                    ServiceManager.Messages.ShowError(null, ex.InnerException);
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                    ServiceManager.Messages.ShowError(null, ex);
                }
                finally
                {
                    connection.Close();
                    // After closing, the string is swapped for the converted full or display
                    // string, chosen by SavePassword, so the component placed on the form carries
                    // that string.
                    if (dc.SavePassword)
                        connection.ConnectionString = connectionSupport.ConvertConnectionString(dataConnectionSupport.ConnectionString);
                    else
                        connection.ConnectionString = connectionSupport.ConvertConnectionString(dc.DisplayConnectionString);
                }

                // Reached even when parameter derivation failed, so the command is still created,
                // just without derived parameters.
                createdComponent = sp_command;
            }
		}
		catch (Exception ex)
		{
			Tracer.WriteException(ex);
            ServiceManager.Messages.ShowError(null, ex);
		}

		if (createdComponent != null && AddDevartReferences())
		{
			BindConnection(host, createdComponent);
			host.Container.Add((IComponent)createdComponent);
			return new IComponent[] { (IComponent)createdComponent };
		}

		return new IComponent[] { };
	}

}
