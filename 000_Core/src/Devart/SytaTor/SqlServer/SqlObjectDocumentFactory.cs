using System;
using System.Runtime.InteropServices;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor.SqlServer
{
  /// <summary>
  /// The SQL Server provider's object document factory (the ObjectEditorFactoryId of its object factory, which the
  /// provider module hands out): opens a database object in 001's DbObjectDocument. The object is the node's, else the
  /// one that the connection named in the moniker (type\full name\connection, as DocumentUtils makes it) makes by its
  /// type and name, as the navigators make it.
  /// </summary>
  [Guid("5E4C2A71-93B8-4D0F-A6E2-1C7F9B3D8E45")]
  internal class SqlObjectDocumentFactory : DocumentFactory
  {
    public SqlObjectDocumentFactory()
      : base(Constants.SqlProviderId)
    {
    }

    public override Type GetDocumentType(string moniker)
    {
      return typeof(DbObjectDocument);
    }

    public override bool IsDocumentViewSupported(string moniker, string view)
    {
      return view == "Code" || view == "Data";
    }

    protected override IDocument InternalCreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item)
    {
      IIocContainer container = ServiceManager.GetContainer(Constants.SqlProviderId);
      IDbObject dbObject = item.GetDbObject() ?? FindObject(container, moniker);
      if (dbObject == null)
        return null;
      DbObjectDocument document = new DbObjectDocument(container, hierarchy, item, view);
      try
      {
        // Setting the object loads the document: its designer, or with none its DDL in the Code view.
        document.DbObject = dbObject;
      }
      catch
      {
        document.Dispose();
        throw;
      }
      view = document.InitialView;
      return document;
    }

    private static IDbObject FindObject(IIocContainer container, string moniker)
    {
      ISchemaObjectNameConverter names = container.Resolve<ISchemaObjectNameConverter>();
      string[] parts = DocumentUtils.SplitMoniker(moniker, names.IdentQuoteBegin, names.IdentQuoteEnd);
      IDataConnectionService connections = ServiceManager.GetService<IDataConnectionService>();
      if (connections != null)
        foreach (IDataConnection connection in connections)
          if (connection.Name == parts[2] && connection.ConnectionSupport.Provider == Constants.SqlProviderId)
            return connection.ConnectionSupport.CreateObjectByType(parts[1], true, true, false, null, parts[0]);
      return null;
    }
  }
}
