namespace Devart.SytaTor
{
  /// <summary>
  /// A named SQL text that a designer outside the studio holds (the studio's COM service reads and
  /// writes it): its connection, its text and the number of its command parameters.
  /// </summary>
  public interface ISqlSourceBase
  {
    string Name { get; }

    string ConnectionString { get; }

    string Sql { get; set; }

    int ParameterCount { get; set; }

    string DesignerName { get; }
  }
}
