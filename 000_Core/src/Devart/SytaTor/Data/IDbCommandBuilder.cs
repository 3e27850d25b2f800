namespace Devart.SytaTor.Data
{
  /// <summary>
  /// The command builder of a provider's connection support (DataConnectionSupport.CreateCommandBuilder).
  /// </summary>
  public interface IDbCommandBuilder
  {
  }
}
