namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's string resources: its callers look strings up in it by name (StringResourceAttribute),
  /// and a name it does not hold answers itself.
  /// </summary>
  internal static partial class SR
  {
  }
}
