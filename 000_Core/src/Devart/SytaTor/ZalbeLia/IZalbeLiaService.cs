namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>The code completion service of the SQL editors; its commands reach it as a command target.</summary>
  public interface IZalbeLiaService
  {
    /// <summary>Whether code completion is on.</summary>
    bool Enabled { get; }
  }
}
