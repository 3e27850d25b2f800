// Stand-in for the DevExpress.Utils.Internal namespace: 070 EnvShortcutOptionsPage imports it but takes no type from it, so it
// holds one empty class only to exist in the stub assembly.
namespace DevExpress.Utils.Internal
{
  public static class InternalHelper
  {
  }
}
