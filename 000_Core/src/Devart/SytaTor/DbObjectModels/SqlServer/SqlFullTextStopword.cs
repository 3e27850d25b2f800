namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A word of a full-text stoplist in one language (its LCID).</summary>
  public class SqlFullTextStopword
  {
    public string Word { get; set; }

    public int Language { get; set; }

    public bool IsDropped { get; set; }
  }
}
