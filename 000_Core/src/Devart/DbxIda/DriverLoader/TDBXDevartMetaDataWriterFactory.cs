using Borland.Delphi;

namespace Devart.DbxIda.DriverLoader
{
  public partial class TDBXDevartMetaDataWriterFactory
  {
    /// <summary>The factory's class reference, which its class methods take as Self.</summary>
    public class f : Borland.Delphi.Classes.TClass
    {
      public static readonly f Instance = new f();

      public f()
      {
        FInstanceTypeHandle = typeof(TDBXDevartMetaDataWriterFactory).TypeHandle;
      }
    }
  }
}
