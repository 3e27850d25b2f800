using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
  /// <summary>The layouts that the studio's document-like dialogs keep between runs.</summary>
  public static class DocumentWindowLayouts
  {
    /// <summary>Position and size are kept (as 044's database action dialog sets them).</summary>
    public const LayoutInfo Standard = LayoutInfo.SavePosition | LayoutInfo.SaveSize;
  }
}
