namespace Devart.SytaTor
{
  /// <summary>
  /// A model that loads its members when they are first read, while Enabled.
  /// </summary>
  public interface ILazyLoadSupport
  {
    bool Enabled { get; set; }
  }
}
