using System;

namespace Devart.DbxIda.DriverLoader
{
  public partial class TCRMethodTable
  {
    public TCRMethodTable(IntPtr LibraryHandle) : base(LibraryHandle)
    {
    }

    public partial class MetaClass
    {
      /// <summary>The method table's own class reference (the base's stays the base table's).</summary>
      public static new MetaClass ClassInstance;
    }
  }
}
