namespace Devart.Shell
{
  /// <summary>
  /// A service that is resolved from its container when it is first used.
  /// </summary>
  public interface IIocDependency<T>
  {
    T Value { get; }
  }
}
