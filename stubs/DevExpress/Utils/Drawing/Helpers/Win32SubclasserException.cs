// Stand-in for the DevExpress.Utils.Drawing.Helpers Win32SubclasserException switch: whether an error raised while a window's
// messages are subclassed may surface. The controls here subclass no window, so nothing reads it beyond this setting.
namespace DevExpress.Utils.Drawing.Helpers
{
  public static class Win32SubclasserException
  {
    public static bool Allow { get; set; } = true;
  }
}
