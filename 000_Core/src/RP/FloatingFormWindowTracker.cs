using Devart.Shell;

namespace RP
{
  /// <summary>
  /// The active window tracker of floating forms; the accessors of ActiveWindowTracker under the
  /// names the forms call.
  /// </summary>
  internal class FloatingFormWindowTracker : ActiveWindowTracker
  {
    public IWindow IXO()
    {
      return ActiveWindow_GetValue();
    }

    public void KX1(IWindow value)
    {
      ActiveWindow_SetValue(value);
    }

    public void EXv()
    {
      UpdateWindowsMenu();
    }
  }
}
