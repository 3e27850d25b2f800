namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// The models of one kind that a reader made, which the readers depending on it read.
  /// </summary>
  public interface IDescribeModelCollection
  {
  }
}
