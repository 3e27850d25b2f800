/*
 * Declares two shortcut schemes, registered through ShortcutSchemeAddon under "Default" and
 * "MSSMS". Each passes its own type and the same key to the ShortcutSchemeComponent constructor.
 */
namespace ksqU
{
  using Devart.Shell;
  using Devart.Shell.Core;

  #region class DefaultShortcutScheme

  /// <summary>
  /// The DefaultShortcutScheme class.
  /// </summary>
  [ShortcutSchemeAddon("Default")]
  internal class DefaultShortcutScheme : ShortcutSchemeComponent
    {
        #region constructor

        /// <summary>
        /// The key passed to the base must match the attribute argument.
        /// </summary>
        public DefaultShortcutScheme()
            : base(typeof(DefaultShortcutScheme), "Default")
        {
        }

        #endregion constructor
    }

  #endregion class DefaultShortcutScheme

  #region class SsmsShortcutScheme

  /// <summary>
  /// The SsmsShortcutScheme class.
  /// </summary> 
  [ShortcutSchemeAddon("MSSMS")]
  internal class SsmsShortcutScheme : ShortcutSchemeComponent
    {

        #region constructor

        public SsmsShortcutScheme()
            : base(typeof(SsmsShortcutScheme), "MSSMS")
        {
        }

        #endregion constructor
    }

  #endregion class SsmsShortcutScheme
}
