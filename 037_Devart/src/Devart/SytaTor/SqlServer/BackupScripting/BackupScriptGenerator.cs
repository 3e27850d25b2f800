/*
 * Builds the text of a SQL Server BACKUP statement from a backup settings object, optionally
 * followed by a GO separator and a RESTORE VERIFYONLY batch. The constructor stores the settings
 * and fetches a service container for the SQL provider, and every identifier or string literal is
 * quoted through a name converter resolved from that container. Generate writes the statement head
 * into one builder and reuses a second builder for each comma-separated list (files, disks, WITH
 * options), clearing its Length before each list. AppendValue places the separator only between
 * items, which is why each clear must happen first.
 */
using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.SqlServer.Backup;
using Devart.Shell;
using Devart.SqlBackupReader;
using System.Text;

namespace Devart.SytaTor.SqlServer.BackupScripting
{
	/// <summary>
	/// Turns one SqlBackupSettings instance into script text; settings are read when Generate runs,
	/// not when the generator is built.
	/// </summary>
	internal class BackupScriptGenerator : IScriptGenerator
	{
		private SqlBackupSettings backup;
		private IIocContainer container;

		/// <summary>
		/// Resolves the converter anew on each call, so every quoting step in Generate does its own
		/// container lookup.
		/// </summary>
		protected ISchemaObjectNameConverter GetNameConverter()
		{
			return this.container.Resolve<ISchemaObjectNameConverter>(new object[0]);
		}

		public string Generate(IServerInformation info)
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			// The head line is BACKUP LOG for log backups and BACKUP DATABASE for every other
			// type, with the name passed through Validate with AddBrackets rather than
			// string-quoted.
			stringBuilder.AppendFormat("BACKUP {0} {1}", this.backup.BackupType == BackupType.Log ? "LOG" : "DATABASE", this.GetNameConverter().Validate(this.backup.Database, ValidateOptions.AddBrackets | ValidateOptions.CompositeNameValidate | ValidateOptions.SkipServerName)).AppendLine();
			// FILE and FILEGROUP clauses are added only when FullDbBackup is false, and they go on their
			// own line between the database name and TO.
			if (!this.backup.FullDbBackup)
			{
				// Example: files a and b plus filegroup g give the line FILE = N'a', FILE = N'b',
				// FILEGROUP = N'g'; with empty lists a blank line is written.
				stringBuilder2.Length = 0;
				foreach (SqlDbFile file in this.backup.Files)
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("FILE = N'{0}'", this.GetNameConverter().DoubleStringQuote(file.Name)));
				}
				foreach (SqlDbFileGroup raw in this.backup.FileGroups)
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("FILEGROUP = N'{0}'", this.GetNameConverter().DoubleStringQuote(raw.Name)));
				}
				stringBuilder.AppendLine(stringBuilder2.ToString());
			}
			// Each path in FilesList becomes DISK = N'...'; an empty FilesList leaves nothing
			// after TO.
			stringBuilder2.Length = 0;
			foreach (string str in this.backup.FilesList)
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("DISK = N'{0}'", this.GetNameConverter().DoubleStringQuote(str)));
			}
			// No line break is added here, so " WITH " and its options follow the disk list on the
			// same line.
			stringBuilder.Append("TO ").Append(stringBuilder2);
			// From here the option list is built in output order: backup kind, compression, set
			// metadata, expiry, media handling, encryption, progress and log options.
			stringBuilder2.Length = 0;
			if (this.backup.BackupType == BackupType.Diff)
			{
				this.AppendValue(stringBuilder2, ", ", "DIFFERENTIAL");
			}
			if (this.backup.CopyOnlyBackup)
			{
				this.AppendValue(stringBuilder2, ", ", "COPY_ONLY");
			}
			// The compression clause is written only for server version numbers of at least
			// 10000000, and never together with COPY_ONLY or with BackupToExisting.
			if (!this.backup.CopyOnlyBackup && !this.backup.BackupToExisting && this.backup.ConnectionSupport.ServerInformation.ServerVersionNumber >= 10000000)
			{
				this.AppendValue(stringBuilder2, ", ", this.backup.CompressBackup ? "COMPRESSION" : "NO_COMPRESSION");
			}
			if (!string.IsNullOrEmpty(this.backup.BackupSetDescription))
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("DESCRIPTION = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.BackupSetDescription)));
			}
			if (!string.IsNullOrEmpty(this.backup.BackupSetName))
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("NAME = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.BackupSetName)));
			}
			if (this.backup.BackupSetExpireType == BackupSetExpireType.ByDate)
			{
				// The slashes are quoted literals in the format string, so the date is always
				// written month/day/year with "/" whatever the current culture's date separator
				// is.
				this.AppendValue(stringBuilder2, ", ", string.Format("EXPIREDATE = N'{0:MM'/'dd'/'yyyy}'", this.backup.BackupSetExpireDate));
			}
			else if (this.backup.BackupSetExpireDay > 0)
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("RETAINDAYS = {0}", this.backup.BackupSetExpireDay));
			}
			// BackupToExisting appends to the existing media set with NOFORMAT; otherwise the media is
			// reformatted with FORMAT and INIT.
			if (this.backup.BackupToExisting)
			{
				this.AppendValue(stringBuilder2, ", ", "NOFORMAT");
				this.AppendValue(stringBuilder2, ", ", this.backup.AppendToExisting ? "NOINIT" : "INIT");
				if (this.backup.CheckMediaSetName)
				{
					this.AppendValue(stringBuilder2, ", ", "NOSKIP");
					if (!string.IsNullOrEmpty(this.backup.MediaSetName))
					{
						this.AppendValue(stringBuilder2, ", ", string.Format("MEDIANAME = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.MediaSetName)));
					}
				}
				else
				{
					this.AppendValue(stringBuilder2, ", ", "SKIP");
				}
			}
			else
			{
				this.AppendValue(stringBuilder2, ", ", "FORMAT");
				this.AppendValue(stringBuilder2, ", ", "INIT");
				if (!string.IsNullOrEmpty(this.backup.MediaSetDescription))
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("MEDIADESCRIPTION = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.MediaSetDescription)));
				}
				if (!string.IsNullOrEmpty(this.backup.MediaSetName))
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("MEDIANAME = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.MediaSetName)));
				}
			}
			// These two options are always added, so the WITH list is never empty.
			this.AppendValue(stringBuilder2, ", ", "NOREWIND");
			this.AppendValue(stringBuilder2, ", ", "NOUNLOAD");
			if (this.backup.EncryptBackup)
			{
				string text = string.Empty;
				switch (this.backup.EncryptAlgorithm)
				{
				case EncryptAlgorithm.Aes128:
					text = "AES_128";
					break;
				case EncryptAlgorithm.Aes192:
					text = "AES_192";
					break;
				case EncryptAlgorithm.Aes256:
					text = "AES_256";
					break;
				case EncryptAlgorithm.TrippleDes:
					text = "TRIPLE_DES_3KEY";
					break;
				}
				// Any "]" in the key or certificate name is doubled so the bracketed identifier
				// stays closed; a CertificateType value other than "Certificate" selects ASYMMETRIC KEY.
				this.AppendValue(stringBuilder2, ", ", string.Format("ENCRYPTION(ALGORITHM = {0}, SERVER {1} = [{2}])", text, this.backup.CertificateType == "Certificate" ? "CERTIFICATE" : "ASYMMETRIC KEY", (this.backup.CertificateName ?? string.Empty).Replace("]", "]]")));
			}
			// STATS appears only for a positive interval; zero turns progress reporting off in the
			// script.
			if (this.backup.Stats > 0)
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("STATS = {0}", this.backup.Stats));
			}
			if (this.backup.PerformChecksum)
			{
				this.AppendValue(stringBuilder2, ", ", "CHECKSUM");
			}
			if (this.backup.ContinueOnError)
			{
				this.AppendValue(stringBuilder2, ", ", "CONTINUE_AFTER_ERROR");
			}
			// Both options are log-only and are written when the matching flag is false, e.g.
			// TruncateTransactionLog = false gives NO_TRUNCATE.
			if (this.backup.BackupType == BackupType.Log)
			{
				if (!this.backup.TruncateTransactionLog)
				{
					this.AppendValue(stringBuilder2, ", ", "NO_TRUNCATE");
				}
				if (!this.backup.RecoverTransactionLog)
				{
					this.AppendValue(stringBuilder2, ", ", "NORECOVERY");
				}
			}
			stringBuilder.Append(" WITH ").Append(stringBuilder2);
			// GO goes on its own line; no newline follows it, so any verify batch starts with
			// AppendLine.
			if (this.backup.AddBatchDelimeter)
			{
				stringBuilder.AppendLine().Append("GO");
			}
			// The verify batch rebuilds the DISK list, reads from msdb the position of the newest
			// backup set recorded for this database, raises a severity 16 error when none is
			// found, and then verifies that position.
			if (this.backup.VerifyBackup)
			{
				stringBuilder2.Length = 0;
				foreach (string arg in this.backup.FilesList)
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("DISK = N'{0}'", this.GetNameConverter().DoubleStringQuote(arg)));
				}
				// Here the name is string-quoted for use inside N'...' literals, unlike the
				// bracketed identifier in the BACKUP line.
				string quotedDatabase = this.GetNameConverter().DoubleStringQuote(this.backup.Database);
				stringBuilder.AppendLine().AppendLine("declare @backupSetId as int").AppendFormat("select @backupSetId = position from msdb..backupset where database_name=N'{0}' and backup_set_id=(select max(backup_set_id) from msdb..backupset where database_name=N'{0}' )", quotedDatabase).AppendLine().AppendFormat("if @backupSetId is null begin raiserror(N'Verify failed. Backup information for database ''{0}'' not found.', 16, 1) end", quotedDatabase).AppendLine().AppendFormat("RESTORE VERIFYONLY FROM {0} WITH  FILE = @backupSetId,  NOUNLOAD,  NOREWIND", stringBuilder2.ToString()).AppendLine().AppendLine("GO");
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The separator goes before a value only when the builder already holds text, so the first
		/// value in a freshly cleared builder has no leading ", ".
		/// </summary>
		private void AppendValue(StringBuilder sb, string separator, string newValue)
		{
			if (sb.Length > 0)
			{
				sb.Append(separator);
			}
			sb.Append(newValue);
		}

		/// <summary>
		/// The container is looked up once per generator, keyed by the SQL provider id.
		/// </summary>
		public BackupScriptGenerator(SqlBackupSettings backup)
		{
			this.backup = backup;
			this.container = ServiceManager.GetContainer(Constants.SqlProviderId);
		}
	}
}
