namespace VelneNo.Syntax
{
  /// <summary>
  /// The kind of edit a text source is making; selects how the undo list records and groups it.
  /// </summary>
  public enum EditAction
  {
    a = 0,
    b = 1,
    c = 2,
    d = 3,
    e = 4,
    f = 5,
    g = 6,
    h = 7,
    BreakLine = 8,
    Delete = 9,
    DeleteBlock = 10,
    Insert = 11,
    InsertBlock = 12,
    Navigate = 13,
    UnbreakLine = 14,
    Update = 15
  }
}
