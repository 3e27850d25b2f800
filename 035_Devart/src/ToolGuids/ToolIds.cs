using System;

namespace ToolGuids
{
	/// <summary>
	/// Shell seed addin category unique identifiers.
	/// </summary>
	internal static class ToolIds
	{
		/// <summary>
		/// Id of the Output editor category.
		/// </summary>
		public static readonly Guid ToolId01 = new Guid("{6B4050CF-886B-47B7-8980-890EA0061F4B}");
		/// <summary>
		/// Id of the Output window menu category.
		/// </summary>
		public static readonly Guid ToolId02 = new Guid("{66042C70-062A-4297-A321-E86F94885B00}");
		/// <summary>
		/// Id of the Find in Files window menu category.
		/// </summary>
		public static readonly Guid ToolId03 = new Guid("{22FAD0BA-CC6D-49EE-9C0C-0A12BA977E93}");
		/// <summary>
		/// Id of the Build menu category.
		/// </summary>
		public static readonly Guid ToolId04 = new Guid("{34E76E81-EE4A-11D0-AE2E-00A0C90FFFC3}");
		/// <summary>
		/// Id of the View menu category.
		/// </summary>
		public static readonly Guid ToolId05 = new Guid("{25F7E850-FFA1-11D0-B63F-00A0C922E851}");
		/// <summary>
		/// Id of the Analyze menu category.
		/// </summary>
		public static readonly Guid ToolId06 = new Guid("{EEFA5220-E298-11D0-8F78-00A0C9110057}");
		/// <summary>
		/// Id of the Format menu category.
		/// </summary>
		public static readonly Guid ToolId07 = new Guid("{D78612C7-9962-4B83-95D9-268046DAD23A}");
		/// <summary>
		/// Id of the Tools menu category.
		/// </summary>
		public static readonly Guid ToolId08 = new Guid("{6B756468-B215-4468-8EEC-53A50F1E4FED}");
		/// <summary>
		/// Id of the Find Results window menu category.
		/// </summary>
		/// <remarks>
		/// See http://support.microsoft.com/?id=828787 for details.
		/// </remarks>
		public static readonly Guid FindResults = new Guid("{EE938E4B-A05F-41CE-AA85-35B9636AD8C5}");
		/// <summary>
		/// Id of the Find Symbol Results window menu category.
		/// </summary>
		public static readonly Guid ToolId09 = new Guid("{FCED07FC-A915-41FC-921C-1CF036D5098E}");
		/// <summary>
		/// Id of the default menu category.
		/// </summary>
		public static readonly Guid ToolId10 = new Guid("{DAF1E166-7DC0-453A-B77C-511B92EB5704}");
		/// <summary>
		/// Id of the Find Reference results window menu category.
		/// </summary>
		public static readonly Guid FindObjectResults = new Guid("{CCC0BF73-1F10-4D00-8406-F3172A75A6E0}");
		/// <summary>
		/// Id of the Desing menu category.
		/// </summary>
		public static readonly Guid ToolId11 = new Guid("{B40D5583-8019-491C-B9F3-C558019EA512}");
		/// <summary>
		/// Id of the Data menu category.
		/// </summary>
		public static readonly Guid ToolId12 = new Guid("{EDB2F463-F3FA-41F1-A9BF-0B58F27F61B8}");
		/// <summary>
		/// Id of the Recent Files menu category.
		/// </summary>
		public static readonly Guid ToolId13 = new Guid("{5AA2000E-7B79-405B-BDAC-A42D6C52097F}");
		/// <summary>
		/// Id of the Data Selection menu category.
		/// </summary>
		public static readonly Guid ToolId14 = new Guid("{BA220613-7F54-47fd-8AA0-BCAE606AC35D}");
		/// <summary>
		/// Id of the SQL Execute execute drop-down menu category.
		/// </summary>
		public static readonly Guid ExecuteDropDown = new Guid("A2DBEEDC-4E6B-4680-BA12-2D6A597DCC61");
	}
}
