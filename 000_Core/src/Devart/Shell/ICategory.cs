using System;
using System.Drawing;

namespace Devart.Shell
{
  /// <summary>A user-defined category (of connections, documents...) shown as a coloured shape.</summary>
  public interface ICategory
  {
    Guid Id { get; }

    string Name { get; }

    CategoryShape Shape { get; }

    Color Color { get; }
  }
}
