using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Borland.Data;
using Devart.DbxIda.DriverLoader;
using Devart.DbxIda.DriverLoader.Units;
using Microsoft.VisualStudio.Shell.Interop;
using Xunit;

namespace Tests
{
  // 056's driver loader as the dbExpress host calls it: the loader, made through its class reference, loads the
  // driver a definition names; the InterBase metadata reader and writer; 057's visible children of a hierarchy.
  public class DriverLoaderTests
  {
    // A driver of the test's own on the InterBase driver, with its own client library.
    public class OwnIdaDriver : TDBXDevartInterBaseDriver
    {
      public OwnIdaDriver(TDBXDriverDef def) : base(def)
      {
        DriverProperties.set_Values("VendorLib", "libownida.so");
      }
    }

    private static TDBXDriver HostLoads(string driverName)
    {
      var properties = new TDBXProperties();
      properties.set_Values("LibraryName", "dbexpida40.dll");
      var loader = (TDBXDynalinkDriverLoader)TCRDynalinkDriverLoader.MetaClass.ClassInstance.CreateInstance();
      Assert.IsType<TCRDynalinkDriverLoader>(loader);
      return loader.Load(new TDBXDriverDef(driverName, properties, new TDBXContext()));
    }

    [Fact]
    public void LoaderLoadsTheDriverTheHostNames()
    {
      TDBXDriverRegistry.RegisterDriverClass("OwnIda", typeof(OwnIdaDriver));
      var driver = Assert.IsType<OwnIdaDriver>(HostLoads("OwnIda"));
      Assert.IsType<TDBXDevartInterBaseProperties>(driver.DriverProperties);
      Assert.Equal("DevartInterBase", driver.DriverProperties.get_Values("ProductName"));
      Assert.Equal("libownida.so", driver.DriverProperties.get_Values("VendorLib"));
      Assert.Equal("dbexpida40.dll", driver.DriverProperties.get_Values("LibraryName"));
      Assert.Same(TCRDynalinkDriverLoader.MetaClass.ClassInstance, driver.DriverLoaderClass);
    }

    [Fact]
    public void FirebirdDriverIsRegisteredByItsUnitAndUnknownDriversFail()
    {
      RuntimeHelpers.RunClassConstructor(typeof(DBXDevartInterBase).TypeHandle);
      var driver = Assert.IsType<TDBXDevartFirebirdDriver>(HostLoads("DevartFirebird"));
      Assert.IsType<TDBXDevartFirebirdProperties>(driver.DriverProperties);
      Assert.Equal("DevartFirebird", driver.DriverProperties.get_Values("ProductName"));
      Assert.Equal("getSQLDriverFirebird", driver.DriverProperties.get_Values("GetDriverFunc"));
      Assert.Equal("fbclient.dll", driver.DriverProperties.get_Values("VendorLib"));
      Assert.IsType<TDBXDevartInterBaseDriver>(HostLoads("DevartInterBase"));
      Assert.Throws<TDBXError>(() => HostLoads("NoSuchDriver"));
    }

    // The server's rows as a cursor.
    private class Rows : TDBXTable
    {
      private readonly object[][] FRows;
      private int FIndex = -1;

      public Rows(params object[][] rows)
      {
        FRows = rows;
        Columns = rows[0].Select((v, i) => new TDBXValueType("C" + i, TDBXDataTypes.WideStringType, 31)).ToArray();
      }

      public override bool Next()
      {
        if (++FIndex >= FRows.Length)
          return false;
        for (int i = 0; i < FRows[FIndex].Length; i++)
          Set(get_Value(i), FRows[FIndex][i]);
        return true;
      }
    }

    private static void Set(TDBXWritableValue value, object v)
    {
      if (v == null) value.SetNull();
      else if (v is short s) value.AsInt16 = s;
      else if (v is int n) value.AsInt32 = n;
      else if (v is bool b) value.AsBoolean = b;
      else value.AsString = (string)v;
    }

    private class Server : TDBXProviderContext
    {
      public string Version;
      public string LastSql;
      public string[] LastValues;

      public override TDBXTable ExecuteQuery(string sql, string[] names, string[] values)
      {
        LastSql = sql;
        LastValues = values;
        return new Rows(
          new object[] { null, null, "T", "ID", (short)16, 18, (short)0, 1, "  DEFAULT 0", 0, 0, null, (short)0, (short)0 },
          new object[] { null, null, "T", "PRICE", (short)16, 18, (short)-2, 2, null, 1, 0, null, (short)2, (short)0 },
          new object[] { null, null, "T", "NAME", (short)37, 40, (short)0, 3, null, 1, 0, null, (short)0, (short)3 },
          new object[] { null, null, "T", "Q", (short)9, 8, (short)0, 4, null, 1, 0, null, (short)0, (short)0 });
      }

      public override string GetVendorProperty(string name) => name == "ProductVersion" ? Version : "";
    }

    private static List<string> Columns(string version)
    {
      RuntimeHelpers.RunClassConstructor(typeof(DbxDevartInterBaseReadOnlyMetaData).TypeHandle);
      var factory = (TDBXMetaDataCommandFactory)TClassRegistry.GetClassRegistry(TDBXMetaDataCommandFactory.ModuleName)
        .CreateInstance("Devart.DbxIda.DriverLoader.TDBXDevartInterBaseMetaDataCommandFactory");
      var reader = Assert.IsType<TDBXDevartInterbaseMetaDataReader>(factory.CreateMetaDataReader());
      var server = new Server { Version = version };
      reader.Context = server;
      var result = new List<string>();
      TDBXTable columns = reader.FetchColumns(null, null, "T");
      Assert.Contains("RDB$RELATION_FIELDS", server.LastSql);
      Assert.Equal(new[] { null, null, "T" }, server.LastValues);
      while (columns.Next())
        result.Add($"{columns.get_Value(3).AsString} {columns.get_Value(4).AsString} {columns.get_Value(6).AsInt32} " +
          $"{(columns.get_Value(12).IsNull() ? "-" : columns.get_Value(12).AsString)} {columns.get_Value(14).AsString} {columns.get_Value(8).AsString}");
      return result;
    }

    [Fact]
    public void MetaDataReaderNamesTheServersColumnTypes()
    {
      Assert.Equal(new[] { "ID BIGINT 0 18 False 0", "PRICE DECIMAL 2 8 False ", "NAME VARCHAR 0 1 True ", "Q  0 -  " }, Columns("2.5"));
      // InterBase (version 6 and on) has no BIGINT: an unscaled int64 is NUMERIC.
      Assert.Equal("ID NUMERIC 0 8 False 0", Columns("7.1")[0]);
    }

    private class Writer : TDBXDevartInterBaseMetaDataWriter
    {
      public string Sql(int type, int rowDataType, bool unicode, params int[] overrides)
      {
        var row = new TDBXTableRow { Columns = TDBXMetaDataCollectionColumns.CreateColumnsColumns() };
        row.get_Value(5).AsInt32 = 40;
        row.get_Value(12).AsInt32 = rowDataType;
        row.get_Value(14).AsBoolean = unicode;
        var buffer = new StringBuilder();
        MakeSqlDataType(buffer, ((TDBXDevartInterbaseMetaDataReader)FReader).AllDataTypes[type], row, overrides);
        return buffer.ToString();
      }
    }

    [Fact]
    public void MetaDataWriterWritesStringAndBlobTypes()
    {
      var writer = new Writer();
      Assert.Equal("VARCHAR(40) CHARACTER SET UNICODE_FSS", writer.Sql(1, TDBXDataTypes.AnsiStringType, true, -1));
      Assert.Equal("CHAR(10)", writer.Sql(0, TDBXDataTypes.AnsiStringType, false, 10));
      Assert.Equal("VARCHAR", writer.Sql(1, TDBXDataTypes.AnsiStringType, false, 0));
      Assert.Equal("BLOB SUB_TYPE TEXT CHARACTER SET UNICODE_FSS", writer.Sql(11, TDBXDataTypes.WideStringType, true, -1));
      Assert.Equal("BLOB SUB_TYPE 0", writer.Sql(11, TDBXDataTypes.BlobType, true, -1));
    }

    // A hierarchy whose items' first visible child and next visible sibling are given.
    private class Hierarchy : IVsHierarchy
    {
      public Dictionary<uint, int> First = new Dictionary<uint, int>(), Next = new Dictionary<uint, int>();

      public int GetProperty(uint itemid, int propid, out object pvar)
      {
        var map = propid == (int)__VSHPROPID.VSHPROPID_FirstVisibleChild ? First : Next;
        pvar = map.TryGetValue(itemid, out int id) ? (object)id : null;
        return pvar == null ? -2147467259 : 0;
      }

      public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp) => throw new NotImplementedException();
      public int GetSite(out Microsoft.VisualStudio.OLE.Interop.IServiceProvider ppSP) => throw new NotImplementedException();
      public int QueryClose(out int pfCanClose) => throw new NotImplementedException();
      public int Close() => throw new NotImplementedException();
      public int GetGuidProperty(uint itemid, int propid, out Guid pguid) => throw new NotImplementedException();
      public int SetGuidProperty(uint itemid, int propid, ref Guid rguid) => throw new NotImplementedException();
      public int SetProperty(uint itemid, int propid, object var) => throw new NotImplementedException();
      public int GetNestedHierarchy(uint itemid, ref Guid iidHierarchyNested, out IntPtr ppHierarchyNested, out uint pitemidNested) => throw new NotImplementedException();
      public int GetCanonicalName(uint itemid, out string pbstrName) => throw new NotImplementedException();
      public int ParseCanonicalName(string pszName, out uint pitemid) => throw new NotImplementedException();
      public int Unused0() => throw new NotImplementedException();
      public int AdviseHierarchyEvents(IVsHierarchyEvents pEventSink, out uint pdwCookie) => throw new NotImplementedException();
      public int UnadviseHierarchyEvents(uint dwCookie) => throw new NotImplementedException();
      public int Unused1() => throw new NotImplementedException();
      public int Unused2() => throw new NotImplementedException();
      public int Unused3() => throw new NotImplementedException();
      public int Unused4() => throw new NotImplementedException();
    }

    [Fact]
    public void HierarchyItemsListTheVisibleChildren()
    {
      MethodInfo children = typeof(TCRDynalinkDriverLoader).Assembly.GetType("HierarchyItems")
        .GetMethod("GetVisibleChildren", BindingFlags.Static | BindingFlags.NonPublic);
      var hierarchy = new Hierarchy();
      hierarchy.First[1] = 5;
      hierarchy.Next[5] = -3;   // item ids above int.MaxValue come boxed as negative ints
      hierarchy.Next[unchecked((uint)-3)] = -1;   // VSITEMID_NIL ends the list
      Assert.Equal(new uint[] { 5, unchecked((uint)-3) }, (IEnumerable<uint>)children.Invoke(null, new object[] { hierarchy, 1u }));
      Assert.Empty((IEnumerable<uint>)children.Invoke(null, new object[] { hierarchy, 2u }));
    }
  }
}
