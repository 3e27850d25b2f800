namespace rc
{
  /// <summary>
  /// The command bar service as seen by popup bars: whether a popup menu is open and lookup of
  /// registered bars by name.
  /// </summary>
  internal interface IPopupBarService
  {
    bool PopupMenuVisible { get; set; }

    /// <summary>
    /// The registered bar with the name, or null.
    /// </summary>
    nH FVL(string name);
  }
}
