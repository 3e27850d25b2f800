using System.Runtime.CompilerServices;

namespace Devart.DbxIda.DriverLoader
{
	/// <summary>
	/// The loader shares the Loader unit with TCRMethodTable and adds nothing to its base.
	/// </summary>
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.Loader")]
	public partial class TCRDynalinkDriverLoader : Borland.Data.TDBXDynalinkDriverLoader
	{
	}
}
