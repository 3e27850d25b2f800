using System;
using System.Collections.Generic;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.Diagram.Theme
{
  /// <summary>
  /// A diagram's theme (no file held it; written from 004's DiagramThemeApplier and the diagrams that register it as
  /// their IDiagramTheme): the diagram's own colours and its elements' themes by name, all taken again from the visual
  /// style on Update. 005's DiagramThemeBase (QueryProfiler.Controls, not in) is the same under other names.
  /// </summary>
  public abstract class ThemeApplier : IDiagramTheme, IDisposable
  {
    private readonly Dictionary<string, IThemeElement> elements = new Dictionary<string, IThemeElement>();

    protected ThemeApplier(IVisualStyleService visualStyleService)
    {
      Font = VisualStyleConstants.FontUI;
    }

    public Font Font { get; protected set; }
    public Color BackColor { get; protected set; }
    public Color ForeColor { get; protected set; }
    public Color GridColor { get; protected set; }
    public Color SelectionBackColor { get; protected set; }
    public Color SelectionBorderColor { get; protected set; }
    public float SelectionBorderWidth { get; protected set; }
    public Color ShadowColor { get; protected set; }

    public void AddTheme(string name, IThemeElement element)
    {
      elements.Add(name, element);
    }

    /// <summary>The element registered under the name, or null.</summary>
    public IThemeElement GetElement(string name)
    {
      IThemeElement element;
      return elements.TryGetValue(name, out element) ? element : null;
    }

    public IThemeElement GetElement(Type type)
    {
      return GetElement(type.Name);
    }

    public virtual void Update(IVisualStyleService style)
    {
      BackColor = style.GetColor(SkinColors.DiagramBackground);
      ForeColor = style.GetColor(SkinColors.DiagramText);
      GridColor = style.IsDark ? Color.FromArgb(90, 90, 90) : style.GetColor(SkinColors.DiagramFrame);
      SelectionBorderColor = style.GetColor(SkinColors.DiagramHighLight);
      SelectionBackColor = Color.FromArgb(100, SelectionBorderColor);
      ShadowColor = Color.FromArgb(100, GridColor);
      SelectionBorderWidth = 1f;
      foreach (IThemeElement element in elements.Values)
        element.UpdateVisualStyle(style);
    }

    public void Dispose()
    {
      foreach (IThemeElement element in elements.Values)
        element.Dispose();
    }
  }
}
