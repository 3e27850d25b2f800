using System;
using Devart.SytaTor.DbObjects;

namespace Devart.SytaTor
{
  /// <summary>A provider's maker of object designers ("ObjectEditorFactory" of its object factory).</summary>
  public interface IDbObjectEditorFactory
  {
    /// <summary>The designer of the object, or null where the provider has none for its kind.</summary>
    IDbObjectEditor CreateEditor(IDbObject dbObject);

    /// <summary>The security manager's editor of principals of the type (a user, a role), for the manager that shows it.</summary>
    Devart.SytaTor.Security.IDbSecurityEditor CreateSecurityEditor(string objectType, object securityManager);

    /// <summary>A view of the objects of a collection of the type.</summary>
    IDbObjectCollectionViewer CreateCollectionViewer(string objectType);
  }
}
