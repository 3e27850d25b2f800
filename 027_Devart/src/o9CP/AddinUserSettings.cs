namespace o9CP
{
    using Devart.SytaTor;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell;

    /// <summary>
    /// Places the "ZalbeLiaSqlServer" settings under TextEditor, and TextEditor under Options,
    /// in user settings for the add-in feature.
    /// </summary>
    [UserSettingsProvider(Feature="ZalbeLiaAddin"), UserSettingsOption("ZalbeLiaSqlServer", Category="TextEditor", Name="OptionsForm_Completion", Description="UserSettings_CodeCompletionDescription", Order=1, Resource=typeof(CommonServicesSR)), UserSettingsCategory("TextEditor", Parent="Options", Name="UserSettings_TextEditorCaption", Resource=typeof(TextEditorSR), Order=10, Description="UserSettings_TextEditorDescription"), UserSettingsCategory("Options", Name="UserSettings_OptionsCaption", Resource=typeof(ShellSR), Order=1)]
    internal class AddinUserSettings : Devart.Shell.Common.UserSettingsProvider
    {
    }
}
