/*
 * Declares a metadata writer factory and a two-level InterBase writer chain: the concrete writer
 * derives from the custom writer, which derives from the Borland base writer.
 */
using System.Runtime.CompilerServices;
using Borland.Delphi;

namespace Devart.DbxIda.DriverLoader
{
	/// <summary>
	/// Derives only from object, unlike the other types here.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DbxDevartInterBaseMetaData")]
	public class TDBXDevartMetaDataWriterFactory
	{
	}

	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBaseMetaDataWriter")]
	public class TDBXDevartInterBaseMetaDataWriter : TDBXDevartInterBaseCustomMetaDataWriter
	{
	}

	/// <summary>
	/// The base type is fully qualified because this file does not import Borland.Data.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.DBXDevartInterBaseMetaDataWriter")]
	public class TDBXDevartInterBaseCustomMetaDataWriter : Borland.Data.TDBXBaseMetaDataWriter
	{
	}
}
