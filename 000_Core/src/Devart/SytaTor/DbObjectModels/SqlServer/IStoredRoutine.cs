namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A routine's options: the user it runs as and whether its text is encrypted.</summary>
  public interface IStoredRoutine
  {
    string ExecuteAs { get; set; }

    bool IsEncrypted { get; set; }
  }
}
