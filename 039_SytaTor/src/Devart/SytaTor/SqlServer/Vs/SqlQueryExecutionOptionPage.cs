/*
 * A dialog page whose behaviour comes wholly from its base class and attributes.
 */
namespace Devart.SytaTor.SqlServer.Vs {
	using System;
	using System.Windows.Forms;
	using Devart.Shell.OptionPages;
	using Devart.Shell.Utils;
	using Devart.Shell;
	using Devart.Shell.Controls;

	/// <summary>
	/// The control is named by a GUID string and "QueryExecutionGeneral", not by a type.
	/// </summary>
	[
	OptionsPageControlAttribute("EE080012-CD49-43C9-8C94-A8FAFAA1525E", "QueryExecutionGeneral"),
	System.Runtime.InteropServices.Guid("A08E9C32-5990-4326-9129-3BC9F01D8CF9")
	]
	public class SqlQueryExecutionOptionPage : VsDialogPage {
		public SqlQueryExecutionOptionPage()
			: base() {
		}
	}
}
