/*
 * Builds a T-SQL script that attaches existing database files under a chosen name, writing CREATE
 * DATABASE ... ON with one FILENAME entry per file, followed by FOR ATTACH. The constructor fixes
 * the target name. Generate checks the name and the file list before writing anything, and throws
 * InvalidOperationException on the first failed check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Devart.SytaTor;
using Devart.SytaTor.SqlServer.DatabaseManagement;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer.AttachDatabase
{
	internal class AttachDatabaseScriptGenerator : IScriptGenerator
	{
		private readonly string databaseName;

		public AttachDatabaseScriptGenerator(DatabaseFilesInfo info, string attachAs)
		{
			Devart.Guard.ArgumentNotNull(info, "info");

			DatabaseInfo = info;
			// A null or empty attachAs falls back to the name stored with the files.
			if (string.IsNullOrEmpty(attachAs))
				databaseName = DatabaseInfo.Name;
			else
				databaseName = attachAs;
		}

		public DatabaseFilesInfo DatabaseInfo
		{
			get;
			private set;
		}

		public string Generate(IServerInformation serverInfo)
		{
			// Reached only when both attachAs and the stored database name were empty.
			if (string.IsNullOrEmpty(databaseName))
				throw new InvalidOperationException("The name of database to attach must be specified.");

			if (DatabaseInfo.Files.Count == 0)
				throw new InvalidOperationException("All data files (MDF and LDF) must be available.");

			// At least one file must be of Data type.
			if (DatabaseInfo.Files.FirstOrDefault(f => f.Type == DatabaseFileTypes.Data) == null)
				throw new InvalidOperationException("The primary database file must be specified.");

			ISchemaObjectNameConverter nameConverter = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<ISchemaObjectNameConverter>();
			// use SQL pattern
			StringBuilder builder = new StringBuilder()
				.AppendLine("USE [master]")
				.AppendLine("GO")
				.Append("CREATE DATABASE ").Append(nameConverter.Validate(databaseName, ValidateOptions.IgnoreOnEmptyOrLongIdentifier)).Append(' ')
				.Append("ON");
			bool fileStreamGroupAdded = false;
			foreach (DatabaseFileInfo file in DatabaseInfo.Files)
			{
				// Every file needs a location, because its path becomes the FILENAME value.
				if (string.IsNullOrEmpty(file.Location))
					throw new InvalidOperationException();

				builder.AppendLine();
				if (file.Type == DatabaseFileTypes.Mod && !fileStreamGroupAdded)
				{
					// The first Mod file gets a filestream group header before its own FILENAME entry.
					fileStreamGroupAdded = true;
					builder.Append("FILEGROUP [FileStreamGroup] CONTAINS FILESTREAM DEFAULT");
					builder.AppendLine();
				}
				builder.Append("( FILENAME = N'").Append(nameConverter.DoubleStringQuote(file.Location)).Append('\'').Append(' ').Append(')')
					.Append(',');
			}
			// Drops the trailing comma after the last entry; Files is non-empty here, so that
			// comma always exists.
			builder.Remove(builder.Length - 1, 1);
			builder.AppendLine().AppendLine("FOR ATTACH").Append("GO");

			return builder.ToString();
		}
	}
}
