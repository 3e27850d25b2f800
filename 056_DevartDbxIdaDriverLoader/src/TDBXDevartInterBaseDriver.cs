using System.Runtime.CompilerServices;
using Borland.Data;
using Borland.Vcl;

namespace Devart.DbxIda.DriverLoader
{
	/// <summary>
	/// The driver and properties classes share one unit and add no members to their bases.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBase")]
	public partial class TDBXDevartInterBaseDriver : TDBXDynalinkDriverManaged
	{
	}

	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBase")]
	public partial class TDBXDevartInterBaseProperties : TDBXProperties
	{
	}
}
