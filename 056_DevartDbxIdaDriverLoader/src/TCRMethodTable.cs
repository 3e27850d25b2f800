using System.Runtime.CompilerServices;
using Borland.Data;
using Borland.Vcl;

namespace Devart.DbxIda.DriverLoader
{
	/// <summary>
	/// This class declares no members, so any method table entries come from TManagedMethodTable.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.Loader")]
	public partial class TCRMethodTable : TManagedMethodTable
	{
	}
}
