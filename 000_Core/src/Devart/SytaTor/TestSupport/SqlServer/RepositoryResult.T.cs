namespace Devart.SytaTor.TestSupport.SqlServer
{
  /// <summary>
  /// The outcome of a script that creates an object, with the object read back after it ran.
  /// </summary>
  public class RepositoryResult<T> : RepositoryResult
  {
    public RepositoryResult(T value, RepositoryResult result)
      : base(result.IsError, result.ErrorText, result.Exception)
    {
      Value = value;
    }

    public T Value { get; }
  }
}
