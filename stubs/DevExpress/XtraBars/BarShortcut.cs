// Stand-in for the DevExpress XtraBars BarShortcut: a key combination shown beside a bar item.
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
  public class BarShortcut
  {
    public static readonly BarShortcut Empty = new BarShortcut(Keys.None);

    public BarShortcut(Keys key)
    {
      Key = key;
    }

    public BarShortcut(Shortcut shortcut) : this((Keys)shortcut)
    {
    }

    public BarShortcut(Keys key, Keys secondKey) : this(key)
    {
      SecondKey = secondKey;
    }

    public Keys Key { get; private set; }

    public Keys SecondKey { get; private set; }

    public bool IsExist
    {
      get { return Key != Keys.None; }
    }

    public string DisplayString
    {
      get { return ToString(); }
    }

    public override string ToString()
    {
      if (!IsExist)
        return string.Empty;
      string text = new KeysConverter().ConvertToString(Key);
      return SecondKey == Keys.None ? text : text + ", " + new KeysConverter().ConvertToString(SecondKey);
    }
  }
}
