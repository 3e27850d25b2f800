namespace Devart.Data.DB2
{
  /// <summary>How the DB2 connection reads a GUID (DB2ConnectionStringBuilder's GuidMapping option): from a 16-byte binary column, or kept as the bytes.</summary>
  public enum GuidMapping
  {
    BinaryToGuid,
    None
  }
}
