/*
 * Declares a user settings provider for the TextCompareModule feature that has no members of its
 * own. Its attributes register the categories it belongs to and one option,
 * InternaltextCompareControl, with order 10 and text from CommonServicesSR.
 */
namespace ksqU
{
  using Devart.SytaTor;
  using Devart.SytaTor.TextComparer;
  using Devart.Shell;
  using Devart.Shell.Common;
  using Devart.Shell.Core;

    #region class TextCompareUserSettingsProvider

    /// <summary>
    /// The TextCompareUserSettingsProvider class.
    /// </summary>
    [UserSettingsProvider(Feature = "TextCompareModule")]
  [TextEditorUserSettingsCategory()]
  [UserSettingsOption("InternaltextCompareControl", Category = "TextCompareControl", Name = "UserSettings_CompareGeneral", Description = "UserSettings_CompareTextCompareDescription", Order = 10, Resource = typeof(Devart.SytaTor.CommonServicesSR))]
  [OptionsUserSettingsCategory()]
  [TextCompareControlSettingsCategory()]
  internal class TextCompareUserSettingsProvider : UserSettingsProvider
    {
        #region constructor

        /// <summary>
        /// The constructor is empty. All behavior comes from UserSettingsProvider and the class
        /// attributes.
        /// </summary>
        public TextCompareUserSettingsProvider()
      {
              }

        #endregion constructor
    }

  #endregion class TextCompareUserSettingsProvider
}
