using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using Devart.Shell.Common;
using Microsoft.Win32;

namespace Devart.Shell
{
  /// <summary>
  /// Copies, loads and saves the two style tables (light and dark theme) of the text option
  /// group beside its plain options. Each element is stored as one line, "name", fore colour,
  /// back colour, font style, font name and size separated by tabs, in a multi-string value per
  /// theme (element names differ only in case, so they can't be registry names). Stored elements
  /// are applied over the defaults; names the tables don't hold are ignored.
  /// </summary>
  internal sealed class EditorStylesAggregate
  {
    private readonly TextOptionGroup owner;

    public EditorStylesAggregate(TextOptionGroup owner)
    {
      this.owner = owner;
    }

    private static string ThemeName(bool dark)
    {
      return dark ? "Dark" : "Light";
    }

    public void CopyTo(IOptionGroup optionGroup)
    {
      TextOptionGroup target = optionGroup as TextOptionGroup;
      if (target == null)
        return;
      foreach (bool dark in new bool[] { false, true })
      {
        IDictionary<string, ColoredElement> source = owner.GetStyles(dark);
        IDictionary<string, ColoredElement> destination = target.GetStyles(dark);
        // A clone made by MemberwiseClone holds the same tables; there is nothing to copy.
        if (ReferenceEquals(source, destination))
          continue;
        destination.Clear();
        foreach (KeyValuePair<string, ColoredElement> item in source)
          destination[item.Key] = (ColoredElement)item.Value.Clone();
      }
    }

    public void Load(RegistryKey key)
    {
      foreach (bool dark in new bool[] { false, true })
      {
        string[] lines = key.GetValue(owner.StylesOptionName + ThemeName(dark)) as string[];
        if (lines != null)
          Apply(dark, lines);
      }
    }

    public void Load(IObjectStorage storage)
    {
      storage.OpenSubNode(owner.StylesOptionName, false);
      try
      {
        foreach (bool dark in new bool[] { false, true })
        {
          string text = storage[ThemeName(dark)] as string;
          if (text != null)
            Apply(dark, text.Split('\n'));
        }
      }
      finally
      {
        storage.CloseSubNode();
      }
    }

    public void Save(RegistryKey key)
    {
      foreach (bool dark in new bool[] { false, true })
        key.SetValue(owner.StylesOptionName + ThemeName(dark), ToLines(dark), RegistryValueKind.MultiString);
    }

    public void Save(XmlWriter xmlOut)
    {
      xmlOut.WriteStartElement(owner.StylesOptionName);
      foreach (bool dark in new bool[] { false, true })
        xmlOut.WriteElementString(ThemeName(dark), string.Join("\n", ToLines(dark)));
      xmlOut.WriteEndElement();
    }

    private string[] ToLines(bool dark)
    {
      List<string> lines = new List<string>();
      foreach (KeyValuePair<string, ColoredElement> item in owner.GetStyles(dark))
      {
        TextElement text = item.Value as TextElement;
        lines.Add(string.Join("\t", new string[] {
          item.Key, ToText(item.Value.ForeColor), ToText(item.Value.BackColor),
          text != null ? ((int)text.FontStyle).ToString(CultureInfo.InvariantCulture) : string.Empty,
          text != null ? text.FontName : string.Empty,
          text != null ? text.FontSize.ToString(CultureInfo.InvariantCulture) : string.Empty }));
      }
      return lines.ToArray();
    }

    private void Apply(bool dark, string[] lines)
    {
      IDictionary<string, ColoredElement> styles = owner.GetStyles(dark);
      foreach (string line in lines)
      {
        string[] fields = line.Split('\t');
        ColoredElement element;
        if (fields.Length < 6 || !styles.TryGetValue(fields[0], out element))
          continue;
        element.ForeColor = FromText(fields[1]);
        element.BackColor = FromText(fields[2]);
        TextElement text = element as TextElement;
        if (text == null || fields[3].Length == 0)
          continue;
        text.FontStyle = (FontStyle)int.Parse(fields[3], CultureInfo.InvariantCulture);
        text.FontName = fields[4];
        text.FontSize = float.Parse(fields[5], CultureInfo.InvariantCulture);
      }
    }

    /// <summary>
    /// Color.Empty (keep the colour of the text below) is stored as an empty field; Color.Transparent,
    /// which the editors compare against, is read back from its ARGB (alpha 0) as itself.
    /// </summary>
    private static string ToText(Color color)
    {
      return color.IsEmpty ? string.Empty : color.ToArgb().ToString(CultureInfo.InvariantCulture);
    }

    private static Color FromText(string text)
    {
      Color color = text.Length == 0 ? Color.Empty : Color.FromArgb(int.Parse(text, CultureInfo.InvariantCulture));
      return color.A == 0 && !color.IsEmpty ? Color.Transparent : color;
    }
  }
}
