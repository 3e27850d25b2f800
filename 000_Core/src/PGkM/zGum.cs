namespace PGkM
{
  /// <summary>
  /// A marker of the completion core's clause items (ClauseCompleteItem implements it); no file calls a member of it.
  /// </summary>
  public interface zGum
  {
  }
}
