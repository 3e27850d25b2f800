namespace Devart.Shell
{
  /// <summary>
  /// Texts of the wizards (buttons, finish page).
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class WizardSR
  {
    public static string WizardExecuteBtnText
    {
      get { return "WizardExecuteBtnText"; }
    }

    public static string WizardFinishPage_NotSpecifiedLogFilePath
    {
      get { return "WizardFinishPage_NotSpecifiedLogFilePath"; }
    }
  }
}
