namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>What a click or a key on a cell of the completion lists' tree does.</summary>
  public enum TreeCellAction
  {
    None,
    NoAction,
    Default,
    Select,
    Check,
    ToggleCheckBox,
    Expand,
    Collapse,
    GoDown,
    MoveNext,
    MoveSelectionDown,
    BeforeInsert,
    InsertItem,
    Commit,
    CustomAction
  }
}
