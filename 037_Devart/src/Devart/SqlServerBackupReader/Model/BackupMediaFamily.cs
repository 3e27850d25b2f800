/*
 * Plain record of one media family in a media set, with its position, id, device type and physical
 * device name.
 */
using System;

using Devart.SqlServerBackupReader.Resources;

namespace Devart.SqlServerBackupReader.Model
{
	internal class BackupMediaFamily
	{
		public int Position;
		public Guid MediaFamilyId;
		public int MediaSetId;
		public MediaDeviceType DeviceType;
		public string MirrorFamilyGuid;
		public string PhysicalDeviceName;
	}
}
