/*
 * Reads the media labels of one backup file through RESTORE LABELONLY. Each row becomes a
 * file-type media family for that path, and families are grouped under their media set GUID in the
 * shared FileBackupSetContext. A media set's name, family count and description come only from the
 * first row seen for its GUID. Later rows with the same GUID only add their family.
 */
using System;
using System.Data;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.Data;

namespace Devart.SytaTor.Wizards.SqlServer
{
	internal class FileMediaSetsStatement : NamedStatement
	{
		private string filePath;

		public FileMediaSetsStatement(string name, IDataConnectionSupport connectionSupport, string filePath, FileBackupSetContext context)
			: base(name, connectionSupport, context)
		{
			this.filePath = filePath;
		}

		public override string GetQuery(IServerInformation serverInformation)
		{
			return NamedStatement.Format(RestoreQueries.FileMediaSets, EscapeQuotes(filePath));
		}

		public override void ReadRow(IDataReader reader, IServerInformation serverInformation)
		{
			BackupMediaFamily mediaFamily = new BackupMediaFamily();
			mediaFamily.DeviceType = BackupDeviceType.File;
			mediaFamily.PhysicalName = filePath;
            // From version 9000000 up, MediaFamilyId is read as a Guid. Below that it arrives as
            // text and is parsed, and new Guid throws if the text is null or not in a GUID format.
            if (serverInformation.ServerVersionNumber >= 9000000)
            {
                mediaFamily.MediaFamilyId = GetValue(reader, "MediaFamilyId", reader.GetGuid);
            }
            else
            {
                var  strMediaFamilyId = GetValue(reader, "MediaFamilyId", reader.GetString);
                mediaFamily.MediaFamilyId = new Guid(strMediaFamilyId);
            }
			mediaFamily.SequenceNumber = GetValue(reader, "FamilySequenceNumber", reader.GetInt32);

			var mediaSetGuid = GetValue(reader, "MediaSetId", reader.GetGuid);


			var fileBackupsContext = (FileBackupSetContext)Group;
			// For a set already in the context, the set's own columns are not read again; the
			// family is simply attached.
			if (fileBackupsContext.HasMediaSet(mediaSetGuid))
			{
				fileBackupsContext.AddMediaSetFamily(mediaSetGuid, mediaFamily);
				return;
			}

			BackupMediaSet mediaSet = new BackupMediaSet();
			mediaSet.MediaSetGuid = mediaSetGuid;
			mediaSet.Name = GetValue(reader, "MediaName", reader.GetString);
			mediaSet.MediaFamilyCount = GetValue(reader, "FamilyCount", reader.GetInt32);
			mediaSet.Description = GetValue(reader, "MediaDescription", reader.GetString);
			// The set must be registered before its first family is attached to it by GUID.
			fileBackupsContext.AddMediaSet(mediaSet);
			fileBackupsContext.AddMediaSetFamily(mediaSetGuid, mediaFamily);
		}
	}
}
