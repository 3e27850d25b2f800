/*
 * Declares a metadata command factory and an InterBase metadata reader; both are empty subclasses,
 * so all behavior comes from their base classes.
 */
using System.Runtime.CompilerServices;
using Borland.Data;

namespace Devart.DbxIda.DriverLoader
{
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DbxDevartInterBaseReadOnlyMetaData")]
	public class TDBXDevartInterBaseMetaDataCommandFactory : TDBXMetaDataCommandFactory
	{
	}

	/// <summary>
	/// Its unit name differs from the factory's and matches the custom reader base it extends.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaDataReader")]
	public class TDBXDevartInterbaseMetaDataReader : TDBXDevartInterBaseCustomMetaDataReader
	{
	}
}
