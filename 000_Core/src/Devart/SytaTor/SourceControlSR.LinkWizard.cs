namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of 020's link wizard that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class SourceControlSR
  {
    public static string DatabaseAlreadyLinked
    {
      get { return "DatabaseAlreadyLinked"; }
    }

    public static string ErrorNoRepositorySelected
    {
      get { return "ErrorNoRepositorySelected"; }
    }

    public static string ErrorResultDescription
    {
      get { return "ErrorResultDescription"; }
    }

    public static string InitializingRepository
    {
      get { return "InitializingRepository"; }
    }

    public static string LinkAgainButtonText
    {
      get { return "LinkAgainButtonText"; }
    }

    public static string LinkWizardActionText
    {
      get { return "LinkWizardActionText"; }
    }

    public static string LinkWizardCaption
    {
      get { return "LinkWizardCaption"; }
    }

    public static string LinkWizard_FailMsg
    {
      get { return "LinkWizard_FailMsg"; }
    }

    public static string LinkWizard_FinishPage_Caption
    {
      get { return "LinkWizard_FinishPage_Caption"; }
    }

    public static string LinkWizard_FinishPage_Description
    {
      get { return "LinkWizard_FinishPage_Description"; }
    }

    public static string LinkWizard_LinkPage_Caption
    {
      get { return "LinkWizard_LinkPage_Caption"; }
    }

    public static string LinkWizard_LinkPage_Description
    {
      get { return "LinkWizard_LinkPage_Description"; }
    }

    public static string LinkWizard_ProgressPage_Caption
    {
      get { return "LinkWizard_ProgressPage_Caption"; }
    }

    public static string QuestionToAbortLinking
    {
      get { return "QuestionToAbortLinking"; }
    }

    public static string RepositoryInitializationDone
    {
      get { return "RepositoryInitializationDone"; }
    }

    public static string ServerVersionNotSupported
    {
      get { return "ServerVersionNotSupported"; }
    }

    public static string UnusedLinkFound
    {
      get { return "UnusedLinkFound"; }
    }
  }
}
