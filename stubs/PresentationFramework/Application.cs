// Stand-in for System.Windows.Application: a process has no WPF application under Mono, so Current
// is null and the Visual Studio SDK takes the UI thread that its host names.
using System.Windows.Threading;

namespace System.Windows
{
  public class Application : DispatcherObject
  {
    public static Application Current
    {
      get { return null; }
    }
  }
}
