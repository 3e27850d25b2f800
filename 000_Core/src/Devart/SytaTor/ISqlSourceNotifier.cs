namespace Devart.SytaTor
{
  /// <summary>
  /// What a designer tells the studio's document that edits one of its SQL sources.
  /// </summary>
  public interface ISqlSourceNotifier
  {
    void OnSqlSourceChanged();

    void OnSqlSourceDeleted();

    void OnSqlSourceRenamed(string prevName);
  }
}
