/*
 * Turns a command-line option's attributes into a database connection. ReadOption either takes a
 * full connection string from the "connection" attribute or fills values for parameter names
 * already present in Parameters. Validate then checks that each required name has a value, unless
 * a connection string was given. GetConnection builds a string from the filled parameters when
 * none was given, then resolves a connection model and an IDataConnectionSupport from the
 * container. The intended order is ReadOption, Validate, GetConnection.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Devart.Shell;

namespace Devart.SytaTor
{
	public class CommandLineConnectionReader
	{
		public const string ConnectionKey = "connection";

		protected IIocContainer container;

		/// <summary>
		/// Keys are compared ignoring case, and only keys already present are accepted by
		/// ReadOption; a null value means the parameter was not supplied.
		/// </summary>
		private Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
		protected Dictionary<string, string> Parameters
		{
			get { return this.parameters; }
			private set { this.parameters = value; }
		}

		private List<string> requredParameters = new List<string>();
		protected List<string> RequredParameters
		{
			get { return this.requredParameters; }
			private set { this.requredParameters = value; }
		}

		private string connectionString;
		protected string ConnectionString
		{
			get { return this.connectionString; }
			set { this.connectionString = value; }
		}

		public CommandLineConnectionReader(IIocContainer container)
		{
			this.container = container;
		}

		public void ReadOption(ICommandLineOption option)
		{
			// Holds the names seen in this one call, so a repeated switch within an option is
			// rejected.
			HashSet<string> registredParameters = new HashSet<string>();
			foreach (var attr in option.Attributes)
			{
				string name = attr.Name.ToLowerInvariant();

				if (name == ConnectionKey)
				{
					this.ConnectionString = attr.Value;
					continue;
				}

				// Order matters: "server" followed by "connection" is accepted, but "connection"
				// followed by "server" throws here.
				if (this.ConnectionString != null)
				{
					throw new CommandLineUsageException(string.Format(ErrorsRes.CmdLineInvalidSwitch, name));
				}

				string exceptionMessage = null;
				if (!this.Parameters.ContainsKey(name))
				{
					exceptionMessage = ErrorsRes.CmdLineUnknownSwitch;
				}
				else if (registredParameters.Contains(name))
				{
					exceptionMessage = ErrorsRes.CmdLineSwitchAlreadyAvailable;
				}
				else if (String.IsNullOrEmpty(attr.Value))
				{
					exceptionMessage = ErrorsRes.CmdLineInvalidSwitch;
				}

				if (exceptionMessage != null)
				{
					throw new CommandLineUsageException(String.Format(exceptionMessage, name));
				}
				// The stored value replaces the entry's null, which is what Validate and
				// GetConnection treat as supplied.
				this.Parameters[name] = attr.Value;
				registredParameters.Add(name);
			}
		}

		public void Validate()
		{
			if (connectionString != null)
			{
				return;
			}

			// Example: required {Server, User}, with server set and user still null, leaves
			// {User}, so the exception names User.
			var unregistredParameters = RequredParameters.Except(
				Parameters.Where(parameter => parameter.Value != null)
				          .Select(parameter => parameter.Key),
				StringComparer.InvariantCultureIgnoreCase);
			if (unregistredParameters.Any())
			{
				throw new CommandLineUsageException(
					string.Format(ErrorsRes.CmdLineInvalidSwitch, unregistredParameters.First()));
			}
		}

		public IDataConnectionSupport GetConnection()
		{
			string connectionString = this.ConnectionString;
			if (connectionString == null)
			{
				var connectionStringBuilder = this.container.Resolve<DbConnectionStringBuilder>();
				// Entries still null are skipped, so unsupplied parameters never reach the
				// connection string.
				foreach (var parameter in this.Parameters.Where(p => p.Value != null))
				{
					connectionStringBuilder[parameter.Key] = parameter.Value;
				}
					
				connectionString = connectionStringBuilder.ConnectionString;
			}
			

			var model = this.container.Resolve<IConnectionModelBuilder>().SetConnectionString(connectionString).Build();
			return this.container.Resolve<IDataConnectionSupport>(model);
		}

		/// <summary>
		/// Derived readers can override this; the base returns a fixed resource string.
		/// </summary>
		public virtual string GetParametersDescription()
		{
			return CompareSR.CmdLineDescSource2;
		}
	}
}
