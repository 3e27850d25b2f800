namespace Devart.SytaTor
{
  /// <summary>
  /// A document whose queries the query profiler profiles (the SQL document shown in the profiler's view).
  /// </summary>
  public interface IQueryProfilable
  {
  }
}
