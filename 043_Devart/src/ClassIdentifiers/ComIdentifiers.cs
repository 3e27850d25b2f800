/*
 * Holds eight fixed GUIDs as read-only static fields, each parsed from a braced string once when
 * the type is initialized, for use by code in the same assembly.
 */
using System;

namespace ClassIdentifiers
{
	internal static class ComIdentifiers
	{
		/// <summary>
		/// A malformed literal here would throw during type initialization, so the first access to
		/// any field would fail.
		/// </summary>
		public static readonly Guid IdentifierOne = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");

		public static readonly Guid IdentifierTwo = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");

		public static readonly Guid IdentifierThree = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");

		public static readonly Guid IdentifierFour = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");

		public static readonly Guid IdentifierFive = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");

		public static readonly Guid IdentifierSix = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");

		/// <summary>
		/// Guid parsing ignores letter case, so the lowercase "b" gives the same value as an
		/// uppercase one.
		/// </summary>
		public static readonly Guid IdentifierSeven = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");

		public static readonly Guid IdentifierEight = new Guid("{AFC0791C-B2AD-45DE-834B-E0CA2B6A4C8C}");
	}
}
