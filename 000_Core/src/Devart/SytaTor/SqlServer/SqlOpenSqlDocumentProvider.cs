using Devart.Shell;
using Devart.SytaTor.DbObjects.SqlServer;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// Opens an object's source (040 opens a test procedure so) as DocumentUtils.EditObject does: the object's document
  /// on its Code view, made by the connection's object editor factory from the moniker of the object, named in the
  /// given database, on the connection.
  /// </summary>
  public class SqlOpenSqlDocumentProvider : IOpenSqlDocumentProvider
  {
    public void OpenSqlDocument(IDbObject dbObject, IDataConnectionSupport connection, string database)
    {
      string fullName = SqlDbObject.QuoteName(database) + "." + SqlDbObject.QuoteName(dbObject.SchemaName) + "." + SqlDbObject.QuoteName(dbObject.Name);
      ServiceManager.UIShell.OpenEditor(DocumentUtils.GenerateObjectMoniker(fullName, dbObject.ObjectType, connection.DataConnection), "Code",
        connection.Factory.ObjectEditorFactoryId, null, null, null, true);
    }
  }
}
