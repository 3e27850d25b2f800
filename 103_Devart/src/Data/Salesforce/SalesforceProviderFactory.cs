/*
 * Supplies the Salesforce-specific ADO.NET objects for this provider. Each Create method returns a
 * new connection, command, connection string builder, data adapter, parameter or command builder.
 * GetService builds the entity services on the first request and caches them in a static field, so
 * every instance, including the shared Instance, gets the same object after that.
 */
using System;
using System.Data.Common;

namespace Devart.Data.Salesforce
{
	internal sealed class SalesforceProviderFactory : EntityServiceProviderFactory
	{
		public override DbConnection CreateConnection()
		{
			return new SalesforceConnection2();
		}
		public override DbCommand CreateCommand()
		{
			return new SalesforceCommand();
		}
		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new SalesforceConnectionStringBuilder();
		}
		public override DbDataAdapter CreateDataAdapter()
		{
			return new SalesforceDataAdapter();
		}
		public override DbParameter CreateParameter()
		{
			return new SalesforceParameter();
		}
		public override DbCommandBuilder CreateCommandBuilder()
		{
			return new SalesforceCommandBuilder();
		}
		protected override object GetService(Type serviceType)
		{
			// The requested service type is not checked, so any request yields the cached object.
			if (SalesforceProviderFactory.service == null)
			{
				string text = "Salesforce";
				string text2 = "2.4.419.0";
				SalesforceProviderFactory.service = GetEntityServices(text, text2);
			}
			return SalesforceProviderFactory.service;
		}
		public static SalesforceProviderFactory Instance = new SalesforceProviderFactory();
		private static object service = null;
	}
}
