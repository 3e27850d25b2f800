// Stand-in for the framework's System.Runtime.MemoryFailPoint, compiled into the studio itself
// (a type in source is taken over the imported one): Mono's constructor throws
// NotImplementedException, so every text load, selection copy and find-results fill stopped on
// it. This one checks the request against the memory the system reports available
// (/proc/meminfo's MemAvailable) and reserves nothing.
using System.IO;
using System.Text.RegularExpressions;

namespace System.Runtime
{
  public sealed class MemoryFailPoint : IDisposable
  {
    public MemoryFailPoint(int sizeInMegabytes)
    {
      if (sizeInMegabytes <= 0)
        throw new ArgumentOutOfRangeException("sizeInMegabytes");
      if (!File.Exists("/proc/meminfo"))
        return;
      Match available = Regex.Match(File.ReadAllText("/proc/meminfo"), @"MemAvailable:\s+(\d+) kB");
      if (available.Success && long.Parse(available.Groups[1].Value) / 1024 < sizeInMegabytes)
        throw new InsufficientMemoryException(string.Format("{0} MB of memory requested and not available.", sizeInMegabytes));
    }

    public void Dispose()
    {
    }
  }
}
