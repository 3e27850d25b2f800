using System;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.Security;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The SQL Server provider's object editor factory ("ObjectEditorFactory" of its object factory). No file holds a SQL
  /// Server table, view or procedure designer, nor a principal editor or collection viewer: an object has no designer,
  /// so its document shows its DDL in the Code view, and the security manager's editors are not supported.
  /// </summary>
  public class SqlObjectEditorFactory : IDbObjectEditorFactory
  {
    public IDbObjectEditor CreateEditor(IDbObject dbObject)
    {
      return null;
    }

    public IDbSecurityEditor CreateSecurityEditor(string objectType, object securityManager)
    {
      throw new NotSupportedException(objectType);
    }

    public IDbObjectCollectionViewer CreateCollectionViewer(string objectType)
    {
      throw new NotSupportedException(objectType);
    }
  }
}
