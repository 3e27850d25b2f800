using System.Runtime.CompilerServices;
using Borland.Data;

namespace Devart.DbxIda.DriverLoader.Units
{
  /// <summary>The unit of the InterBase and Firebird drivers: its initialization registers them under their driver names.</summary>
  public sealed class DBXDevartInterBase
  {
    static DBXDevartInterBase()
    {
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXDynalinkManaged).TypeHandle);
      RuntimeHelpers.RunClassConstructor(typeof(Loader).TypeHandle);
      DBXDevartInterBase.Initialization();
    }

    public static void Initialization()
    {
      TDBXDriverRegistry.RegisterDriverClass("DevartInterBase", typeof(TDBXDevartInterBaseDriver));
      TDBXDriverRegistry.RegisterDriverClass("DevartFirebird", typeof(TDBXDevartFirebirdDriver));
    }
  }
}
