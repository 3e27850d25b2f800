// Stand-in for the dbExpress framework's driver layer (Borland.Data): driver definitions and properties, the driver
// registry, the dynalink driver loader and managed driver, method tables, and the class registry of named classes.
using System;
using System.Collections.Generic;
using System.Reflection;
using Borland.Delphi;
using Borland.Delphi.Classes;

namespace Borland.Data
{
  public class TDBXError : Exception
  {
    public TDBXError(string message) : base(message) { }
  }

  public delegate int DBXTraceCallback(IntPtr handle, int traceFlag, string message);

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class TDBXTimeAttribute : Attribute { }

  [AttributeUsage(AttributeTargets.Parameter)]
  public sealed class TDBXDateAttribute : Attribute { }

  /// <summary>The context a host gives its drivers and connections.</summary>
  public class TDBXContext
  {
  }

  /// <summary>Named string values of a driver or connection; names compare without case.</summary>
  public class TDBXProperties
  {
    private readonly Dictionary<string, string> FValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public TDBXProperties() { }

    public TDBXProperties(TDBXContext DBXContext) { Context = DBXContext; }

    public TDBXContext Context { get; }

    public string get_Values(string name) => FValues.TryGetValue(name, out string value) ? value : "";

    public void set_Values(string name, string value) => FValues[name] = value;

    public IEnumerable<string> Names => FValues.Keys;

    /// <summary>The properties' class reference; its virtual constructors make the class's instances.</summary>
    public class __n588e1e90054acabb9c742d7d : TClass
    {
      public static __n588e1e90054acabb9c742d7d __nb235c1e93c71e7796b98d39c = new __n588e1e90054acabb9c742d7d();

      public __n588e1e90054acabb9c742d7d() { FInstanceTypeHandle = typeof(TDBXProperties).TypeHandle; }

      public virtual object __n44d8890f883820620ec58307(TDBXContext DBXContext) => new TDBXProperties(DBXContext);

      public virtual object __n44d8890f883820620ec58307() => new TDBXProperties();
    }
  }

  /// <summary>What a host knows of a driver before it loads it: its name, its properties (the drivers file's section) and its context.</summary>
  public class TDBXDriverDef
  {
    public TDBXDriverDef(string driverName, TDBXProperties driverProperties, TDBXContext dbxContext)
    {
      DriverName = driverName;
      DriverProperties = driverProperties;
      DBXContext = dbxContext;
    }

    public string DriverName { get; }
    public TDBXProperties DriverProperties { get; }
    public TDBXContext DBXContext { get; }
  }

  public class TDBXDriver
  {
    public string DriverName { get; protected set; }
    public TDBXProperties DriverProperties { get; protected set; }
    public TDBXContext DBXContext { get; protected set; }
  }

  /// <summary>The driver classes by driver name, which units register on their initialization.</summary>
  public static class TDBXDriverRegistry
  {
    private static readonly Dictionary<string, Type> DriverClasses = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

    public static void RegisterDriverClass(string driverName, Type driverClass)
    {
      lock (DriverClasses)
        DriverClasses[driverName] = driverClass;
    }

    public static void UnregisterDriverClass(string driverName)
    {
      lock (DriverClasses)
        DriverClasses.Remove(driverName);
    }

    public static Type GetDriverClass(string driverName)
    {
      lock (DriverClasses)
        if (driverName != null && DriverClasses.TryGetValue(driverName, out Type driverClass))
          return driverClass;
      throw new TDBXError("Unknown driver: " + driverName);
    }
  }

  /// <summary>The table of a driver library's entry points.</summary>
  public class TDBXMethodTable
  {
  }

  public class TManagedMethodTable : TDBXMethodTable
  {
    public TManagedMethodTable(IntPtr LibraryHandle) { this.LibraryHandle = LibraryHandle; }

    public IntPtr LibraryHandle { get; }

    public class ClassHelper : TClass
    {
      public static ClassHelper ClassInstance = new ClassHelper();

      public ClassHelper() { FInstanceTypeHandle = typeof(TManagedMethodTable).TypeHandle; }

      public virtual object CreateInstance(IntPtr LibraryHandle) => Create(LibraryHandle);
    }
  }

  /// <summary>Loads the driver that a driver definition names: the class registered under its name, made from the definition.</summary>
  public class TDBXDynalinkDriverCommonLoader
  {
    public class __ne69360483d052a550e2ed398 : TClass
    {
      public static __ne69360483d052a550e2ed398 __nb235c1e93c71e7796b98d39c = new __ne69360483d052a550e2ed398();

      public __ne69360483d052a550e2ed398() { FInstanceTypeHandle = typeof(TDBXDynalinkDriverCommonLoader).TypeHandle; }
    }

    public virtual TDBXDriver Load(TDBXDriverDef DriverDef)
    {
      Type driverClass = TDBXDriverRegistry.GetDriverClass(DriverDef.DriverName);
      ConstructorInfo create = driverClass.GetConstructor(new[] { typeof(TDBXDriverDef) });
      if (create == null || !typeof(TDBXDriver).IsAssignableFrom(driverClass))
        throw new TDBXError("Driver class " + driverClass.FullName + " cannot be made from a driver definition");
      try
      {
        return (TDBXDriver)create.Invoke(new object[] { DriverDef });
      }
      catch (TargetInvocationException e) when (e.InnerException != null)
      {
        throw e.InnerException;
      }
    }
  }

  public class TDBXDynalinkDriverLoader : TDBXDynalinkDriverCommonLoader
  {
    public class ClassHelper : __ne69360483d052a550e2ed398
    {
      public static ClassHelper ClassInstance = new ClassHelper();

      public ClassHelper()
      {
        FInstanceTypeHandle = typeof(TDBXDynalinkDriverLoader).TypeHandle;
        FClassParent = __nb235c1e93c71e7796b98d39c;
      }

      public virtual object CreateInstance() => Create();
    }
  }

  /// <summary>
  /// A driver whose calls go to a driver library: its properties (of the class the driver names, the definition's
  /// values first) and the loader class that loads its library.
  /// </summary>
  public class TDBXDynalinkDriverManaged : TDBXDriver
  {
    public TDBXDynalinkDriverManaged() { }

    public TDBXDynalinkDriverManaged(TDBXDriverDef DBXDriverDef) : this(DBXDriverDef, null, null) { }

    public TDBXDynalinkDriverManaged(TDBXDriverDef DBXDriverDef, TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398 DBXDriverLoader)
      : this(DBXDriverDef, DBXDriverLoader, null) { }

    public TDBXDynalinkDriverManaged(TDBXDriverDef DBXDriverDef, TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398 DBXDriverLoader, TDBXProperties DriverProps)
    {
      DriverName = DBXDriverDef.DriverName;
      DBXContext = DBXDriverDef.DBXContext;
      DriverLoaderClass = DBXDriverLoader;
      DriverProperties = DriverProps ?? (TDBXProperties)GetDriverProperiesClass().__n44d8890f883820620ec58307(DBXContext);
      if (DBXDriverDef.DriverProperties != null)
        foreach (string name in DBXDriverDef.DriverProperties.Names)
          DriverProperties.set_Values(name, DBXDriverDef.DriverProperties.get_Values(name));
    }

    /// <summary>A driver over a loaded library: the given driver's name and properties, the library's driver handle and entry points.</summary>
    public TDBXDynalinkDriverManaged(TDBXDriver Driver, IntPtr DriverHandle, TDBXMethodTable MethodTable)
    {
      DriverName = Driver.DriverName;
      DriverProperties = Driver.DriverProperties;
      DBXContext = Driver.DBXContext;
      DriverLoaderClass = (Driver as TDBXDynalinkDriverManaged)?.DriverLoaderClass;
      this.DriverHandle = DriverHandle;
      this.MethodTable = MethodTable;
    }

    public TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398 DriverLoaderClass { get; }
    public IntPtr DriverHandle { get; }
    public TDBXMethodTable MethodTable { get; }

    [return: TAliasType(typeof(TDBXProperties.__n588e1e90054acabb9c742d7d))]
    protected internal virtual TDBXProperties.__n588e1e90054acabb9c742d7d GetDriverProperiesClass() =>
      TDBXProperties.__n588e1e90054acabb9c742d7d.__nb235c1e93c71e7796b98d39c;
  }

  /// <summary>Classes registered under a name (the metadata command factories and writers), to be made by that name.</summary>
  public class TClassRegistry
  {
    private static readonly TClassRegistry Registry = new TClassRegistry();
    private readonly Dictionary<string, __na21253d601aa31a4612b438b> FClasses = new Dictionary<string, __na21253d601aa31a4612b438b>(StringComparer.OrdinalIgnoreCase);

    public class __nd738657ddda47c50eba47c5e : TClass
    {
      public static __nd738657ddda47c50eba47c5e __nb235c1e93c71e7796b98d39c = new __nd738657ddda47c50eba47c5e();

      public __nd738657ddda47c50eba47c5e() { FInstanceTypeHandle = typeof(TClassRegistry).TypeHandle; }
    }

    public static TClassRegistry GetClassRegistry(__nd738657ddda47c50eba47c5e Self) => Registry;

    public static TClassRegistry GetClassRegistry(string moduleName) => Registry;

    public void RegisterClass(string name, __na21253d601aa31a4612b438b objectClass, Assembly assembly)
    {
      lock (FClasses)
      {
        if (FClasses.ContainsKey(name))
          throw new TDBXError("Class already registered: " + name);
        FClasses[name] = objectClass;
      }
    }

    public void UnregisterClass(string name)
    {
      lock (FClasses)
        FClasses.Remove(name);
    }

    public object CreateInstance(string name)
    {
      __na21253d601aa31a4612b438b objectClass;
      lock (FClasses)
        if (!FClasses.TryGetValue(name, out objectClass))
          throw new TDBXError("Class not registered: " + name);
      return objectClass.Create();
    }
  }
}
