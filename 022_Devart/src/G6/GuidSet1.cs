/*
 * Seven fixed identifiers, parsed from their literal strings once when the class is first used and
 * shared as read-only fields.
 */
using System;
namespace G6
{
	internal static class GuidSet1
	{
		/// <summary>
		/// A malformed literal would throw during type initialization, which would make every field
		/// of this class unreachable.
		/// </summary>
		public static readonly Guid Guid1 = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");

		public static readonly Guid Guid2 = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");

		public static readonly Guid Guid3 = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");

		public static readonly Guid Guid4 = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");

		public static readonly Guid Guid5 = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");

		public static readonly Guid Guid6 = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");

		public static readonly Guid Guid7 = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");
	}
}
