namespace Devart.SytaTor
{
  internal static partial class SR
  {
    /// <summary>The object search's status while its query runs.</summary>
    public static string FindObjectForm_SearchStated
    {
      get { return "FindObjectForm_SearchStated"; }
    }
  }
}
