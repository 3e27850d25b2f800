using System.IO;
using System.Reflection;

namespace Devart.Shell.Common.Utils
{
  /// <summary>
  /// An assembly with what its resource lookups need: its folder, its name, the revision of its version (-1 when
  /// none is set) and its manifest resources.
  /// </summary>
  public class ExtendedAssemblyInfo
  {
    public ExtendedAssemblyInfo(Assembly assembly)
    {
      Assembly = assembly;
    }

    public Assembly Assembly { get; }

    public string Directory => Path.GetDirectoryName(Assembly.Location);

    public string RealName => Assembly.GetName().Name;

    public int Revision => Assembly.GetName().Version.Revision;

    public Stream GetResourceStream(string resourceName) => AssemblyUtils.FindResource(Assembly, resourceName);
  }
}
