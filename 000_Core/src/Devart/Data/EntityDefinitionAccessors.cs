using System.Collections.Generic;

namespace Devart.Data
{
  /// <summary>
  /// EntityDefinition's properties in the accessor form its callers use: definition.Name(name)
  /// sets Name, definition.Name() reads it, IsUpdatable(false) sets the flag, and so on.
  /// </summary>
  internal static class EntityDefinitionAccessors
  {
    public static string Name(this EntityDefinition definition)
    {
      return definition.Name;
    }

    public static void Name(this EntityDefinition definition, string value)
    {
      definition.Name = value;
    }

    public static IColumnCollection Database(this EntityDefinition definition)
    {
      return definition.Database;
    }

    public static ICollection<ColumnMetadata> Fields(this EntityDefinition definition)
    {
      return definition.Fields;
    }

    public static void IsSelectable(this EntityDefinition definition, bool value)
    {
      definition.IsSelectable = value;
    }

    public static void IsUpdatable(this EntityDefinition definition, bool value)
    {
      definition.IsUpdatable = value;
    }

    public static void IsInsertable(this EntityDefinition definition, bool value)
    {
      definition.IsInsertable = value;
    }

    public static void IsDeletable(this EntityDefinition definition, bool value)
    {
      definition.IsDeletable = value;
    }
  }
}
