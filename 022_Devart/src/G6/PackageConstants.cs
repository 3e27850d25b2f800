/*
 * Five fixed identifiers and a set of characters that are rejected in names.
 */
using System;
namespace G6
{
	internal static class PackageConstants
	{
		public static readonly Guid Guid1 = new Guid("{A400785A-ABFC-4E69-AC95-047527AEF76A}");

		public static readonly Guid Guid2 = new Guid("{304B2744-D8B8-45a7-AAD6-D77D64DC8934}");

		public static readonly Guid Guid3 = new Guid("{5BB66C15-B1AC-472b-A260-E9A338FC5AE6}");

		public static readonly Guid Guid4 = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");

		public static readonly Guid Guid5 = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");

		/// <summary>
		/// The field is readonly but the array is not, so any caller can still change its entries.
		/// </summary>
		public static readonly char[] InvalidNameChars = new char[]
		{
			'\\',
			'|',
			'/',
			':',
			'*',
			'?',
			'"',
			'<',
			'>'
		};
	}
}
