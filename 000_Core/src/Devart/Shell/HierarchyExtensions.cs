using System.Threading;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>What is done with a hierarchy through its interface.</summary>
  public static class HierarchyExtensions
  {
    /// <summary>
    /// Waits until a refresh of the hierarchy that is running (its nodes loaded in the background)
    /// has ended, so that what it loads is read whole; on the UI thread the messages that the
    /// refresh sends on its way are handled meanwhile.
    /// </summary>
    public static void Synchronize(this IHierarchy hierarchy)
    {
      while (hierarchy.IsRefreshing)
      {
        if (Application.MessageLoop)
          Application.DoEvents();
        Thread.Sleep(10);
      }
    }
  }
}
