// The Data Source window's text (054); it answers its own key, like the others of CommonServicesSR.
namespace Devart.SytaTor
{
  public static partial class CommonServicesSR
  {
    public static string EmptyDataSource
    {
      get { return "EmptyDataSource"; }
    }
  }
}
