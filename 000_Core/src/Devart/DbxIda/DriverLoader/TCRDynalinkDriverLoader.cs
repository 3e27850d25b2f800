namespace Devart.DbxIda.DriverLoader
{
  public partial class TCRDynalinkDriverLoader
  {
    public partial class MetaClass
    {
      /// <summary>The loader's own class reference (the base's stays the base loader's).</summary>
      public static new MetaClass ClassInstance;
    }
  }
}
