using System;
using Devart.SytaTor;
using Devart.SytaTor.DbObjects.SqlServer;
using Devart.SytaTor.SqlServer.Backup;
using Devart.Shell;
using Devart.SqlBackupReader;
using System.Text;
using p9au;

namespace Devart.SytaTor.SqlServer.BackupScripting
{
	/// <summary>
	/// Builds a T-SQL BACKUP statement and, when requested, a RESTORE VERIFYONLY batch that checks
	/// the backup set just written.
	/// </summary>
	internal class BackupScriptGenerator : IScriptGenerator
	{
		private hpof backup;
		private IIocContainer container;

		protected ISchemaObjectNameConverter GetNameConverter()
		{
			return this.container.Resolve<ISchemaObjectNameConverter>(new object[0]);
		}

		public string Generate(IServerInformation info)
		{
			StringBuilder stringBuilder = new StringBuilder();
			StringBuilder stringBuilder2 = new StringBuilder();
			stringBuilder.AppendFormat("BACKUP {0} {1}", this.backup.BackupType == BackupType.Log ? "LOG" : "DATABASE", this.GetNameConverter().Validate(this.backup.Database, ValidateOptions.AddBrackets | ValidateOptions.CompositeNameValidate | ValidateOptions.SkipServerName)).AppendLine();
			// FILE and FILEGROUP clauses are added only when Cp9J is false, and they go on their
			// own line between the database name and TO.
			if (!this.backup.Cp9J())
			{
				stringBuilder2.Length = 0;
				foreach (SqlDbFile file in this.backup.Files)
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("FILE = N'{0}'", this.GetNameConverter().DoubleStringQuote(file.Name)));
				}
				foreach (SqlDbFileGroup raw in this.backup.rpow())
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("FILEGROUP = N'{0}'", this.GetNameConverter().DoubleStringQuote(raw.Name)));
				}
				stringBuilder.AppendLine(stringBuilder2.ToString());
			}
			stringBuilder2.Length = 0;
			foreach (string str in this.backup.jp9u())
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("DISK = N'{0}'", this.GetNameConverter().DoubleStringQuote(str)));
			}
			stringBuilder.Append("TO ").Append(stringBuilder2);
			stringBuilder2.Length = 0;
			if (this.backup.BackupType == BackupType.Diff)
			{
				this.AppendValue(stringBuilder2, ", ", "DIFFERENTIAL");
			}
			if (this.backup.Gp94())
			{
				this.AppendValue(stringBuilder2, ", ", "COPY_ONLY");
			}
			// The compression clause is written only for server version numbers of at least
			// 10000000, and never together with COPY_ONLY or with Up9X.
			if (!this.backup.Gp94() && !this.backup.Up9X() && this.backup.ConnectionSupport.ServerInformation.ServerVersionNumber >= 10000000)
			{
				this.AppendValue(stringBuilder2, ", ", this.backup.Ip9A() ? "COMPRESSION" : "NO_COMPRESSION");
			}
			if (!string.IsNullOrEmpty(this.backup.Sp9o()))
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("DESCRIPTION = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.Sp9o())));
			}
			if (!string.IsNullOrEmpty(this.backup.Tp9U()))
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("NAME = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.Tp9U())));
			}
			// An expiry date takes precedence over a retention period; RETAINDAYS is written only
			// when it is positive.
			if (this.backup.Fp9i() == BackupSetExpireType.ByDate)
			{
				// The date is written as month/day/year with literal slashes, e.g. 03/07/2024.
				this.AppendValue(stringBuilder2, ", ", string.Format("EXPIREDATE = N'{0:MM'/'dd'/'yyyy}'", this.backup.Bp9E()));
			}
			else if (this.backup.Kp9I() > 0)
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("RETAINDAYS = {0}", this.backup.Kp9I()));
			}
			// Up9X appends to the existing media set with NOFORMAT; otherwise the media is
			// reformatted with FORMAT and INIT.
			if (this.backup.Up9X())
			{
				this.AppendValue(stringBuilder2, ", ", "NOFORMAT");
				this.AppendValue(stringBuilder2, ", ", this.backup.qp9W() ? "NOINIT" : "INIT");
				if (this.backup.Vp96())
				{
					this.AppendValue(stringBuilder2, ", ", "NOSKIP");
					if (!string.IsNullOrEmpty(this.backup.xp9d()))
					{
						this.AppendValue(stringBuilder2, ", ", string.Format("MEDIANAME = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.xp9d())));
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
				if (!string.IsNullOrEmpty(this.backup.yp9s()))
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("MEDIADESCRIPTION = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.yp9s())));
				}
				if (!string.IsNullOrEmpty(this.backup.xp9d()))
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("MEDIANAME = N'{0}'", this.GetNameConverter().DoubleStringQuote(this.backup.xp9d())));
				}
			}
			this.AppendValue(stringBuilder2, ", ", "NOREWIND");
			this.AppendValue(stringBuilder2, ", ", "NOUNLOAD");
			if (this.backup.zp9V())
			{
				string text = string.Empty;
				switch (this.backup.Vp92())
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
				// stays closed; a Qp9Z value other than "Certificate" selects ASYMMETRIC KEY.
				this.AppendValue(stringBuilder2, ", ", string.Format("ENCRYPTION(ALGORITHM = {0}, SERVER {1} = [{2}])", text, this.backup.Qp9Z() == "Certificate" ? "CERTIFICATE" : "ASYMMETRIC KEY", (this.backup.sp9l() ?? string.Empty).Replace("]", "]]")));
			}
			if (this.backup.Qppn() > 0)
			{
				this.AppendValue(stringBuilder2, ", ", string.Format("STATS = {0}", this.backup.Qppn()));
			}
			if (this.backup.Vpp3())
			{
				this.AppendValue(stringBuilder2, ", ", "CHECKSUM");
			}
			if (this.backup.Jppr())
			{
				this.AppendValue(stringBuilder2, ", ", "CONTINUE_AFTER_ERROR");
			}
			// NO_TRUNCATE and NORECOVERY are emitted only for log backups.
			if (this.backup.BackupType == BackupType.Log)
			{
				if (!this.backup.rppp())
				{
					this.AppendValue(stringBuilder2, ", ", "NO_TRUNCATE");
				}
				if (!this.backup.Nppk())
				{
					this.AppendValue(stringBuilder2, ", ", "NORECOVERY");
				}
			}
			stringBuilder.Append(" WITH ").Append(stringBuilder2);
			if (this.backup.pppx())
			{
				stringBuilder.AppendLine().Append("GO");
			}
			if (this.backup.oppv())
			{
				stringBuilder2.Length = 0;
				foreach (string arg in this.backup.jp9u())
				{
					this.AppendValue(stringBuilder2, ", ", string.Format("DISK = N'{0}'", this.GetNameConverter().DoubleStringQuote(arg)));
				}
				string quotedDatabase = this.GetNameConverter().DoubleStringQuote(this.backup.Database);
				// Verification reads the position of the newest backup set for this database from
				// msdb, and raises an error when none is found before RESTORE VERIFYONLY runs.
				stringBuilder.AppendLine().AppendLine("declare @backupSetId as int").AppendFormat("select @backupSetId = position from msdb..backupset where database_name=N'{0}' and backup_set_id=(select max(backup_set_id) from msdb..backupset where database_name=N'{0}' )", quotedDatabase).AppendLine().AppendFormat("if @backupSetId is null begin raiserror(N'Verify failed. Backup information for database ''{0}'' not found.', 16, 1) end", quotedDatabase).AppendLine().AppendFormat("RESTORE VERIFYONLY FROM {0} WITH  FILE = @backupSetId,  NOUNLOAD,  NOREWIND", stringBuilder2.ToString()).AppendLine().AppendLine("GO");
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// The separator goes in only after the first value, so the list never begins with ", ".
		/// </summary>
		private void AppendValue(StringBuilder sb, string separator, string newValue)
		{
			if (sb.Length > 0)
			{
				sb.Append(separator);
			}
			sb.Append(newValue);
		}

		public BackupScriptGenerator(hpof backup)
		{
			this.backup = backup;
			this.container = ServiceManager.GetContainer(Constants.SqlProviderId);
		}
	}
}
