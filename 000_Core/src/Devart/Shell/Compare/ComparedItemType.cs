namespace Devart.Shell.Compare
{
  /// <summary>What a compared item stands for: nothing (an empty item) or a common file.</summary>
  public enum ComparedItemType
  {
    None,
    Common
  }
}
