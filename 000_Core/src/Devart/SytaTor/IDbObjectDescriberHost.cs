using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>An object whose describer reads schema info in groups (a connection, a database).</summary>
  public interface IDbObjectDescriberHost
  {
    string[] GetSchemaInfoGroups(IOptionGroup optionGroup);
  }
}
