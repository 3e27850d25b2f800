namespace RP
{
  /// <summary>
  /// The owner of a designer binding: the window whose selection the property browser follows.
  /// </summary>
  internal interface UEY
  {
    object Window { get; }
  }
}
