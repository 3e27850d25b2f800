/*
 * Declares the custom InterBase metadata reader base and a type filter cursor built on the
 * metadata table class, neither with members of its own.
 */
using System.Runtime.CompilerServices;
using Borland.Delphi;
using Borland.Data;

namespace Devart.DbxIda.DriverLoader
{
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaDataReader")]
	public class TDBXDevartInterBaseCustomMetaDataReader : TDBXBaseMetaDataReader
	{
	}

	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaDataReader")]
	public class TDBXDevartInterbaseTypeFilterCursor : TDBXCustomMetaDataTable
	{
		/// <summary>
		/// Empty public nested type, reached as TDBXDevartInterbaseTypeFilterCursor.Tibase_const.
		/// </summary>
		public class Tibase_const
		{
		}
	}
}
