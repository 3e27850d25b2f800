using System;

namespace FeatureGuids
{
	/// <summary>
	/// Fixed identifiers for explorer toolbars, context menus and other menus; FeatureId01 and
	/// FeatureId06 share a description but are distinct ids.
	/// </summary>
	internal static class FeatureIds
	{
		/// <summary>
		/// Id of the Toolbar of DbObjects explorer.
		/// </summary>
		public static readonly Guid FeatureId01 = new Guid("{EC8D7C31-CC69-40D8-B86A-B00448D02C21}");

		/// <summary>
		/// Id of the Context Menu of DbObjects explorer.
		/// </summary>
		public static readonly Guid FeatureId02 = new Guid("{140332AC-184E-4E86-886A-2ED9F781FBC4}");

		/// <summary>
		/// Id of the Context Menu of Database Diagram editor in folder DbObjects explorer.
		/// </summary>
		public static readonly Guid FeatureId03 = new Guid("{F9AE8807-DBEF-43D0-B37B-529B0755A07E}");

		/// <summary>
		/// Id of the Context Menu of Console Server explorer.
		/// </summary>
		public static readonly Guid FeatureId04 = new Guid("{9339E672-35F0-4C1A-BAC8-15BDC5A577DE}");

		/// <summary>
		/// Id of the Find results menu.
		/// </summary>
		public static readonly Guid FeatureId05 = new Guid("{7D715AA7-FB3E-4E04-A730-69FDF4DCB712}");

		/// <summary>
		/// Id of the Toolbar of DbObjects explorer.
		/// </summary>
		public static readonly Guid FeatureId06 = new Guid("{B3DB8493-A924-43D4-9CB4-13B14A0ED590}");

		/// <summary>
		/// Id of the Contextual Tools Menu.
		/// </summary>
		public static readonly Guid FeatureId07 = new Guid("{FFECD583-39E8-460E-9240-338020B6C2ED}");

		/// <summary>
		/// Id of the DDL options menu.
		/// </summary>
		public static readonly Guid FeatureId08 = new Guid("{ABABDC91-931C-4b19-A733-F0BF623CD612}");

		/// <summary>
		/// Id of the SQL Code explorer context menu.
		/// </summary>
		public static readonly Guid FeatureId09 = new Guid("{AFC0791C-B2AD-45DE-834B-E0CA2B6A4C8C}");
	}
}
