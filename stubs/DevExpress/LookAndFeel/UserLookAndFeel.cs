// Stand-in for the DevExpress.LookAndFeel UserLookAndFeel: the chosen paint style and skin name; a change is announced to its listeners.
using System;
using System.Windows.Forms;

namespace DevExpress.LookAndFeel
{
  public enum LookAndFeelStyle
  {
    Flat,
    UltraFlat,
    Style3D,
    Office2003,
    Skin
  }

  public enum ActiveLookAndFeelStyle
  {
    Flat,
    UltraFlat,
    Style3D,
    Office2003,
    WindowsXP,
    Skin
  }

  public class UserLookAndFeel : DevExpress.Skins.ISkinProvider
  {
    private static UserLookAndFeel defaultLookAndFeel;
    private LookAndFeelStyle style = LookAndFeelStyle.Skin;
    private string skinName = "DevExpress Style";
    private bool useDefaultLookAndFeel = true;
    private bool useWindowsXPTheme;

    public event EventHandler StyleChanged;

    public UserLookAndFeel(object owner)
    {
      Owner = owner;
    }

    /// <summary>The look and feel in effect: the stand-in's look and feel inherits from no parent.</summary>
    public UserLookAndFeel ActiveLookAndFeel
    {
      get { return this; }
    }

    public static UserLookAndFeel Default
    {
      get { return defaultLookAndFeel ?? (defaultLookAndFeel = new UserLookAndFeel(null)); }
    }

    public object Owner { get; private set; }

    public bool UseDefaultLookAndFeel
    {
      get { return useDefaultLookAndFeel; }
      set
      {
        useDefaultLookAndFeel = value;
        OnStyleChanged();
      }
    }

    private UserLookAndFeel Active
    {
      get { return useDefaultLookAndFeel && this != Default ? Default : this; }
    }

    public LookAndFeelStyle Style
    {
      get { return style; }
      set
      {
        style = value;
        OnStyleChanged();
      }
    }

    public string SkinName
    {
      get { return skinName; }
      set
      {
        skinName = value;
        OnStyleChanged();
      }
    }

    public bool UseWindowsXPTheme
    {
      get { return useWindowsXPTheme; }
      set
      {
        useWindowsXPTheme = value;
        OnStyleChanged();
      }
    }

    /// <summary>The style in force: the skin, else the Windows XP theme where it is on, else the style set.</summary>
    public ActiveLookAndFeelStyle ActiveStyle
    {
      get
      {
        UserLookAndFeel active = Active;
        if (active.style == LookAndFeelStyle.Skin)
          return ActiveLookAndFeelStyle.Skin;
        if (active.useWindowsXPTheme)
          return ActiveLookAndFeelStyle.WindowsXP;
        return (ActiveLookAndFeelStyle)Enum.Parse(typeof(ActiveLookAndFeelStyle), active.style.ToString());
      }
    }

    public string ActiveSkinName
    {
      get { return Active.skinName; }
    }

    public void SetSkinStyle(string name)
    {
      style = LookAndFeelStyle.Skin;
      skinName = name;
      useDefaultLookAndFeel = false;
      OnStyleChanged();
    }

    public void SetStyle(LookAndFeelStyle value, bool windowsXPTheme, bool useDefault)
    {
      style = value;
      useWindowsXPTheme = windowsXPTheme;
      useDefaultLookAndFeel = useDefault;
      OnStyleChanged();
    }

    public void SetDefaultStyle()
    {
      useDefaultLookAndFeel = true;
      OnStyleChanged();
    }

    public void Assign(UserLookAndFeel source)
    {
      style = source.style;
      skinName = source.skinName;
      useDefaultLookAndFeel = source.useDefaultLookAndFeel;
      useWindowsXPTheme = source.useWindowsXPTheme;
      OnStyleChanged();
    }

    protected internal void OnStyleChanged()
    {
      if (StyleChanged != null)
        StyleChanged(this, EventArgs.Empty);
      Control control = Owner as Control;
      if (control != null)
        control.Invalidate(true);
    }
  }

  public class DefaultLookAndFeel : System.ComponentModel.Component
  {
    public UserLookAndFeel LookAndFeel
    {
      get { return UserLookAndFeel.Default; }
    }
  }

  public static class LookAndFeelHelper
  {
    /// <summary>A system colour under a look and feel: the stand-in draws with no skins, so the system colour itself.</summary>
    public static System.Drawing.Color GetSystemColor(UserLookAndFeel lookAndFeel, System.Drawing.Color color)
    {
      return color;
    }

    /// <summary>The colours of a found text inside a cell: the stand-in draws with no skins, so the system's selection colours.</summary>
    public static DevExpress.Utils.AppearanceDefault GetHighlightSearchAppearance(UserLookAndFeel lookAndFeel, bool focused)
    {
      return new DevExpress.Utils.AppearanceDefault(System.Drawing.SystemColors.HighlightText, System.Drawing.SystemColors.Highlight);
    }

    /// <summary>Tells the listeners of the default look and feel that it changed, so that they repaint.</summary>
    public static void ForceDefaultLookAndFeelChanged()
    {
      UserLookAndFeel.Default.OnStyleChanged();
      foreach (Form form in Application.OpenForms)
        form.Invalidate(true);
    }
  }
}
