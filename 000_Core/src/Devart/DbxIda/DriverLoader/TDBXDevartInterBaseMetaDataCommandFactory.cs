namespace Devart.DbxIda.DriverLoader
{
  public partial class TDBXDevartInterBaseMetaDataCommandFactory
  {
    /// <summary>The factory's class reference; its unit registers and unregisters the factory through x.</summary>
    public class b : Borland.Delphi.Classes.TClass
    {
      public static readonly b x = new b();

      public b()
      {
        FInstanceTypeHandle = typeof(TDBXDevartInterBaseMetaDataCommandFactory).TypeHandle;
      }
    }
  }
}
