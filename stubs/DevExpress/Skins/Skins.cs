// Stand-in for the DevExpress.Skins skin registry: named skins whose colours come from the system colours, and the form skin switch;
// the check box and the grid's plus-minus elements get pictures drawn with the system's look (ControlPaint).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.Skins
{
  public interface ISkinProvider
  {
    string SkinName { get; }
  }

  public static class CommonColors
  {
    public const string Control = "Control";
    public const string ControlText = "ControlText";
    public const string Window = "Window";
    public const string WindowText = "WindowText";
    public const string Highlight = "Highlight";
    public const string HighlightText = "HighlightText";
    // Named after the system colours they stand for, which the skin's colours answer by name.
    public const string DisabledText = "GrayText";
    public const string DisabledControl = "Control";
    public const string InfoText = "InfoText";
    public const string Info = "Info";
    public const string HighligthText = "HighlightText";
    public const string Menu = "Menu";
    public const string MenuText = "MenuText";
    public const string HotTrackedColor = "HotTrackedColor";
    public const string Critical = "Critical";
    public const string Warning = "Warning";
    public const string Information = "Information";
    public const string Question = "Question";
  }

  public class SkinColorCollection
  {
    private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase);

    public Color this[string name]
    {
      get
      {
        Color color;
        if (colors.TryGetValue(name, out color))
          return color;
        Color system = Color.FromName(name);
        return system.IsKnownColor ? system : Color.Empty;
      }
      set { colors[name] = value; }
    }

    public Color GetColor(string name)
    {
      return this[name];
    }

    public Color GetColor(string name, Color defaultColor)
    {
      Color color = this[name];
      return color.IsEmpty ? defaultColor : color;
    }
  }

  /// <summary>The colours of a skin element's face: back and fore colour, from the system colours unless set.</summary>
  public class SkinColor
  {
    public Color BackColor { get; set; } = SystemColors.Control;

    public Color ForeColor { get; set; } = SystemColors.ControlText;
  }

  /// <summary>The border colours of a skin element's sides.</summary>
  public class SkinBorder
  {
    public Color Top { get; set; } = SystemColors.ControlDark;

    public Color Left { get; set; } = SystemColors.ControlDark;

    public Color Right { get; set; } = SystemColors.ControlDark;

    public Color Bottom { get; set; } = SystemColors.ControlDark;
  }

  public class SkinElement
  {
    public SkinElement(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }

    public SkinColorCollection Properties { get; } = new SkinColorCollection();

    public SkinColor Color { get; } = new SkinColor();

    public SkinBorder Border { get; } = new SkinBorder();

    /// <summary>The element's picture (none by default: the element is drawn with its colours and border).</summary>
    public SkinImage Image { get; } = new SkinImage();

    /// <summary>How far the element's content keeps from its edges.</summary>
    public SkinPaddingEdges ContentMargins { get; set; } = new SkinPaddingEdges(1);

    /// <summary>The element's default appearance: its colours.</summary>
    public DevExpress.Utils.AppearanceDefault GetAppearanceDefault()
    {
      return new DevExpress.Utils.AppearanceDefault(Color.ForeColor, Color.BackColor);
    }
  }

  /// <summary>A skin's named settings (booleans, numbers): null for a name the skin does not define.</summary>
  public class SkinPropertyCollection
  {
    private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

    public object this[string name]
    {
      get
      {
        object value;
        return values.TryGetValue(name, out value) ? value : null;
      }
      set { values[name] = value; }
    }
  }

  public class Skin
  {
    private readonly Dictionary<string, SkinElement> elements = new Dictionary<string, SkinElement>();
    private readonly SkinColorCollection colors = new SkinColorCollection();

    public Skin(string name)
    {
      Name = name;
    }

    public string Name { get; private set; }

    public SkinColorCollection Colors
    {
      get { return colors; }
    }

    public SkinPropertyCollection Properties { get; } = new SkinPropertyCollection();

    public SkinElement this[string name]
    {
      get
      {
        SkinElement element;
        if (!elements.TryGetValue(name, out element))
          elements[name] = element = new SkinElement(name);
        return element;
      }
    }

    public Color GetSystemColor(Color color)
    {
      return color;
    }
  }

  public static class CommonSkins
  {
    public const string SkinForm = "Form";
    public const string SkinButton = "Button";
    public const string SkinLabelLine = "LabelLine";
    public const string SkinToolTipSeparator = "ToolTipSeparator";

    public static Skin GetSkin(UserLookAndFeel lookAndFeel)
    {
      return SkinManager.GetSkin(lookAndFeel == null ? UserLookAndFeel.Default.ActiveSkinName : lookAndFeel.ActiveSkinName);
    }

    public static Skin GetSkin(ISkinProvider provider)
    {
      return SkinManager.GetSkin(provider == null ? UserLookAndFeel.Default.ActiveSkinName : provider.SkinName);
    }
  }

  /// <summary>The grid controls' skin and the names of its elements and settings.</summary>
  public static class GridSkins
  {
    public const string SkinBorder = "Border";
    public const string SkinGridGroupRow = "GridGroupRow";
    public const string SkinGridLine = "GridLine";
    public const string SkinPlusMinus = "PlusMinus";
    public const string OptShowTreeLine = "ShowTreeLine";
    public const string OptShowHorizontalLines = "ShowHorizontalLines";

    public static Skin GetSkin(UserLookAndFeel lookAndFeel)
    {
      Skin skin = SkinManager.GetSkin((lookAndFeel ?? UserLookAndFeel.Default).ActiveSkinName + "/Grid");
      SkinImage plusMinus = skin[SkinPlusMinus].Image;
      if (plusMinus.Image == null)
      {
        // Frame 0 is a collapsed node's plus, frame 1 an expanded node's minus.
        plusMinus.ImageCount = 2;
        plusMinus.Image = SkinManager.DrawFrames(9, 2, (g, r, i) =>
        {
          g.DrawRectangle(SystemPens.ControlDark, r.X, r.Y, r.Width - 1, r.Height - 1);
          g.DrawLine(SystemPens.ControlText, r.X + 2, r.Y + 4, r.Right - 3, r.Y + 4);
          if (i == 0)
            g.DrawLine(SystemPens.ControlText, r.X + 4, r.Y + 2, r.X + 4, r.Bottom - 3);
        });
      }
      return skin;
    }
  }

  /// <summary>The docking panels' skin and the names of its elements.</summary>
  public static class DockingSkins
  {
    public const string SkinDockWindowBorder = "DockWindowBorder";

    public static Skin GetSkin(UserLookAndFeel lookAndFeel)
    {
      return SkinManager.GetSkin((lookAndFeel ?? UserLookAndFeel.Default).ActiveSkinName + "/Docking");
    }
  }

  /// <summary>The editors' skin and the names of its elements and colours.</summary>
  public static class EditorsSkins
  {
    public const string SkinCheckBox = "CheckBox";
    public const string SkinHyperlinkTextColor = "HyperLinkTextColor";

    public static Skin GetSkin(UserLookAndFeel lookAndFeel)
    {
      Skin skin = SkinManager.GetSkin((lookAndFeel ?? UserLookAndFeel.Default).ActiveSkinName + "/Editors");
      if (skin.Colors[SkinHyperlinkTextColor].IsEmpty)
        skin.Colors[SkinHyperlinkTextColor] = SystemColors.HotTrack;
      SkinImage check = skin[SkinCheckBox].Image;
      if (check.Image == null)
      {
        // The normal, hot, pressed and disabled box: unchecked (frames 0-3), checked (4-7), indeterminate (8-11).
        check.ImageCount = 12;
        check.Image = SkinManager.DrawFrames(13, 12, (g, r, i) =>
        {
          ButtonState state = (i % 4 == 2 ? ButtonState.Pushed : i % 4 == 3 ? ButtonState.Inactive : ButtonState.Normal) | (i >= 4 ? ButtonState.Checked : ButtonState.Normal);
          if (i >= 8)
            ControlPaint.DrawMixedCheckBox(g, r, state);
          else
            ControlPaint.DrawCheckBox(g, r, state);
        });
      }
      return skin;
    }
  }

  /// <summary>The bars' skin and the names of its elements.</summary>
  public static class BarSkins
  {
    public const string SkinStatusBar = "StatusBar";

    public static Skin GetSkin(UserLookAndFeel lookAndFeel)
    {
      return SkinManager.GetSkin((lookAndFeel ?? UserLookAndFeel.Default).ActiveSkinName + "/Bars");
    }
  }

  public static class SkinManager
  {
    private static readonly Dictionary<string, Skin> skins = new Dictionary<string, Skin>();

    /// <summary>A picture of square frames stacked top to bottom, each drawn by draw (graphics, bounds, frame).</summary>
    internal static Bitmap DrawFrames(int size, int count, Action<Graphics, Rectangle, int> draw)
    {
      Bitmap bitmap = new Bitmap(size, size * count);
      using (Graphics g = Graphics.FromImage(bitmap))
        for (int i = 0; i < count; i++)
          draw(g, new Rectangle(0, i * size, size, size), i);
      return bitmap;
    }
    private static bool allowFormSkins;

    public static bool AllowFormSkins
    {
      get { return allowFormSkins; }
    }

    public static void EnableFormSkins()
    {
      allowFormSkins = true;
    }

    public static void DisableFormSkins()
    {
      allowFormSkins = false;
    }

    public static void EnableMdiFormSkins()
    {
    }

    public static Skin GetSkin(string name)
    {
      name = name ?? string.Empty;
      Skin skin;
      if (!skins.TryGetValue(name, out skin))
        skins[name] = skin = new Skin(name);
      return skin;
    }

    public static void RegisterAssembly(System.Reflection.Assembly assembly)
    {
    }
  }
}
