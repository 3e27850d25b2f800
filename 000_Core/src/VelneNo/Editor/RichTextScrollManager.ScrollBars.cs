using System.Windows.Forms;

namespace VelneNo.Editor
{
  /// <summary>RichTextScrollManager's scroll bars and fallback extent under the names its callers use through IItemOwner.</summary>
  internal partial class RichTextScrollManager
  {
    RichTextBoxScrollBars IItemOwner.a0a()
    {
      return GetScrollBars();
    }

    int IItemOwner.a0c()
    {
      return GetFallbackExtent();
    }
  }
}
