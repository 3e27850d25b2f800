/*
 * Command-line provider for the "execute" command. It reads a create-database option, and when
 * that option is set it makes the restore create the database if it does not exist, requiring a
 * database name.
 */
using System;
using Devart.Shell;
using Devart.SytaTor.Sql;

namespace Devart.SytaTor.Sql
{
	[CommandLineProvider("execute")]
	internal class SqlCommandLineProvider : DatabaseCommandLineProvider
	{
		private bool createDatabaseExecute;

		public SqlCommandLineProvider()
			: base(Constants.SqlProviderId)
		{ 
		
		}

		/// <summary>
		/// The option name is compared case-insensitively. For "createdatabase"/"cb", only the
		/// argument "execute" sets the flag, and other arguments are dropped without reaching the
		/// base class.
		/// </summary>
		protected override void ReadOption(string argument, ICommandLineOption option)
		{
			string optionName = option.Name.ToLowerInvariant();
			if (optionName == "createdatabase" || optionName == "cb")
			{
				if (argument == "execute")
				{
					createDatabaseExecute = true;
				}
			}
			else
				base.ReadOption(argument, option);
		}

		/// <summary>
		/// Throws a usage exception when the flag is set but no database was given, and otherwise
		/// always returns true.
		/// </summary>
		protected override bool SetSpecificRestoreProperties(Restore restore)
		{ 
			if (createDatabaseExecute)
			{
				if (String.IsNullOrEmpty(Database))
					throw new CommandLineUsageException(Devart.SytaTor.DbErrorsRes.RequiredCmdLineOptionDatabase);

				restore.CreateDbIfNotExists = createDatabaseExecute;
			}

			return true;
		}
	}
}
