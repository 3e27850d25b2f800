using System;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  /// <summary>A provider's maker of object designers ("ObjectEditorFactory" of its object factory).</summary>
  public interface IDbObjectEditorFactory
  {
    /// <summary>The designer of the object, or null where the provider has none for its kind.</summary>
    IDbObjectEditor CreateEditor(IDbObject dbObject);
  }
}
