namespace Devart.SytaTor
{
  /// <summary>An index of a table: its columns and whether it is unique (037's profiler names a missing index through it).</summary>
  public interface IDbIndex : IDbObject
  {
    IDbObjectCollection Columns { get; }

    bool Unique { get; }
  }
}
