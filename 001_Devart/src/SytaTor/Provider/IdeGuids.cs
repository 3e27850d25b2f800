/*
 * Holds a fixed set of Guid values, some named after IDE windows and the rest named by the first
 * eight hex digits of their own value. Callers read the fields directly. Nothing here changes them
 * after they are built.
 */
namespace SytaTor.Provider
{
	/// <summary>
	/// The fields are static readonly rather than const because C# does not allow Guid constants.
	/// All of them are built together when the type is first initialised. A malformed string would
	/// throw FormatException there, which would surface as TypeInitializationException on the first
	/// access to any field.
	/// </summary>
	internal static class IdeGuids
	{
		/// <summary>
		/// Each string uses the braced 32-digit form that the Guid constructor accepts.
		/// </summary>
		public static readonly System.Guid SolutionExplorer = new System.Guid("{3AE79031-E1BC-11D0-8F78-00A0C9110057}");
		/// <summary>
		/// The suffix repeats the value's first hex group, so the name and value must change
		/// together.
		/// </summary>
		public static readonly System.Guid WindowD08E2AFE = new System.Guid("{D08E2AFE-44CE-4F20-85EB-139366571570}");
		public static readonly System.Guid Window22FAD0BA = new System.Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
		public static readonly System.Guid Output = new System.Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
		public static readonly System.Guid Window25F7E850 = new System.Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
		public static readonly System.Guid Properties = new System.Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
		public static readonly System.Guid ErrorList = new System.Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
		public static readonly System.Guid Window6B756468 = new System.Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
		public static readonly System.Guid FindResults = new System.Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
		public static readonly System.Guid Window4F1C24DB = new System.Guid("{4F1C24DB-B716-4A32-A7D9-43284312524D}");
		public static readonly System.Guid Window6B4050CF = new System.Guid("{6B4050CF-886B-47B7-8980-890EA0061F4B}");
		public static readonly System.Guid Window66042C70 = new System.Guid("{66042C70-062A-4297-A321-E86F94885B00}");
		public static readonly System.Guid CallStack = new System.Guid("{0504FF91-9D61-11D0-A794-00A0C9110051}");
		public static readonly System.Guid Window1274EDA1 = new System.Guid("{1274EDA1-BEF5-4A3A-AC87-F018350E3CDE}");
		public static readonly System.Guid Window7C52F745 = new System.Guid("{7C52F745-814E-474D-AC62-55448C2145FA}");
		public static readonly System.Guid WindowFCED07FC = new System.Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
		public static readonly System.Guid WindowDAF1E166 = new System.Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
		public static readonly System.Guid FindObjectResults = new System.Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
		public static readonly System.Guid WindowB40D5583 = new System.Guid("{B40D5583-8019-491C-B9F3-C558019EA512}");
		public static readonly System.Guid WindowEDB2F463 = new System.Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
		public static readonly System.Guid Window5AA2000E = new System.Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
		/// <summary>
		/// The lowercase "fd" parses to the same value as uppercase, because Guid parsing ignores
		/// case.
		/// </summary>
		public static readonly System.Guid WindowBA220613 = new System.Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
	}
}
