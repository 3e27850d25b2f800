using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// The monikers of database object documents: the object's type, its full name and its connection's name,
  /// joined by a separator; a separator inside a quoted name part does not split it.
  /// </summary>
  public static class DocumentUtils
  {
    public const char MonikerSeparator = '\\';

    private static int newSqlDocumentCount;

    /// <summary>
    /// The moniker of a SQL document opened in a view ("Code", "Design", "Data"): the source's name, or for a new
    /// document (no name) a numbered name that no other new document of this run has.
    /// </summary>
    public static string GenerateSqlMoniker(string name, string view)
    {
      if (!string.IsNullOrEmpty(name))
        return name;
      return "SQL" + Interlocked.Increment(ref newSqlDocumentCount).ToString(System.Globalization.CultureInfo.InvariantCulture) + ".sql";
    }

    /// <summary>
    /// The moniker of a new document: the name ("Document" when none is given) followed by the first number from 1
    /// that gives a moniker no open document has, then the extension.
    /// </summary>
    public static string GenerateMoniker(string name, string extension)
    {
      string prefix = string.IsNullOrEmpty(name) ? "Document" : name;
      for (int i = 1; ; i++)
      {
        string moniker = prefix + i.ToString(System.Globalization.CultureInfo.InvariantCulture) + extension;
        if (ServiceManager.Documents == null || ServiceManager.Documents.FindDocument(moniker) == null)
          return moniker;
      }
    }

    /// <summary>Opens a new SQL document on the connection, holding the text.</summary>
    public static ISqlDocument OpenNewSqlDocument(string sql, IDataConnectionSupport connectionSupport)
    {
      ISqlDocument document = ServiceManager.Documents.CreateDocument(GenerateSqlMoniker(string.Empty, "Code"), "Code", connectionSupport.Factory.EditorFactoryId, true, null, null, null) as ISqlDocument;
      if (document == null)
        return null;
      IConnectable connectable = document as IConnectable;
      if (connectable != null)
        connectable.ConnectionSupport = connectionSupport;
      document.Sql = sql;
      ServiceManager.Windows.CreateDocumentWindow(document);
      return document;
    }

    public static string GenerateObjectMoniker(string fullName, string objectType, IDataConnection connection)
    {
      string connectionName = connection != null ? connection.Name : string.Empty;
      return objectType + MonikerSeparator + fullName + MonikerSeparator + connectionName;
    }

    /// <summary>The moniker of the object's document (its type, full name and connection).</summary>
    public static string GenerateObjectMoniker(IDbObject dbObject)
    {
      IDataConnection connection = dbObject.ConnectionSupport != null ? dbObject.ConnectionSupport.DataConnection : null;
      return GenerateObjectMoniker(dbObject.FullName, dbObject.ObjectType, connection);
    }

    /// <summary>
    /// Opens the object in its provider's object editor; with openCode on the editor's Code view.
    /// </summary>
    public static void EditObject(IHierarchy hierarchy, IDbObject dbObject, bool openCode)
    {
      IDataConnectionSupport connectionSupport = dbObject.ConnectionSupport;
      Guid factoryId = connectionSupport != null && connectionSupport.Factory != null ? connectionSupport.Factory.ObjectEditorFactoryId : Guid.Empty;
      ServiceManager.UIShell.OpenEditor(GenerateObjectMoniker(dbObject), openCode ? "Code" : string.Empty, factoryId, null, hierarchy, null, true);
    }

    public static string[] SplitMoniker(string moniker)
    {
      return SplitMoniker(moniker, "\"", "\"");
    }

    /// <summary>
    /// The parts of a moniker: [0] the object type, [1] the object's full name, [2] the connection's name.
    /// </summary>
    public static string[] SplitMoniker(string moniker, string quoteBegin, string quoteEnd)
    {
      List<string> parts = new List<string>();
      StringBuilder part = new StringBuilder();
      bool quoted = false;
      for (int i = 0; i < (moniker ?? string.Empty).Length; i++)
      {
        char c = moniker[i];
        if (!quoted && !string.IsNullOrEmpty(quoteBegin) && string.CompareOrdinal(moniker, i, quoteBegin, 0, quoteBegin.Length) == 0)
          quoted = true;
        else if (quoted && !string.IsNullOrEmpty(quoteEnd) && string.CompareOrdinal(moniker, i, quoteEnd, 0, quoteEnd.Length) == 0)
          quoted = false;
        else if (!quoted && c == MonikerSeparator && parts.Count < 2)
        {
          parts.Add(part.ToString());
          part.Length = 0;
          continue;
        }
        part.Append(c);
      }
      parts.Add(part.ToString());
      while (parts.Count < 3)
        parts.Add(string.Empty);
      return parts.ToArray();
    }

    /// <summary>
    /// The path of the script file of an object in the folder: the object's name, with the
    /// characters that a file name may not hold replaced by '_', and the extension .sql.
    /// </summary>
    public static string GetFileNameForObject(string directory, string objectName, string objectType)
    {
      StringBuilder name = new StringBuilder(objectName ?? objectType ?? string.Empty);
      foreach (char c in System.IO.Path.GetInvalidFileNameChars())
        name.Replace(c, '_');
      if (name.Length == 0)
        name.Append('_');
      return System.IO.Path.Combine(directory, name.ToString() + ".sql");
    }

    /// <summary>
    /// Opens a virtual "Data" document that runs the select on the object's connection, from the page at the offset.
    /// With reuseOpened an open document of that name is taken again; otherwise a name no open document has is made
    /// ("name (2)"...) and handed back in documentName. The window is created only with showWindow, the run started
    /// only with execute.
    /// </summary>
    public static ISqlDocument RetrieveData(IDbObject dbObject, INode node, string name, string sql, int pageOffset, bool reuseOpened, ref string documentName, bool showWindow, bool execute)
    {
      IDataConnectionSupport connectionSupport = dbObject.ConnectionSupport;
      string moniker = GenerateSqlMoniker(name, "Data");
      ISqlDocument document = reuseOpened ? ServiceManager.Documents.FindDocument(moniker) as ISqlDocument : null;
      if (document == null)
      {
        for (int i = 2; ServiceManager.Documents.FindDocument(moniker) != null; i++)
          moniker = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} ({1})", name, i);
        Guid factoryId = connectionSupport != null && connectionSupport.Factory != null ? connectionSupport.Factory.EditorFactoryId : Guid.Empty;
        document = ServiceManager.Documents.CreateDocument(moniker, "Data", factoryId, true, null, null, node) as ISqlDocument;
        if (document == null)
          return null;
      }
      documentName = moniker;
      IConnectable connectable = document as IConnectable;
      if (connectable != null)
        connectable.ConnectionSupport = connectionSupport;
      document.Sql = sql;
      document.Virtual = true;
      if (showWindow && document.Window == null)
        ServiceManager.Windows.CreateDocumentWindow(document);
      if (execute)
        document.StartExecution(pageOffset);
      return document;
    }
  }
}
