/*
 * Enumerates the shares of a local or remote machine through the Windows share enumeration APIs
 * and keeps them as a read-only list of FolderBrowserNetShareInformation entries. The constructor
 * runs GetInformation at once. GetInformation picks netapi32 on Win32NT platforms and svrapi
 * otherwise. Each backend walks the native buffer entry by entry, marshals each entry into one of
 * the layout structs below and adds it through Add, stamped with the collection's server. The
 * string indexer then maps a local path to the readable disk share that best covers it.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;

namespace Devart.SytaTor.IO
{
	#region NetShareType
	/// <summary>
	/// The low values are the basic share kinds, and Special occupies the sign bit so it can be
	/// combined with one of them.
	/// </summary>
	[Flags]
	public enum NetShareType
	{
		DiskTree				= 0,
		PrintQueue				= 1,
		Device					= 2,
		Ipc						= 3,
		Special					= int.MinValue
	}
	#endregion

	#region FolderBrowserNetSharesInformationInfo2
	/// <summary>
	/// ANSI entry layout packed to single bytes, read from the svrapi buffer at level 50; the share
	/// name is stored inline as a fixed 13-character field.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	struct FolderBrowserNetSharesInformationStrcutureInfo2
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
		public String NetName;
		public Byte Type;
		public UInt16 Flags;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String Remark;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String Path;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=9)]
		public string ReadWritePassword;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=9)]
		public string ReadOnlyPassword;

		public NetShareType GetShareType()
		{
			// The top bit of the byte is masked off before the cast, so a stored 0x81 becomes 1
			// (PrintQueue).
			return (NetShareType)(Type&127);
		}
	}
	#endregion
	#region FolderBrowserNetSharesInformationInfo1
	/// <summary>
	/// ANSI entry layout for svrapi level 1, which carries only the name, type and remark.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	struct FolderBrowserNetSharesInformationStrcutureInfo1
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst=13)]
		public String NetName;
		public Byte Pad1;
		public UInt16 Type;
		[MarshalAs(UnmanagedType.LPTStr)]
		public String Remark;

		public NetShareType GetShareType()
		{
			// The high bit of the 16-bit type is dropped, so 0x8002 becomes 2 (Device).
			return (NetShareType)(Type&0x7fff);
		}
	}
	#endregion

	#region FolderBrowserNetSharesInformationUnicodeInfo2
	/// <summary>
	/// Unicode entry layout for netapi32 level 2; field order must match the native record because
	/// PtrToStructure reads it sequentially.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	struct FolderBrowserNetSharesInformationUnicodeInfo2
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public String NetName;
		public NetShareType ShareType;
		[MarshalAs(UnmanagedType.LPWStr)]
		public String Remark;
		public int Permissions;
		public int MaxUses;
		public int CurrentUses;
		[MarshalAs(UnmanagedType.LPWStr)]
		public String Path;
		[MarshalAs(UnmanagedType.LPWStr)]
		public String Password;
	}
	#endregion
	#region FolderBrowserNetSharesInformationUnicodeInfo1
	/// <summary>
	/// Unicode entry layout for netapi32 level 1, the fallback when level 2 is refused.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
	struct FolderBrowserNetSharesInformationUnicodeInfo1
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public String NetName;
		public NetShareType ShareType;
		[MarshalAs(UnmanagedType.LPWStr)]
		public String Remark;
	}
	#endregion

	#region FolderBrowserNetSharesInformation
	internal class FolderBrowserNetSharesInformation : ReadOnlyCollectionBase
	{
		/// <summary>
		/// Return codes of the share enumeration calls that the backends test; zero means success.
		/// </summary>
		private const int NerrSuccess = 0;
		private const int ErrorAccessDenied = 5;
		private const int ErrorInvalidLevel = 124;
		private const int ErrorMoreData = 234;

		private string server;

		public static FolderBrowserNetSharesInformation GetShares(
			string server)
		{
			return new FolderBrowserNetSharesInformation(server);
		}

		/// <summary>
		/// Enumeration runs synchronously here, and Server is assigned first because every Add
		/// stamps entries with it.
		/// </summary>
		public FolderBrowserNetSharesInformation(
			string server) // '\\server\pub'
		{
			this.Server			= server;
			GetInformation(Server, this);
		}

		protected void Add(
			FolderBrowserNetShareInformation share)
		{
			this.InnerList.Add(share);
		}

		protected void Add(
			string netName,
			string path,
			NetShareType shareType,
			string remark)
		{
			this.InnerList.Add(
				new FolderBrowserNetShareInformation(
				Server,
				netName,
				path,
				shareType,
				remark
				));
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
		
        #region IList 2

		public FolderBrowserNetShareInformation this[
			int i]
		{
			get
			{
				return ((FolderBrowserNetShareInformation)InnerList[i]);
			}
		}

        /// <summary>
        /// Returns null for an empty or non-drive path; otherwise returns the readable disk share
        /// whose Path prefixes the full path.
        /// </summary>
        public FolderBrowserNetShareInformation this[
			string path]
        {
            get
            {
                if(null == path || 0 == path.Length)
                    return null;

                path = System.IO.Path.GetFullPath(path);
                if(!IsLocalPath(path))
                    return null;

                FolderBrowserNetShareInformation result = null;
                for(int i = 0; i < this.InnerList.Count; ++i)
                {
                    FolderBrowserNetShareInformation share = (FolderBrowserNetShareInformation)this.InnerList[i];
                    if(share.IsDiskMayRead() && share.Contains(path))
                        if(null == result)
                            result = share;
                        else
                        if(result.Path.Length < share.Path.Length)
                        {
                            // A longer match replaces the current one unless that would trade a
                            // DiskTree share for a non-DiskTree one. For example, with "C:\" as
                            // Special and "C:\Data" as DiskTree, the query "C:\Data\x" resolves to
                            // "C:\Data".
                            if(NetShareType.DiskTree == share.ShareType 
                                || NetShareType.DiskTree != result.ShareType)
                                result = share;
                        }
                }
                return result;
            }
        }

		/// <summary>
		/// Accepts only paths that start with a drive letter, the volume separator and the
		/// directory separator, such as "C:\Temp"; a UNC path like "\\srv\pub" fails the letter
		/// test.
		/// </summary>
		public static bool IsLocalPath(
			string path)
		{
			if(null == path || 0 == path.Length)
				return false;
			char drive = char.ToUpper(path[0]);
			if('A' > drive || drive > 'Z')
				return false;
			if(Path.VolumeSeparatorChar != path[1])
				return false;
			if(Path.DirectorySeparatorChar != path[2])
				return false;
			return true;
		}


		public void CopyTo(
			FolderBrowserNetShareInformation[] array,
			int index)
		{
			this.InnerList.CopyTo(array, index);
		}	

        #endregion IList 2

		#region Static Methods

		[DllImport("netapi32", CharSet=CharSet.Unicode)]
		protected static extern int NetShareEnum(
			string serverName,
			int level,
			out IntPtr bufPtr,
			int prefmaxlen,
			out int entriesread,
			out int totalentries,
			ref int resumehandle
			);

		[DllImport("svrapi", CharSet=CharSet.Ansi)]
		protected static extern int NetShareEnum(
			[MarshalAs(UnmanagedType.LPTStr)]
			string servername,
			int level,
			IntPtr bufptr,
			ushort prefmaxlen,
			out ushort entriesread,
			out ushort totalentries);

		[DllImport("netapi32")]
		protected static extern int NetApiBufferFree(
			IntPtr buffer);

		protected static bool IsWinNT()
		{
			return PlatformID.Win32NT == Environment.OSVersion.Platform;
		}

		/// <summary>
		/// True only on Win32NT platforms whose major version is at least 5.
		/// </summary>
		protected static bool IsWinNT4OrLater()
		{
			OperatingSystem myOperatingSystem =
				Environment.OSVersion;
			if(PlatformID.Win32NT == myOperatingSystem.Platform 
				&& 5 <= myOperatingSystem.Version.Major)
				return true;
			return false;
		}

		protected static void GetInformationUsingNetApi(
			string server,
			FolderBrowserNetSharesInformation information)
		{
			int level=2;
			int er=0,tr=0,resume=0;
			IntPtr bufPtr=IntPtr.Zero;
			try
			{
				// A preferred length of -1 lets the API allocate a buffer large enough for all
				// entries; the finally block releases it.
				int ret = NetShareEnum(server, level, out bufPtr, -1, out er, out tr, ref resume);
				// Level 2 is refused without sufficient rights, so the call is retried at level 1,
				// which has no path; such entries get an empty Path. A second refusal is reported
				// as a MessageException.
				if (ret==ErrorAccessDenied)
				{
					level = 1;
					ret = NetShareEnum(server, level, out bufPtr, -1, out er, out tr, ref resume);
					if (ret==ErrorAccessDenied)
						throw new Devart.Shell.MessageException(Devart.SytaTor.SqlServer.MsSqlSR.SqlNetworkFolderBrowserProvider_ErrorAccessDenied);
				}
				// Entries are read only on success with at least one entry; any other result adds
				// nothing and raises no error.
				if(ret == NerrSuccess && er > 0)
				{
					Type shareInformationStructure
						= 2 == level
						? typeof(FolderBrowserNetSharesInformationUnicodeInfo2)
						: typeof(FolderBrowserNetSharesInformationUnicodeInfo1);
					int size = Marshal.SizeOf(shareInformationStructure);
					long i = 0;
					// Entries lie back to back, so the address advances by the managed struct
					// size; with a size of 24 the third entry starts at bufPtr + 48.
					long dwptr = bufPtr.ToInt64();
					while(i < er)
					{
						IntPtr ptr = new IntPtr(dwptr);
						if(1 == level)
						{
							FolderBrowserNetSharesInformationUnicodeInfo1 ifo =
								(FolderBrowserNetSharesInformationUnicodeInfo1)
								Marshal.PtrToStructure(
								ptr,
								shareInformationStructure);
							information.Add(
								ifo.NetName,
								string.Empty,
								ifo.ShareType,
								ifo.Remark);
						}
						else
						{
							FolderBrowserNetSharesInformationUnicodeInfo2 Result =
								(FolderBrowserNetSharesInformationUnicodeInfo2)
								Marshal.PtrToStructure(
								ptr,
								shareInformationStructure);
							information.Add(
								Result.NetName,
								Result.Path,
								Result.ShareType,
								Result.Remark);
						}
						++i;
						dwptr += size;
					}
				}
			}
			finally
			{
				// The buffer is freed only if the API set it, including when the access-denied
				// exception is thrown.
				if(IntPtr.Zero != bufPtr)
					NetApiBufferFree(bufPtr);
			}
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto)]
		protected struct SHARE_INFO_2ANSI
		{
			[MarshalAs(UnmanagedType.LPTStr)]
			public string NetName;
		}

		protected static void GetInformationUsingSvrApi(
			string server, FolderBrowserNetSharesInformation information)
		{
			int level=50; // One can try also level=1
			int totalentries = 0;
			ushort entriesread, totalentriesusvrapi;
			Type shareInformationStructure = typeof(FolderBrowserNetSharesInformationStrcutureInfo2);
			int size = Marshal.SizeOf(shareInformationStructure);
			// The caller-owned buffer holds 20 level-50 entries; when more shares exist, only the
			// entriesread entries that fit are added.
			ushort bufflen = (ushort)(20*size);
			IntPtr bufPtr = Marshal.AllocHGlobal((int)bufflen);
			try
			{
				totalentries = NetShareEnum(server, level, bufPtr, bufflen, out entriesread, out totalentriesusvrapi);
				// The return code is kept in totalentries. On ErrorInvalidLevel the call is
				// repeated at level 1 with the same buffer, and size is updated so the pointer
				// steps match the smaller layout.
				if (ErrorInvalidLevel == totalentries)
				{
					level = 1;
					shareInformationStructure = typeof(FolderBrowserNetSharesInformationStrcutureInfo1);
					size = Marshal.SizeOf(shareInformationStructure);
					totalentries = NetShareEnum(server, level, bufPtr, bufflen, out entriesread, out totalentriesusvrapi);
				}
				// ErrorMoreData counts as a partial success, so the entries already written are
				// still read; any other code is only printed to the console.
				if (totalentries==NerrSuccess || ErrorMoreData == totalentries)
				{
					int i = 0;
					int dwptr = bufPtr.ToInt32();
					while(i < entriesread)
					{
						IntPtr ptr = new IntPtr(dwptr);
						if(1 == level)
						{
							FolderBrowserNetSharesInformationStrcutureInfo1 ifo =
								(FolderBrowserNetSharesInformationStrcutureInfo1)
								Marshal.PtrToStructure(
								ptr,
								shareInformationStructure);
							information.Add(
								ifo.NetName,
								string.Empty,
								ifo.GetShareType(),
								ifo.Remark);
						}
						else
						{
							FolderBrowserNetSharesInformationStrcutureInfo2 Result =
								(FolderBrowserNetSharesInformationStrcutureInfo2)
								Marshal.PtrToStructure(
								ptr,
								shareInformationStructure);
							information.Add(
								Result.NetName,
								Result.Path,
								Result.GetShareType(),
								Result.Remark);
						}
						++i;
						dwptr += size;
					}
				}
				else
					Console.WriteLine(totalentries);
			}
			finally
			{
				Marshal.FreeHGlobal(bufPtr);
			}
		}

		protected static void GetInformation(
			string server,
			FolderBrowserNetSharesInformation information)
		{
			// Only for a named server on a platform that fails IsWinNT4OrLater, the name is
			// uppercased and given a leading "\\", so "srv" becomes "\\SRV".
			if(null != server && 0 != server.Length
				&& !IsWinNT4OrLater())//Windows 9x or Windows NT before Windows 2000
			{
				//Write "\\Server" by capital for all types of OS
				server = server.ToUpper();
				if('\\' != server[0] || '\\' != server[1])
					server = @"\\" + server;
			}
			if(IsWinNT())
				GetInformationUsingNetApi(server, information);
			else
				GetInformationUsingSvrApi(server, information);
		}
		#endregion
	}
	#endregion
}
