// Stand-in for the DevExpress.Xpf.Core themes of the WPF controls: named themes, a registry of them and an
// inherited attached property that holds an element's theme.
using System;
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.Xpf.Core
{
  public class Theme
  {
    private static readonly Dictionary<string, Theme> themes = new Dictionary<string, Theme>(StringComparer.OrdinalIgnoreCase);

    public static readonly Theme Office2010Silver = Standard("Office2010Silver", "Office 2010 Silver", "Office 2010 Themes");
    public static readonly Theme Office2010Blue = Standard("Office2010Blue", "Office 2010 Blue", "Office 2010 Themes");
    public static readonly Theme Office2010Black = Standard("Office2010Black", "Office 2010 Black", "Office 2010 Themes");
    public static readonly Theme Office2013 = Standard("Office2013", "Office 2013", "Office 2013 Themes");
    public static readonly Theme Office2013LightGray = Standard("Office2013LightGray", "Office 2013 Light Gray", "Office 2013 Themes");
    public static readonly Theme Office2013DarkGray = Standard("Office2013DarkGray", "Office 2013 Dark Gray", "Office 2013 Themes");
    public static readonly Theme Seven = Standard("Seven", "Seven", "Windows Themes");
    public static readonly Theme VS2010 = Standard("VS2010", "Visual Studio 2010", "Visual Studio Themes");
    public static readonly Theme MetropolisLight = Standard("MetropolisLight", "Metropolis Light", "Metropolis Themes");
    public static readonly Theme MetropolisDark = Standard("MetropolisDark", "Metropolis Dark", "Metropolis Themes");
    public static readonly Theme DeepBlue = Standard("DeepBlue", "Deep Blue", "Windows Themes");

    public Theme(string name, string fullName, string category, Uri smallGlyph, Uri largeGlyph)
    {
      Name = name;
      FullName = fullName;
      Category = category;
      SmallGlyph = smallGlyph;
      LargeGlyph = largeGlyph;
    }

    public static Theme Default
    {
      get { return DeepBlue; }
    }

    public static IEnumerable<Theme> Themes
    {
      get { return themes.Values; }
    }

    public string Name { get; private set; }

    public string FullName { get; private set; }

    public string Category { get; private set; }

    public Uri SmallGlyph { get; private set; }

    public Uri LargeGlyph { get; private set; }

    public string AssemblyName { get; set; }

    public static void RegisterTheme(Theme theme)
    {
      if (theme == null)
        throw new ArgumentNullException("theme");
      themes[theme.Name] = theme;
    }

    public static Theme FindTheme(string name)
    {
      Theme theme;
      return name != null && themes.TryGetValue(name, out theme) ? theme : null;
    }

    private static Theme Standard(string name, string fullName, string category)
    {
      Theme theme = new Theme(name, fullName, category, null, null);
      themes[name] = theme;
      return theme;
    }

    public override string ToString()
    {
      return Name;
    }
  }

  public static class ThemeManager
  {
    public static readonly DependencyProperty ThemeNameProperty = DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits));

    public static void SetTheme(DependencyObject element, Theme theme)
    {
      SetThemeName(element, theme == null ? null : theme.Name);
    }

    public static Theme GetTheme(DependencyObject element)
    {
      return Theme.FindTheme(GetThemeName(element));
    }

    public static void SetThemeName(DependencyObject element, string value)
    {
      element.SetValue(ThemeNameProperty, value);
    }

    public static string GetThemeName(DependencyObject element)
    {
      return (string)element.GetValue(ThemeNameProperty);
    }
  }
}
