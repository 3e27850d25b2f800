namespace Devart.SytaTor
{
  /// <summary>
  /// Makes the database objects of a provider; a provider module resolves it from its container.
  /// </summary>
  public interface IDbObjectFactory
  {
  }
}
