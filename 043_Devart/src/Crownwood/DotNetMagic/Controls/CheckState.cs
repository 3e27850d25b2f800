using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
  /// <summary>
  /// Specifies the state of a CheckBox control.
  /// </summary>
  public enum CheckState
  {
    /// <summary>
    /// The CheckBox is unchecked.
    /// </summary>
    Unchecked = 0,
    /// <summary>
    /// The CheckBox is indeterminate.
    /// </summary>
    Mixed = 1,
    /// <summary>
    /// The CheckBox is checked.
    /// </summary>
    Checked = 2,
  }
}
