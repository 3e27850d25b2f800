using System;
using Borland.Data;
using Borland.Delphi;

namespace Devart.DbxIda.DriverLoader
{
  /// <summary>
  /// The InterBase driver: made from its driver definition, it names TCRDynalinkDriverLoader as the loader of its
  /// library and sets its product, entry function and client library (the Firebird driver sets its own after it).
  /// </summary>
  public partial class TDBXDevartInterBaseDriver
  {
    public TDBXDevartInterBaseDriver(TDBXDriverDef DBXDriverDef)
      : base(DBXDriverDef, TCRDynalinkDriverLoader.MetaClass.ClassInstance)
    {
      DriverProperties.set_Values("ProductName", "DevartInterBase");
      DriverProperties.set_Values("GetDriverFunc", "getSQLDriverInterBase");
      DriverProperties.set_Values("VendorLib", "gds32.dll");
    }

    public TDBXDevartInterBaseDriver(TDBXDriver Driver, IntPtr DriverHandle, TDBXMethodTable MethodTable)
      : base(Driver, DriverHandle, MethodTable)
    {
    }

    public TDBXDevartInterBaseDriver(TDBXDriverDef DBXDriverDef, TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398 DBXDriverLoader)
      : base(DBXDriverDef, DBXDriverLoader)
    {
    }

    public TDBXDevartInterBaseDriver(TDBXDriverDef DBXDriverDef, TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398 DBXDriverLoader, TDBXProperties DriverProps)
      : base(DBXDriverDef, DBXDriverLoader, DriverProps)
    {
    }

    public TDBXDevartInterBaseDriver()
    {
    }

    [return: TAliasType(typeof(TDBXProperties.__n588e1e90054acabb9c742d7d))]
    protected internal override TDBXProperties.__n588e1e90054acabb9c742d7d GetDriverProperiesClass()
    {
      return TDBXDevartInterBaseProperties.InterBasePropertiesClass.Instance;
    }
  }
}
