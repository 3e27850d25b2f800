using System.Drawing;
using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor
{
  /// <summary>
  /// Reads of an editor window's text at a buffer version (022's snippet controller): the version is
  /// the one its snippet session began at (SnippetData), and the offsets are of the text as the
  /// session has followed it since (its own insert, the field edits it tracks), so, as the
  /// versioned MultiReplace, a read holds for that version or a later one (-1: any) and throws
  /// SourceChangedException for a version the text has not reached. Built with 022 only.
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
      if (bufferVersion > host.BufferVersion)
        throw new SourceChangedException();
    }
  }
}
