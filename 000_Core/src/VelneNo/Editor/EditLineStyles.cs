using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace VelneNo.Editor
{
  /// <summary>
  /// The named line styles of an edit (SyntaxEdit.LineStyles): the marker kinds (search hits,
  /// breakpoints, error lines, ...) are added once by name and found again by name; a source's
  /// marked ranges refer to them by index.
  /// </summary>
  internal class EditLineStyles : IEnumerable<IEditLineStyle>
  {
    private readonly List<IEditLineStyle> items = new List<IEditLineStyle>();
    private readonly Action changed;

    public EditLineStyles(Action changed)
    {
      this.changed = changed;
    }

    public int Count
    {
      get { return items.Count; }
    }

    public IEditLineStyle this[int index]
    {
      get { return items[index]; }
    }

    /// <summary>Adds a style and answers its index.</summary>
    public int AddLineStyle(string name, Color foreColor, Color backColor, Color penColor, int imageIndex, LineStyleOptions options)
    {
      items.Add(new EditLineStyle(this, name, foreColor, backColor, penColor, imageIndex, options));
      OnChanged();
      return items.Count - 1;
    }

    /// <summary>Index of the style named <paramref name="name"/> (case-insensitive), -1 when there is none.</summary>
    public int IndexOfName(string name)
    {
      for (int i = 0; i < items.Count; i++)
      {
        if (string.Equals(items[i].Name, name, StringComparison.OrdinalIgnoreCase))
          return i;
      }
      return -1;
    }

    public void RemoveAt(int index)
    {
      items.RemoveAt(index);
      OnChanged();
    }

    public void Clear()
    {
      items.Clear();
      OnChanged();
    }

    public IEnumerator<IEditLineStyle> GetEnumerator()
    {
      return items.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return items.GetEnumerator();
    }

    private void OnChanged()
    {
      if (changed != null)
        changed();
    }

    private class EditLineStyle : IEditLineStyle
    {
      private readonly EditLineStyles owner;
      private readonly string name;
      private Color foreColor;
      private Color backColor;
      private Color penColor;
      private int imageIndex;
      private LineStyleOptions options;

      public EditLineStyle(EditLineStyles owner, string name, Color foreColor, Color backColor, Color penColor, int imageIndex, LineStyleOptions options)
      {
        this.owner = owner;
        this.name = name;
        this.foreColor = foreColor;
        this.backColor = backColor;
        this.penColor = penColor;
        this.imageIndex = imageIndex;
        this.options = options;
      }

      public string Name
      {
        get { return name; }
      }

      public Color ForeColor
      {
        get { return foreColor; }
        set { foreColor = value; owner.OnChanged(); }
      }

      public Color BackColor
      {
        get { return backColor; }
        set { backColor = value; owner.OnChanged(); }
      }

      public Color PenColor
      {
        get { return penColor; }
        set { penColor = value; owner.OnChanged(); }
      }

      public int ImageIndex
      {
        get { return imageIndex; }
        set { imageIndex = value; owner.OnChanged(); }
      }

      public LineStyleOptions Options
      {
        get { return options; }
        set { options = value; owner.OnChanged(); }
      }
    }
  }
}
