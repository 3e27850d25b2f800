using System;
using System.Windows.Forms;

namespace ModuleGuids
{
	/// <summary>
	/// Provides constants for official SytaTor Studio modules.
	/// </summary>
	internal static class ModuleIds
	{
		/// <summary>
		/// Provides unique identifier for Shell module.
		/// </summary>
		public static readonly Guid ModuleIdShell = new Guid("011FC400-086D-48E2-A9C1-C015EA7FD660");
		/// <summary>
		/// Provides unique identifier for DataEditor module.
		/// </summary>
		public static readonly Guid ModuleIdDataEditor = new Guid("{B412224F-E813-435A-BD94-C19D99DAF1E3}");
		/// <summary>
		/// Provides unique identifier for SqlProvider module.
		/// </summary>
		public static readonly Guid ModuleIdSqlProvider = new Guid("EE080012-CD49-43C9-8C94-A8FAFAA1525E");
		/// <summary>
		/// Provides unique identifier for SqlAddinProvider module.
		/// </summary>
		public static readonly Guid ModuleIdSqlAddinProvider = new Guid("{BBBE49B0-48D9-495D-B491-EB2B33B44BC6}");

		/// <summary>
		/// Module ids are compared as values, so each must stay unchanged once modules are
		/// registered under it.
		/// </summary>
		public static readonly Guid ModuleIdCommon = new Guid("87A1D022-9A78-4341-A418-5832CAFB12AD");
		public static readonly Guid ModuleIdDataProvider = new Guid("AA8AFE9C-7D62-4564-B477-C12E62E0F440");
		public static readonly Guid ModuleIdMetadata = new Guid("{2991ACCE-39DD-4AD4-825A-30FFE1445E16}");
		/// <summary>
		/// Characters rejected in names; they match those Windows forbids in file names.
		/// </summary>
		public static readonly char[] InvalidNameChars = new char[] { '\\', '|', '/', ':', '*', '?', '"', '<', '>' };
		public static readonly Guid ModuleIdTools = new Guid("{3E02AA62-F0E5-43bf-AE87-C70419725A15}");
		public static readonly Guid ModuleIdQueryBuilder = new Guid("{DCD37A10-0BC0-4470-A0E4-E88FF5B7C8B8}");
		public static readonly Guid ModuleIdDiagram = new Guid("{7F1883C8-BB38-429D-BF8A-14694BDE3794}");
		public static readonly Guid ModuleIdSchemaCompare = new Guid("{52692960-56BC-4989-B5D3-94C47A513E8D}");
		public static readonly Guid ModuleIdDataCompare = new Guid("{316F4DE6-3CA4-4f0d-B003-962D28F65238}");

        /// <summary>
        /// Gets sytaTor data editor IDataObject clipboard format string.
        /// </summary>
        public static string GetDataEditorFormatName()
		{
			// Registers the format on first call and returns the same name on later calls, so copy
			// and paste agree on it.
			return DataFormats.GetFormat("sytaTor.DataEditor").Name;
		}
	}
}
