using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>A category as the categories options page creates it.</summary>
  public class Category : ICategory, ICloneable
  {
    public Category(Guid id, string name, CategoryShape shape, Color color)
    {
      Id = id;
      Name = name;
      Shape = shape;
      Color = color;
    }

    public Guid Id { get; private set; }

    public string Name { get; set; }

    public CategoryShape Shape { get; private set; }

    public Color Color { get; set; }

    public object Clone()
    {
      return new Category(Id, Name, Shape, Color);
    }

    public override string ToString()
    {
      return Name;
    }
  }
}
