/*
 * Writes the connection service's connections to XML and reads them back, adding only entries that
 * match no existing connection. Saving puts each connection in its own child node, named by a
 * running index from zero, so three connections fill nodes "0", "1" and "2". Loading walks every
 * child node and then saves the service's connections once.
 */
using System.Xml;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;

internal static class ConnectionPersistence
{
    static public void SaveConnections(XmlTextWriter writer)
    {
        IObjectStorage storage = new XmlStorageGeneral(null, writer);

        int count = 0;
        foreach (DataConnection conn in ServiceManager.GetService<IDataConnectionService>())
        {
            storage.OpenSubNode((count++).ToString(), true);
            conn.SaveOptions(storage);
            storage.CloseSubNode();
        }
    }

    static public void LoadConnections(XmlTextReader reader)
    {
        IObjectStorage storage = new XmlStorageGeneral(reader, null);
        string[] connNodes = storage.GetChildrenNames();
        if (connNodes == null || connNodes.Length < 1) return;

        DataConnectionService svc = (DataConnectionService)
            ServiceManager.GetService<IDataConnectionService>();
        foreach (string node in connNodes)
        {
            storage.OpenSubNode(node, false);
            DataConnection conn = new DataConnection(svc, storage);
            // An entry is added only when no connection matches its provider, connection string,
            // name and category; the one added is a clone, renamed by MakeUniqueName and marked
            // modified.
            if (svc.FindConnection(conn.Provider, conn.ConnectionSupport.ConnectionString, conn.Name, conn.CategoryId, true) == null)
            {
                DataConnection copy = (DataConnection)conn.Clone();
                copy.Name = SytaTorUtils.MakeUniqueName(conn, conn.Name);
                copy.SetModified();
                svc.AttachConnection(copy);
            }
            storage.CloseSubNode();
        }
        svc.SaveConnections();
    }
}
