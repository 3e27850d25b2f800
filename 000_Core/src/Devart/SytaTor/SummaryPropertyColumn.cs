using System;

namespace Devart.SytaTor
{
  /// <summary>A column of a summary's grid: its name, the type of its values and their display format (null: the type's own).</summary>
  public class SummaryPropertyColumn
  {
    public SummaryPropertyColumn(string name, Type type, string format)
    {
      Name = name;
      Type = type;
      Format = format;
    }

    public string Name { get; private set; }

    public Type Type { get; private set; }

    public string Format { get; private set; }
  }
}
