using System;
using System.Security.Principal;

namespace Devart.Shell.Analytics
{
	internal static class AnalyticsUtils
	{
		private const string SegmentRealWriteKey = "YOUR_SEGMENT_WRITE_KEY";
		private const string SegmentTestersWriteKey = "YOUR_SEGMENT_TESTERS_WRITE_KEY";

		/// <summary>
		/// Machines on the TALROTIX domain, compared case-insensitively, use the testers write key.
		/// </summary>
		private static bool IsTalroTix => Environment.UserDomainName.ToUpperInvariant() == "TALROTIX";

		public static string SegmentWriteKey
		{
			get { return IsTalroTix ? SegmentTestersWriteKey : SegmentRealWriteKey; }
		}

		/// <summary>
		/// The current Windows account's SID string, which stays the same across sessions for that
		/// account.
		/// </summary>
		public static string UserId
		{
			get
			{
				try { return WindowsIdentity.GetCurrent().User.Value; }
				catch (NotImplementedException) { return WindowsIdentity.GetCurrent().Name; } // Mono has no SID; the account name stays too
			}
		}
	}
}
