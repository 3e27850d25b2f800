namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's COM service that designers outside it call: its connections, running and editing
  /// their SQL sources, and a SQL editor for their own windows.
  /// </summary>
  public interface ISytaTorService
  {
    ConnectionInfo[] GetConnections();

    void ExecuteSql(ISqlSource source, bool debug, out ISqlSourceNotifier notifier);

    void RetrieveData(ISqlSource source, bool asDocument);

    void EditSql(ISqlSource sqlSource, bool asQuery, out ISqlSourceNotifier notifier);

    void CreateSqlEditor(ISytaTorServiceEvents events, out ISqlEditor editor);

    void DesignerClosing(string designerName);
  }
}
