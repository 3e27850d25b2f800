/*
 * Holds one enumerated share (server, share name, local path, type and remark) and answers whether
 * it is a readable disk share, which paths it covers and how to reach it as a directory.
 * IsDiskMayRead gates Contains and GetDirectoryInfo, so non-disk shares never match a path and
 * yield no DirectoryInfo.
 */
using System;
using System.IO;
namespace Devart.SytaTor.IO
{
	#region FolderBrowserNetShareInformation
	internal class FolderBrowserNetShareInformation
	{
		private string server;
		private string netName;
		private string path;
		private NetShareType shareType;
		private string remark;

		public FolderBrowserNetShareInformation(
			string server,
			string netName,
			string path,
			NetShareType shareType,
			string remark)
		{
			// An IPC$ share reported only as Special gets the Ipc bits added, so IsDiskMayRead
			// rejects it.
			if(NetShareType.Special == shareType && "IPC$" == netName)
				shareType |= NetShareType.Ipc;
			this.Server = server;
			this.NetName = netName;
			this.Path = path;
			this.ShareType = shareType;
			this.Remark = remark;
		}

		public string Server
		{
			get
			{
				return this.server;
			}
			private set
			{
				this.server = value;
			}
		}

		public string NetName
		{
			get
			{
				return this.netName;
			}
			private set 
			{
				this.netName = value;
			}
		}

		public string Path
		{
			get
			{
				return this.path;
			}
			private set
			{
				this.path = value;
			}
		}

		public NetShareType ShareType
		{
			get
			{
				return this.shareType;
			}
			private set
			{
				this.shareType = value;
			}
		}

		public string Remark
		{
			get
			{
				return this.remark;
			}
			private set
			{
				this.remark = value;
			}
		}

		/// <summary>
		/// Any type with either of the two low bits set is rejected. A type without the Special bit
		/// is readable. A type that is exactly Special is readable only when it has a name, so
		/// Special|Ipc is rejected.
		/// </summary>
		public bool IsDiskMayRead()
		{
            if ((ShareType & NetShareType.Device) != 0)
				return false;
            if ((ShareType & NetShareType.Ipc) != 0)
				return false;
            if ((ShareType & NetShareType.PrintQueue) != 0)
				return false;
            if ((ShareType & NetShareType.Special) == 0)
				return true;
            if (NetShareType.Special == ShareType && NetName != null && NetName.Length > 0)
            {
                return true;
            }
			return false;
		}

		/// <summary>
		/// A local share with a known Path opens that path directly; remote shares and local ones
		/// without a Path are opened through the UNC name from ToString.
		/// </summary>
		public DirectoryInfo GetDirectoryInfo()
		{
			if(IsDiskMayRead())
			{
				if(null == Server || 0 == Server.Length)
				{
					if(null == Path || 0 == Path.Length)
						return new DirectoryInfo(ToString());
					else
						return new DirectoryInfo(Path);
				}
				else
					return new DirectoryInfo(ToString());
			}
			return null;
		}

		public override string ToString()
		{
			// With Server "srv" and NetName "pub" the result is "\\srv\pub"; an empty Server is
			// replaced by the local machine name.
			if(null == Server || 0 == Server.Length)
				return "\\\\"+Environment.MachineName+"\\"+NetName;
			else
				return "\\\\"+Server+"\\"+NetName;
		}

		/// <summary>
		/// The comparison is a case-insensitive prefix test, so "c:\data\x" is inside "C:\Data". An
		/// empty query matches every readable share, and a null Path matches nothing.
		/// </summary>
		public bool Contains(
			string path)
		{
			if(!IsDiskMayRead())
				return false;
			if(null == path || 0 == path.Length)
				return true;
			if(null == this.Path)
				return false;
			return path.ToLower().StartsWith(this.Path.ToLower());
		}
	}
	#endregion
}
