namespace Devart.Shell
{
  /// <summary>
  /// How a command bar takes part in the showing and hiding of bars by the UI contexts; kept in
  /// the saved layout as a number. The names that the callers use for the same state are aliases.
  /// </summary>
  public enum Visibility
  {
    /// <summary>Follows the UI contexts: shown while a context that it belongs to is active.</summary>
    Default = 0,
    Automatic = Default,
    Undefined = Default,

    /// <summary>Pinned: it was visible when its context came, and stays when the context goes.</summary>
    Visible = 1,
    AlwaysVisible = Visible,
    VisibleActive = Visible,

    /// <summary>Hidden by the user: a context that comes does not show it again.</summary>
    Hidden = 2,
    AlwaysHidden = Hidden,
    Never = Hidden,
    HiddenInactive = Hidden,

    /// <summary>Visible though no active context has it: a context that goes leaves it shown.</summary>
    Removed = 3,
    IfExclusiveUIModeCloses = Removed,

    /// <summary>A toolbar that is shown and belongs to an active context.</summary>
    Active = 4,

    /// <summary>A toolbar that is shown but belongs to no active context.</summary>
    Inactive = 5,

    /// <summary>A toolbar that is not shown.</summary>
    Disabled = 6
  }
}
