/*
 * Sends one mail message through MAPISendMail in mapi32.dll. Send builds a sender descriptor, a
 * single recipient descriptor and an optional attachment descriptor, and copies each into
 * unmanaged memory. It then points a MapiMessage at those blocks and passes it by reference to the
 * native call. The blocks are freed after the call returns, and Send reports success only when the
 * native result is zero.
 */
using System;
using System.Runtime.InteropServices;
namespace Devart.Shell.ErrorReport
{
	/// <summary>
	/// Sequential layout keeps the fields in their declared order for the native call. Each string
	/// field marshals as a pointer to an ANSI string, and each count is paired with the pointer
	/// field that follows it.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct MapiMessage
	{
		public uint ulReserved;

		[MarshalAs(UnmanagedType.LPStr)]
		public string lpszSubject;

		[MarshalAs(UnmanagedType.LPStr)]
		public string lpszNoteText;

		[MarshalAs(UnmanagedType.LPStr)]
		public string lpszMessageType;

		[MarshalAs(UnmanagedType.LPStr)]
		public string lpszDateReceived;

		[MarshalAs(UnmanagedType.LPStr)]
		public string lpszConversationID;

		public uint flFlags;

		public IntPtr lpOriginator;

		public uint nRecipCount;

		public IntPtr lpRecips;

		public uint nFileCount;

		public IntPtr lpFiles;
	}

	public class SendMail
	{
		private SendMail() { }

		[DllImport("mapi32.dll", EntryPoint = "MAPISendMail")]
		private static extern int MAPISendMail(IntPtr session, IntPtr uiParam, ref MapiMessage message, uint flags, uint reserved);

        public static bool Send(string mailToAddr, string mailToName, string mailFromName, string mailSubject, string mailText, string mailAttachment, IntPtr windowHandle)
		{
			IntPtr @lpFiles = IntPtr.Zero;
			IntPtr @lpOriginator;
			IntPtr @lpRecips;
			int result;

			__MapiRecipDesc recipFrom = new __MapiRecipDesc();
			__MapiRecipDesc recipTo = new __MapiRecipDesc();
			
			recipFrom.ulRecipClass = 0;
			recipFrom.lpName = mailFromName;
			recipTo.ulRecipClass = 1;
            recipTo.lpszAddress = "SMTP:" + mailToAddr;
			recipTo.lpName = mailToName;

			// Create a copy on the heap for both structures 
			@lpOriginator = Marshal.AllocHGlobal(Marshal.SizeOf(recipFrom));
			Marshal.StructureToPtr(recipFrom, @lpOriginator, false);
			@lpRecips = Marshal.AllocHGlobal(Marshal.SizeOf(recipTo));
			Marshal.StructureToPtr(recipTo, @lpRecips, false);

			//Add data to the body structure 
			MapiMessage message = new MapiMessage();
			message.lpszSubject = mailSubject;
			message.lpszNoteText = mailText;
			message.lpOriginator = @lpOriginator;
			message.nRecipCount = 1;
			message.lpRecips = @lpRecips;

			// With a null attachment, nFileCount and lpFiles keep their default zero values, so no
			// file is passed.
			if (mailAttachment != null)
			{
				__MapiFileDesc fileDesc = new __MapiFileDesc();
				// This reserved field must be zero; all bits set in the position tells the client
				// to choose where the attachment appears in the body.
				fileDesc.ulReserved = 0;
				fileDesc.nPosition = 0xFFFFFFFFu;
				fileDesc.lpszPathName = mailAttachment;
				@lpFiles = Marshal.AllocHGlobal(Marshal.SizeOf(fileDesc));
				Marshal.StructureToPtr(fileDesc, @lpFiles, false);
				message.nFileCount = 1;
				message.lpFiles = @lpFiles;
			}

			// Preset to -1 so that an exception thrown by the native call leaves a nonzero result
			// and Send returns false.
			result = -1;
			try 
			{
				result = SendMail.MAPISendMail(IntPtr.Zero, windowHandle, ref message, 0x8, 0);
			}
			catch (Exception Ex) 
			{
				ServiceManager.TraceException(null, Ex);
			}
 
			// DestroyStructure releases the unmanaged copies of the strings marshaled into each
			// block before FreeHGlobal releases the block itself. The attachment block is freed
			// under the same null test that allocated it.
			Marshal.DestroyStructure(@lpOriginator, typeof(__MapiRecipDesc));
			Marshal.FreeHGlobal(@lpOriginator); 
			Marshal.DestroyStructure(@lpRecips, typeof(__MapiRecipDesc));
			Marshal.FreeHGlobal(@lpRecips); 
			if (mailAttachment != null)
			{
				Marshal.DestroyStructure(@lpFiles, typeof(__MapiFileDesc));
				Marshal.FreeHGlobal(@lpFiles);
			} 
			return (result == 0); // SUCCESS_SUCCESS 
		} 
 
	} 
}
