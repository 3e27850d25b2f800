// The dbExpress host's part for the driver loader (056), on stubs/Borland: it starts the drivers' unit, makes the
// loader through its class reference and loads the InterBase and Firebird driver definitions.
//   DriverLoader.exe [Name=Value ...]   (properties of the drivers file's section, given to both definitions)
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Borland.Data;
using Devart.DbxIda.DriverLoader;
using Devart.DbxIda.DriverLoader.Units;

static class Program
{
  static int Main(string[] args)
  {
    // The drivers' unit registers its driver classes when it starts.
    RuntimeHelpers.RunClassConstructor(typeof(DBXDevartInterBase).TypeHandle);
    var loader = (TDBXDynalinkDriverLoader)TCRDynalinkDriverLoader.MetaClass.ClassInstance.CreateInstance();
    Console.WriteLine("loader: " + loader.GetType().FullName);
    foreach (string name in new[] { "DevartInterBase", "DevartFirebird" })
    {
      var properties = new TDBXProperties();
      properties.set_Values("LibraryName", "dbexpida40.dll");
      foreach (string arg in args.Where(a => a.Contains('=')))
        properties.set_Values(arg.Substring(0, arg.IndexOf('=')), arg.Substring(arg.IndexOf('=') + 1));
      TDBXDriver driver = loader.Load(new TDBXDriverDef(name, properties, new TDBXContext()));
      Console.WriteLine($"{name}: {driver.GetType().FullName}, properties {driver.DriverProperties.GetType().Name}");
      foreach (string key in driver.DriverProperties.Names)
        Console.WriteLine($"  {key}={driver.DriverProperties.get_Values(key)}");
      var managed = driver as TDBXDynalinkDriverManaged;
      Console.WriteLine("  loaded by: " + (managed?.DriverLoaderClass == null ? "-" : "the class reference of " + managed.DriverLoaderClass.InstanceType.FullName));
    }
    return 0;
  }
}
