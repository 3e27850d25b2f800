#region Using Directives
using System;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using Devart.Common;
#endregion

namespace Devart.Data.PostgreSql
{
	/// <summary>
	/// Represents a factory for creating ADO.NET Data Provider for PostgreSQL.Net classes.
	/// </summary>
	internal class PgSqlProviderFactory : DbProviderFactory, IServiceProvider
	{
		/// <summary>
		/// Creates a new instance of the <see cref="PgSqlProviderFactory"/> class.
		/// </summary>
		public PgSqlProviderFactory()
		{
		}
		/// <summary>
		/// Creates a new <see cref="PgSqlCommand"/> object.
		/// </summary>
		/// <returns>A new PgSqlCommand object.</returns>
		public override DbCommand CreateCommand()
		{
			return new PgSqlCommand();
		}
		/// <summary>
		/// Creates a new <see cref="PgSqlConnection"/> object.
		/// </summary>
		/// <returns>A new PgSqlConnection object.</returns>
		public override DbConnection CreateConnection()
		{
			return new PgSqlConnection();
		}
		/// <summary>
		/// Creates a new <see cref="PgSqlDataAdapter"/> object.
		/// </summary>
		/// <returns>A new PgSqlDataAdapter object.</returns>
		public override DbDataAdapter CreateDataAdapter()
		{
			return new PgSqlDataAdapter();
		}
		/// <summary>
		/// Creates a new <see cref="PgSqlParameter"/> object.
		/// </summary>
		/// <returns>A new PgSqlParameter object.</returns>
		public override DbParameter CreateParameter()
		{
			return new PgSqlParameter();
		}
		/// <summary>
		/// Creates a new <see cref="PgSqlProviderInfo"/> object.
		/// </summary>
		/// <returns>A new PgSqlProviderInfo object.</returns>
		public override DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			return new PgSqlProviderInfo();
		}
		/// <summary>
		/// Gets a value indicating whether the <see cref="PgSqlProviderFactory"/> can create DataSourceEnumerator instances.
		/// </summary>
		/// <value>A value indicating whether the <see cref="PgSqlProviderFactory"/> can create DataSourceEnumerator instances.</value>
		public override bool CanCreateDataSourceEnumerator
		{
			get { return true; }
		}

		/// <summary>
		/// Creates a new <see cref="PgSqlConnectionStringBuilder"/> instance.
		/// </summary>
		/// <returns>A new PgSqlConnectionStringBuilder object.</returns>
		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new PgSqlConnectionStringBuilder();
		}

		/// <summary>
		/// Creates a new <see cref="PgSqlCommandBuilder"/> instance.
		/// </summary>
		/// <returns>A new PgSqlCommandBuilder object.</returns>
		public override DbCommandBuilder CreateCommandBuilder()
		{
			PgSqlCommandBuilder d = new PgSqlCommandBuilder();
			// The builder is configured through the helper's k setting before it is returned.
			d.SetQuoted(true);
			return d;
		}

		object IServiceProvider.GetService(Type type)
		{
			// The first non-null result is cached in a static field and served on every later
			// call. The requested type is never checked.
			if (PgSqlProviderFactory.entityProviderServices != null)
				return PgSqlProviderFactory.entityProviderServices;
			// Check .NetFramework Version:
			string[] efVersions;

			// On CLR 4 or later, EF5 is tried before EF4. Otherwise only the EF1 assembly is
			// tried.
			if (System.Environment.Version.Major >= 4)
				efVersions = new string[] { "EF5", "EF4" };
			else
				efVersions = new string[] { "EF1" };
			string typeName = "PgSqlEntityProviderServices";
			string strMinorType = "Devart.Data.PostgreSql.Entity." + typeName;
			string strAssemblyLocation = "Devart.Data.PostgreSql.Entity.{0}, Version=7.5.649.0, Culture=neutral, PublicKeyToken=09af7300eec23701";
			Type efType = null;
			foreach (string efVersion in efVersions)
			{
				// throwOnError is false, so a missing assembly only gives null and the next name
				// is tried.
				efType = Type.GetType(strMinorType + ", " + string.Format(strAssemblyLocation, efVersion), false);
				if (efType != null)
					break;
			}
			if (null == efType)
			{
				// Assembly is not loaded. Load it manually
				Assembly providerAssembly = null;
				foreach (string efVersion in efVersions)
				{
					// Assembly.Load throws when the assembly cannot be found; that miss is caught
					// so the next name is still tried.
					try
					{
						providerAssembly = Assembly.Load(string.Format(strAssemblyLocation, efVersion));
					}
					catch (System.IO.FileNotFoundException)
					{
						providerAssembly = null;
					}
					if (providerAssembly != null)
						break;
				}
				if (providerAssembly != null)
					efType = providerAssembly.GetType("Devart.Data.PostgreSql.Entity.PgSqlEntityProviderServices");
			}
			if (efType !=null && PgSqlProviderFactory.entityProviderServices == null)
			{
				// The services object is read from the public static Instance field. If that field
				// is absent, null is returned and no value is cached.
				FieldInfo instanceField = efType.GetField("Instance", BindingFlags.Public | BindingFlags.Static);
				if (instanceField != null)
					PgSqlProviderFactory.entityProviderServices = instanceField.GetValue(null);
			}
			return PgSqlProviderFactory.entityProviderServices;
		}

		/// <summary>
		/// A null here means the lookup runs again on the next GetService call.
		/// </summary>
		private static object entityProviderServices = null;

		/// <summary>
		/// Returns the one static instance of the PgSqlProviderFactory class.
		/// It can be used for accessing the properties and methods of the <see cref="PgSqlProviderFactory"/>,
		/// that are not available through the <see cref="DbProviderFactory"/> class.
		/// </summary>
		public static PgSqlProviderFactory Instance = new PgSqlProviderFactory();
	}
}
