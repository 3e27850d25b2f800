using System.Drawing;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor
{
  /// <summary>
  /// Reads of an editor window's text at a buffer version (022's snippet controller): as the
  /// versioned MultiReplace, they hold for the version given (-1: any) and throw
  /// SourceChangedException when the text has changed since. Built with 022 only.
  /// </summary>
  public static class ZalbeLiaWindowHostExtensions
  {
    public static Point OffsetToLineColumn(this IZalbeLiaWindowHost host, int offset, int bufferVersion)
    {
      CheckVersion(host, bufferVersion);
      return host.OffsetToLineColumn(offset);
    }

    public static string GetTextInRange(this IZalbeLiaWindowHost host, Point startPoint, Point endPoint, int bufferVersion)
    {
      CheckVersion(host, bufferVersion);
      return host.GetTextInRange(startPoint, endPoint);
    }

    private static void CheckVersion(IZalbeLiaWindowHost host, int bufferVersion)
    {
      if (bufferVersion != -1 && bufferVersion != host.BufferVersion)
        throw new SourceChangedException();
    }
  }
}
