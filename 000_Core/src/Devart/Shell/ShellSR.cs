namespace Devart.Shell
{
  /// <summary>
  /// The strings of Devart.Shell.ShellSR (078_Devart/src/Devart/Shell/ShellSR.cs) that the shell reads and that file does not hold,
  /// looked up in the same resource set.
  /// </summary>
  internal partial class ShellSR
  {
    internal static string Activated
    {
      get { return ResourceManager.GetString("Activated", resourceCulture); }
    }

    internal static string CannotSendErrorReportEmail
    {
      get { return ResourceManager.GetString("CannotSendErrorReportEmail", resourceCulture); }
    }

    internal static string CheckUpdateNewRelease
    {
      get { return ResourceManager.GetString("CheckUpdateNewRelease", resourceCulture); }
    }

    internal static string CheckUpdatesUpdateAvailable
    {
      get { return ResourceManager.GetString("CheckUpdatesUpdateAvailable", resourceCulture); }
    }

    internal static string CopyCellCmdText
    {
      get { return ResourceManager.GetString("CopyCellCmdText", resourceCulture); }
    }

    internal static string CopyCellCmdTooltip
    {
      get { return ResourceManager.GetString("CopyCellCmdTooltip", resourceCulture); }
    }

    internal static string EmailSuggestion_Text
    {
      get { return ResourceManager.GetString("EmailSuggestion_Text", resourceCulture); }
    }

    internal static string FindAllCaption
    {
      get { return ResourceManager.GetString("FindAllCaption", resourceCulture); }
    }

    internal static string IncludeSubfolder
    {
      get { return ResourceManager.GetString("IncludeSubfolder", resourceCulture); }
    }

    internal static string NewFolderCmdText
    {
      get { return ResourceManager.GetString("NewFolderCmdText", resourceCulture); }
    }

    internal static string NewFolderCmdTooltip
    {
      get { return ResourceManager.GetString("NewFolderCmdTooltip", resourceCulture); }
    }

    internal static string OpenBigXmlFileWarning
    {
      get { return ResourceManager.GetString("OpenBigXmlFileWarning", resourceCulture); }
    }

    internal static string ProductUpdate_Buy
    {
      get { return ResourceManager.GetString("ProductUpdate_Buy", resourceCulture); }
    }

    internal static string ProductUpdate_ExtendExpress
    {
      get { return ResourceManager.GetString("ProductUpdate_ExtendExpress", resourceCulture); }
    }

    internal static string ProductUpdate_RenewSubscription
    {
      get { return ResourceManager.GetString("ProductUpdate_RenewSubscription", resourceCulture); }
    }

    internal static string ReplaceAllCaption
    {
      get { return ResourceManager.GetString("ReplaceAllCaption", resourceCulture); }
    }

    internal static string SaveFolderSetQuestion
    {
      get { return ResourceManager.GetString("SaveFolderSetQuestion", resourceCulture); }
    }

    internal static string ShowAdditionalViewsText
    {
      get { return ResourceManager.GetString("ShowAdditionalViewsText", resourceCulture); }
    }

    internal static string TrialExpired
    {
      get { return ResourceManager.GetString("TrialExpired", resourceCulture); }
    }

    internal static string UnnamedFolderSet
    {
      get { return ResourceManager.GetString("UnnamedFolderSet", resourceCulture); }
    }

    internal static string ViewActive
    {
      get { return ResourceManager.GetString("ViewActive", resourceCulture); }
    }

    internal static string ViewAdditional
    {
      get { return ResourceManager.GetString("ViewAdditional", resourceCulture); }
    }

    internal static string ViewMain
    {
      get { return ResourceManager.GetString("ViewMain", resourceCulture); }
    }
  }
}
