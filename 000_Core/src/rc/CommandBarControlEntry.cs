namespace rc
{
  /// <summary>
  /// A control entry of a command bar description; entries are ordered by Position beside
  /// nested bar descriptions (CommandBarInfo).
  /// </summary>
  internal sealed class CommandBarControlEntry
  {
    public int Position;

    public CommandBarControlEntry(int position)
    {
      this.Position = position;
    }
  }
}
