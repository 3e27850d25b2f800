using System.Collections.Generic;

namespace Devart.Data
{
  /// <summary>
  /// ISchemaProvider's names for EntityDefinition's members. Its flag properties stand in the
  /// order of the names its callers use (the constructor defaults, and the Compressed/Cached
  /// checks of the insert and update commands, agree): Createable is IsUpdatable, Updateable is
  /// IsInsertable, Queryable is IsSortable, Hidden is IsIndexed; the parent and child relations are
  /// its first and second key lists. Of the two names with no own flag, Custom reads the
  /// remaining one (IsHidden) and Filtrable IsSelectable.
  /// </summary>
  internal partial class EntityDefinition
  {
    IColumnCollection ISchemaProvider.Metadata
    {
      get { return this.Database; }
    }

    ICollection<IKey> ISchemaProvider.ParentRelations
    {
      get { return this.UniqueKeys; }
    }

    ICollection<IKey> ISchemaProvider.ChildRelations
    {
      get { return this.Indexes; }
    }

    bool ISchemaProvider.Createable
    {
      get { return this.IsUpdatable; }
    }

    bool ISchemaProvider.Updateable
    {
      get { return this.IsInsertable; }
    }

    bool ISchemaProvider.Deletable
    {
      get { return this.IsDeletable; }
    }

    bool ISchemaProvider.Queryable
    {
      get { return this.IsSortable; }
    }

    bool ISchemaProvider.Filtrable
    {
      get { return this.IsSelectable; }
    }

    bool ISchemaProvider.Custom
    {
      get { return this.IsHidden; }
    }

    bool ISchemaProvider.Hidden
    {
      get { return this.IsIndexed; }
    }
  }
}
