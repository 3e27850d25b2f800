using System.Collections.Generic;

namespace Devart.Data
{
  /// <summary>
  /// The members of a table that its callers read beside HasTable/GetTable (EntityDefinition
  /// implements them).
  /// </summary>
  internal partial interface ISchemaProvider
  {
    string Name { get; }

    ConnectionFlags Flags { get; }

    IColumnCollection Metadata { get; }

    ICollection<ColumnMetadata> Fields { get; }

    ICollection<IKey> ParentRelations { get; }

    ICollection<IKey> ChildRelations { get; }

    bool Createable { get; }

    bool Updateable { get; }

    bool Deletable { get; }

    bool Queryable { get; }

    bool Filtrable { get; }

    bool Custom { get; }

    bool Hidden { get; }
  }
}
