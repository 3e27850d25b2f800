/*
 * Declares Firebird driver and properties types that reuse the InterBase driver and properties
 * classes unchanged, adding no members.
 */
using System.Runtime.CompilerServices;
using Borland.Data;
using Borland.Vcl;

namespace Devart.DbxIda.DriverLoader
{
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBase")]
	public class TDBXDevartFirebirdDriver : TDBXDevartInterBaseDriver
	{
	}

	/// <summary>
	/// Carries the same unit name as the driver class above.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBase")]
	public class TDBXDevartFirebirdProperties : TDBXDevartInterBaseProperties
	{
	}
}
