/*
 * Plain record of a media set; MediaFamilyList starts null and is created when the first family is
 * added to the set.
 */
using System;
using System.Collections.Generic;

namespace Devart.SqlServerBackupReader.Model
{
	internal class BackupMediaSet
	{
		public int Position;
		public Guid MediaSetId;
		public string MediaName;
		public string MediaDescription;
		public int MediaCount;
		public List<BackupMediaFamily> MediaFamilyList;
	}
}
