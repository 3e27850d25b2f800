using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>The main window's status bar: its text, caret position, progress and animation.</summary>
  [Guid("9D2EB7D4-7C03-4B73-B156-530332800671")]
  public interface IStatusBarService : IService
  {
    /// <summary>The animated picture shown while a background operation runs; null for none.</summary>
    Bitmap Animation { get; set; }

    void SetText(string text);

    /// <summary>Sets the text, highlighted when <paramref name="highLight"/> is set.</summary>
    void SetText(string text, bool highLight);

    void SetLineColumnChar(int line, int column, int character);

    void Progress(bool inProgress, string label, int complete, int total);

    void Clear();
  }
}
