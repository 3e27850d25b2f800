/*
 * Turns one DetachDatabaseInfo into a T-SQL batch script that detaches that database, applying its
 * DropConnections and UpdateStatistics options. The presenter uses it both to run the detach
 * through the executor and to build the preview script.
 */
using System;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.DetachDatabase
{
    internal class DetachDatabaseScriptGenerator : IScriptGenerator
    {
        public DetachDatabaseScriptGenerator(DetachDatabaseInfo info)
        {
            Guard.ArgumentNotNull(info, "info");
            DatabaseInfo = info;
        }

        public DetachDatabaseInfo DatabaseInfo { get; private set; }

        public string Generate(IServerInformation serverInfo)
        {
            // Rejects a null or empty name before any SQL is built.
            if (string.IsNullOrEmpty(DatabaseInfo.Name))
                throw new InvalidOperationException("The name of database to detach must be specified.");

            var nameConverter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();
            // Switches to master first so that the session is not using the database it detaches.
            // GO separates the batches.
            var sql = new StringBuilder().AppendLine("USE [master]").AppendLine("GO");
            if (DatabaseInfo.DropConnections)
            {
                // SINGLE_USER WITH ROLLBACK IMMEDIATE rolls back and disconnects other sessions,
                // so they cannot block the detach.
                sql.Append("ALTER DATABASE ")
                    .Append(nameConverter.Validate(DatabaseInfo.Name))
                    .AppendLine(" SET SINGLE_USER WITH ROLLBACK IMMEDIATE")
                    .AppendLine("GO");
            }
            // Here the name is a Unicode literal whose quotes are doubled by DoubleStringQuote,
            // while ALTER DATABASE above uses the converter's Validate form. The script ends with
            // GO and no trailing newline.
            sql.Append("EXEC master.dbo.sp_detach_db @dbname = ")
                .Append('N').Append('\'')
                .Append(nameConverter.DoubleStringQuote(DatabaseInfo.Name))
                .Append('\'');
            // @skipchecks = 'false' makes sp_detach_db run UPDATE STATISTICS before detaching.
            if (DatabaseInfo.UpdateStatistics)
                sql.Append(", @skipchecks = 'false'");
            sql.AppendLine().Append("GO");

            return sql.ToString();
        }
    }
}
