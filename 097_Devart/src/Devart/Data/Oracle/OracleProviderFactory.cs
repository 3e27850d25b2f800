/*
 * Creates the provider's command, connection, adapter, parameter, builder and enumerator objects,
 * and finds an entity provider services object by reflection when asked through IServiceProvider.
 * On first use GetService tries Type.GetType on each candidate assembly name, then Assembly.Load,
 * then a search by simple type name. It reads the type's public static Instance field, or else
 * creates an instance. The result is cached in a static field that all factory instances share.
 */
using System;
using System.Data.Common;
using System.Reflection;

namespace Devart.Data.Oracle
{
	internal class OracleProviderFactory : DbProviderFactory, IServiceProvider
	{
		public static OracleProviderFactory Instance = new OracleProviderFactory();

		public OracleProviderFactory()
		{
		}

		public override DbCommand CreateCommand()
		{
			return new OracleCommand();
		}

		public override DbConnection CreateConnection()
		{
			return new OracleConnection();
		}

		public override DbDataAdapter CreateDataAdapter()
		{
			return new OracleDataAdapter();
		}

		public override DbParameter CreateParameter()
		{
			return new OracleParameter();
		}

		public override bool CanCreateDataSourceEnumerator
		{
			get
			{
				return true;
			}
		}

		public override DbConnectionStringBuilder CreateConnectionStringBuilder()
		{
			return new OracleConnectionStringBuilder();
		}

		public override DbCommandBuilder CreateCommandBuilder()
		{
			OracleCommandBuilder commandBuilder = new OracleCommandBuilder();
			// Builders made by this factory always quote the identifiers they generate.
			commandBuilder.QuoteIdentifiers = true;
			return commandBuilder;
		}

		public override DbDataSourceEnumerator CreateDataSourceEnumerator()
		{
			return new OracleDataSourceEnumerator();
		}

		object IServiceProvider.GetService(Type serviceType)
		{
			// serviceType is never checked, so once resolved the same object is returned for any
			// request.
			if (OracleProviderFactory.entityServices != null)
			{
				return OracleProviderFactory.entityServices;
			}
			string[] array;
			// On runtime major version 4 or later the candidates are tried in the order EF5 then
			// EF4; earlier runtimes try only EF1.
			if (Environment.Version.Major >= 4)
			{
				array = new string[]
				{
					"EF5",
					"EF4"
				};
			}
			else
			{
				array = new string[]
				{
					"EF1"
				};
			}
			string text = "OracleEntityProviderServices";
			string str = "Devart.Data.Oracle.Entity." + text;
			string str2 = "Devart.Data.Oracle.Entity.{0}, Version=9.0.17.0, Culture=neutral, PublicKeyToken=09af7300eec23701";
			Type type = null;
			foreach (string str3 in array)
			{
				// Passing false makes a missing assembly or type return null instead of throwing,
				// so the loop moves on to the next candidate.
				type = Type.GetType(str + ", " + string.Format(str2, str3), false);
				if (type != null)
				{
					break;
				}
			}
			if (type == null)
			{
				Assembly assembly = null;
				string text2 = null;
				foreach (string str4 in array)
				{
					text2 = string.Format(str2, str4);
					// Assembly.Load throws when the assembly is missing rather than returning
					// null, so that case is caught and the next candidate is tried.
					try
					{
						assembly = Assembly.Load(text2);
					}
					catch (System.IO.FileNotFoundException)
					{
						assembly = null;
					}
					if (assembly != null)
					{
						break;
					}
				}
				// text2 holds the last candidate tried, so the message names that one.
				if (assembly == null)
				{
					throw new InvalidOperationException(string.Format("OracleEntityProviderServices initialization failed: Could not load assembly '{0}'.", text2));
				}
				type = assembly.GetType(str);
				if (type == null)
				{
					// If the full name does not match, the first type in the assembly with the
					// same simple name is used.
					foreach (Type type2 in assembly.GetTypes())
					{
						if (type2.Name == text)
						{
							type = type2;
							break;
						}
					}
					if (type == null)
					{
						throw new InvalidOperationException(string.Format("OracleEntityProviderServices initialization failed: Could not load type '{0}' from assembly '{1}'.", str, text2));
					}
				}
			}
			FieldInfo field = type.GetField("Instance", BindingFlags.Static | BindingFlags.Public);
			if (field == null)
			{
				throw new InvalidOperationException("OracleEntityProviderServices initialization failed: Could not load entity service instance.");
			}
			OracleProviderFactory.entityServices = field.GetValue(null);
			if (OracleProviderFactory.entityServices == null)
			{
				// A null Instance value falls back to Activator.CreateInstance, which needs a
				// public parameterless constructor.
				OracleProviderFactory.entityServices = Activator.CreateInstance(type);
			}
			if (OracleProviderFactory.entityServices == null)
			{
				throw new InvalidOperationException("OracleEntityProviderServices initialization failed: Could not create an instance of entity service.");
			}
			return OracleProviderFactory.entityServices;
		}

		private static object entityServices = null;
	}
}
