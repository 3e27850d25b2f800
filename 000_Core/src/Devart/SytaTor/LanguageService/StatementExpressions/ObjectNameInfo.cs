namespace Devart.SytaTor.LanguageService.StatementExpressions
{
  /// <summary>The parts of a qualified name: the object (a table's alias or name) and the member it names.</summary>
  public class ObjectNameInfo
  {
    public ObjectNameInfo(string objectName, string name)
    {
      ObjectName = objectName;
      Name = name;
    }

    public string ObjectName { get; private set; }

    public string Name { get; private set; }
  }
}
