/*
 * Turns one DatabaseInfo into a T-SQL batch script that switches to master, can force single-user
 * mode, and runs sp_detach_db. The name and options are read when Generate is called, so changes
 * made after construction are included.
 */
using System;
using System.Text;

using Devart.Shell;


namespace Devart.SytaTor.SqlServer {
	class DetachDatabaseGenerator : IScriptGenerator {
		private DatabaseInfo _dbInfo;

		public DetachDatabaseGenerator(DatabaseInfo info) {
			Guard.ArgumentNotNull(info, "info");
			DatabaseInfo = info;
		}

		public DatabaseInfo DatabaseInfo {
			get { return _dbInfo; }
			private set { _dbInfo = value; }
		}

		public string Generate(IServerInformation serverInfo) {
			if (string.IsNullOrEmpty(DatabaseInfo.Name)) {
				throw new InvalidOperationException("The name of database to detach must be specified.");
			}

			ISchemaObjectNameConverter converter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();

			StringBuilder sb = new StringBuilder()
				 .AppendLine("USE [master]")
				 .AppendLine("GO");

			// set the database to single-user mode
			if (DatabaseInfo.DropConnections) {
				// WITH ROLLBACK IMMEDIATE rolls back open transactions and disconnects other
				// sessions, so those sessions cannot block the detach.
				sb.Append("ALTER DATABASE ").Append(converter.Validate(DatabaseInfo.Name, ValidateOptions.BracketName)).AppendLine(" SET SINGLE_USER WITH ROLLBACK IMMEDIATE")
					.AppendLine("GO");
			}

			sb.Append("EXEC master.dbo.sp_detach_db @dbname = ").Append('N').Append('\'').Append(converter.DoubleStringQuote(DatabaseInfo.Name)).Append('\'');

			if (DatabaseInfo.UpdateStatistics) {
				// A false value asks the server to update statistics before detaching; when this
				// option is off, the argument is left out.
				sb.Append(", @skipchecks = 'false'");
			}

			sb.AppendLine().Append("GO");

			return sb.ToString();
		}
	}
}
