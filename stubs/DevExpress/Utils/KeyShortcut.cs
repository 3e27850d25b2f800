// Stand-in for DevExpress.Utils.KeyShortcut: a key combination (Keys with modifiers) assigned to
// an editor button or a bar item.
using System.Windows.Forms;

namespace DevExpress.Utils
{
  public class KeyShortcut
  {
    public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);

    public KeyShortcut(Keys key)
    {
      Key = key;
    }

    public Keys Key { get; private set; }

    /// <summary>Whether the shortcut names a key at all.</summary>
    public bool IsExist
    {
      get { return Key != Keys.None; }
    }

    public override string ToString()
    {
      return IsExist ? new KeysConverter().ConvertToString(Key) : string.Empty;
    }
  }
}
