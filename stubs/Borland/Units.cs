// Stand-in for the dbExpress framework's units (Borland.Data.Units): the unit classes whose initialization the driver
// loader's units run first, and DBXPlatform's helpers.
namespace Borland.Data.Units
{
  public sealed class DBXCommon { }
  public sealed class DBXCommonTable { }
  public sealed class DBXMetaDataReader { }
  public sealed class DBXMetaDataWriter { }
  public sealed class DBXMetaDataNames { }
  public sealed class DBXMetaDataWriterFactory { }
  public sealed class DBXMetaDataCommandFactory { }
  public sealed class DBXClassRegistry { }
  public sealed class DBXDynalink { }
  public sealed class DBXDynalinkManaged { }

  public sealed class DBXPlatform
  {
    public static void FreeObjectArray(object[] objects)
    {
      if (objects == null)
        return;
      for (int i = 0; i < objects.Length; i++)
      {
        (objects[i] as System.IDisposable)?.Dispose();
        objects[i] = null;
      }
    }

    public static string C_Conditional(bool condition, string whenTrue, string whenFalse) => condition ? whenTrue : whenFalse;

    public static bool StringStartsWith(string text, string prefix) =>
      text != null && prefix != null && text.StartsWith(prefix, System.StringComparison.Ordinal);
  }
}
