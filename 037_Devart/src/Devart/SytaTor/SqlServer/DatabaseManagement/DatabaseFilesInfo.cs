/*
 * Holds a database's name, owner and file list, and each file's name, location, type, size and
 * status, with copy and comparison helpers. Clone on the set copies every file with the file's own
 * Clone. Edits to a copy's Location or Status therefore leave the original's entries untouched,
 * and Equals can compare the two afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer.DatabaseManagement
{
	[DebuggerDisplay("Type = {Type} : {Location}")]
	public class DatabaseFileInfo
	{
		public string Location { get; set; }

		public string Name { get; private set; }

		public double Size { get; private set; }

		public string SizeString
		{
			get
			{
				return FileUtils.GetSizeString(Size, null);
			}
		}

		public DatabaseFileTypes Type { get; private set; }

		public FileStatus Status { get;  set; }

		public string StatusMessage { get; set; }

		public DatabaseFileInfo(string name, string location, DatabaseFileTypes type, double size)
		{
			Name = name;
			Location = location;
			Type = type;
			Size = size;
		}

		public DatabaseFileInfo Clone()
		{
			return (DatabaseFileInfo)MemberwiseClone();
		}

		public override bool Equals(object obj)
		{
			DatabaseFileInfo databaseFileInfo = obj as DatabaseFileInfo;
			if (databaseFileInfo == null)
			{
				return false;
			}
			// StatusMessage is left out, so two files that differ only in that message compare
			// equal.
			return Name == databaseFileInfo.Name && Location == databaseFileInfo.Location && Size == databaseFileInfo.Size && Type == databaseFileInfo.Type && Status == databaseFileInfo.Status;
		}
	}
	public class DatabaseFilesInfo
	{
		public bool IsMdf { get; private set; }

		public string Name { get; private set; }

		public string Owner { get; private set; }

		public IList<DatabaseFileInfo> Files { get; private set; }

		/// <summary>
		/// Leaves Name, Owner and Files unset; Clone fills them in right after calling this
		/// constructor.
		/// </summary>
		internal DatabaseFilesInfo(bool mdf)
		{
			IsMdf = mdf;
		}

		internal DatabaseFilesInfo(string name, string owner)
		{
			Name = name;
			Owner = owner;
			IsMdf = true;
			Files = new List<DatabaseFileInfo>(2);
		}

		public DatabaseFilesInfo Clone()
		{
			DatabaseFilesInfo databaseFilesInfo = new DatabaseFilesInfo(IsMdf);
			databaseFilesInfo.Name = Name;
			databaseFilesInfo.Owner = Owner;
			databaseFilesInfo.Files = new List<DatabaseFileInfo>(2);
			for (int i = 0; i < Files.Count; i++)
			{
				databaseFilesInfo.Files.Add(Files[i].Clone());
			}
			return databaseFilesInfo;
		}

		public override bool Equals(object obj)
		{
			DatabaseFilesInfo databaseFilesInfo = (DatabaseFilesInfo)obj;
			if (databaseFilesInfo == null)
			{
				return false;
			}
			// IsMdf is not compared. Files are compared pairwise in list order, so the same files
			// in a different order count as unequal.
			if (Name != databaseFilesInfo.Name || Owner != databaseFilesInfo.Owner || Files.Count != databaseFilesInfo.Files.Count)
			{
				return false;
			}
			bool filesEqual = true;
			for (int i = 0; i < Files.Count; i++)
			{
				filesEqual &= Files[i].Equals(databaseFilesInfo.Files[i]);
			}
			return filesEqual;
		}
	}
}
