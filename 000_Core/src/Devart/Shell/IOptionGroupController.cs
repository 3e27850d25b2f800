namespace Devart.Shell
{
  /// <summary>
  /// Gives the texts of an option group's options in place of the ones its type declares.
  /// </summary>
  public interface IOptionGroupController
  {
    /// <summary>The text shown for the option, or null or empty to take the declared one.</summary>
    string GetDisplayText(object context, IOptionGroup group, string name);
  }
}
