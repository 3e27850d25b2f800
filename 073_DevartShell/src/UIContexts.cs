/*
 * A UI context name for text, as a shared string constant.
 */
namespace Devart.Shell {
  internal static partial class UIContexts {
    public const string Text = "Text";
  }
}
