using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart;
using Devart.SytaTor;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell;

namespace p9au
{
    /// <summary>
    /// Represents the generator of the T-SQL code to attach database.
    /// </summary>
    class AttachDatabaseScriptGenerator : IScriptGenerator
    {
        private string _database;
        private DatabaseFilesInfo _info;

        /// <summary>
        /// Initializes a new instance of the AttachDatabaseScriptGenerator class.
        /// </summary>
        /// <param name="info">The information about database to attach.</param>
        /// <param name="database">The name of database to be attached.</param>
        public AttachDatabaseScriptGenerator(DatabaseFilesInfo info, string database)
        {
            Guard.ArgumentNotNull(info, "info");

            DatabaseInfo = info;

            // A null or empty attach name falls back to the name read from the primary file, so
            // the database keeps its own name unless renamed.
            if (string.IsNullOrEmpty(database))
                _database = DatabaseInfo.Name;
            else
                _database = database;
        }

        /// <summary>
        /// Gets the information about database to attach.
        /// </summary>
        /// <value>The information about database to attach.</value>
        public DatabaseFilesInfo DatabaseInfo
        {
            get { return _info; }
            private set { _info = value; }
        }

        /// <summary>
        /// Generates the script.
        /// </summary>
        /// <param name="serverInfo">The information about server.</param>
        /// <returns>Generated script.</returns>
        public string Generate(IServerInformation serverInfo)
        {
            // The three checks run before any text is built, so a bad input throws instead of
            // yielding a partial script.
            if (string.IsNullOrEmpty(_database))
                throw new InvalidOperationException("The name of database to attach must be specified.");
            if (DatabaseInfo.Files.Count == 0)
                throw new InvalidOperationException("All data files (MDF and LDF) must be available.");
            // CREATE DATABASE ... FOR ATTACH needs a primary data file; a list holding only log
            // files is refused here.
            if (DatabaseInfo.Files.FirstOrDefault(f => f.Type == DatabaseFileTypes.Data) == null)
                throw new InvalidOperationException("The primary database file must be specified.");

            ISchemaObjectNameConverter converter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();

            var script = new StringBuilder()
                .AppendLine("USE [master]")
                .AppendLine("GO")
                .Append("CREATE DATABASE ")
                .Append(converter.Validate(_database, ValidateOptions.AlwaysQuote))
                .Append(' ')
                .Append("ON");

            bool fileStreamGroupAdded = false;
            foreach (var item in DatabaseInfo.Files)
            {
                // A file without a location cannot be attached, so the whole generation fails
                // rather than emitting an empty FILENAME.
                if (string.IsNullOrEmpty(item.Location))
                    throw new InvalidOperationException();

                script.AppendLine();

                // The first file of type Mod is placed in a FILESTREAM filegroup written just
                // before its FILENAME entry; later ones join the same filegroup.
                if (item.Type == DatabaseFileTypes.Mod && !fileStreamGroupAdded)
                {
                    fileStreamGroupAdded = true;
                    script.Append("FILEGROUP [FileStreamGroup] CONTAINS FILESTREAM DEFAULT");
                    script.AppendLine();
                }

                // Single quotes in the path are doubled so it stays one N'' literal. Every entry
                // ends with a comma, which the step after the loop removes.
                script.Append("( FILENAME = N'").Append(converter.DoubleStringQuote(item.Location)).Append('\'').Append(' ').Append(')').Append(',');
            }

            // Drops the trailing comma of the last file entry; Files is known to be non-empty
            // here, so there is always one to remove.
            script.Remove(script.Length - 1, 1);

            script.AppendLine()
                .AppendLine("FOR ATTACH")
                .Append("GO");

            return script.ToString();
        }
    }
}
