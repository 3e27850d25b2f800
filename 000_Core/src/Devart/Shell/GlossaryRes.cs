namespace Devart.Shell
{
  /// <summary>
  /// Common words of the shell's user interface: button captions, file filters, build names.
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// The file filters that a file dialog takes as they are add their pattern after the key
  /// ("TextFileFilter|*.txt"), since a dialog refuses a filter without one.
  /// </summary>
  public static class GlossaryRes
  {
    public static string AbortButton
    {
      get { return "AbortButton"; }
    }

    public static string AddButton
    {
      get { return "AddButton"; }
    }

    public static string AllProjectsFilterFormat
    {
      get { return "AllProjectsFilterFormat"; }
    }

    public static string Alpha
    {
      get { return "Alpha"; }
    }

    public static string AnyFileFilter
    {
      get { return "AnyFileFilter|*.*"; }
    }

    public static string ApplyButton
    {
      get { return "ApplyButton"; }
    }

    public static string Ascending
    {
      get { return "Ascending"; }
    }

    public static string Beta
    {
      get { return "Beta"; }
    }

    public static string CancelButton
    {
      get { return "CancelButton"; }
    }

    public static string CancelButtonText
    {
      get { return "CancelButtonText"; }
    }

    public static string Caps
    {
      get { return "Caps"; }
    }

    public static string CloseButton
    {
      get { return "CloseButton"; }
    }

    public static string Code
    {
      get { return "Code"; }
    }

    public static string Columns
    {
      get { return "Columns"; }
    }

    public static string Comments
    {
      get { return "Comments"; }
    }

    public static string Commit
    {
      get { return "Commit"; }
    }

    public static string CreateButton
    {
      get { return "CreateButton"; }
    }

    public static string Custom
    {
      get { return "Custom"; }
    }

    public static string Data
    {
      get { return "Data"; }
    }

    public static string Databases
    {
      get { return "Databases"; }
    }

    public static string DcompFileFilter
    {
      get { return "DcompFileFilter"; }
    }

    public static string Debugging
    {
      get { return "Debugging"; }
    }

    public static string Delete
    {
      get { return "Delete"; }
    }

    public static string DeleteButton
    {
      get { return "DeleteButton"; }
    }

    public static string Descending
    {
      get { return "Descending"; }
    }

    public static string Description
    {
      get { return "Description"; }
    }

    public static string Design
    {
      get { return "Design"; }
    }

    public static string Error
    {
      get { return "Error"; }
    }

    public static string Event
    {
      get { return "Event"; }
    }

    public static string ExecutableFilesFilter
    {
      get { return "ExecutableFilesFilter"; }
    }

    public static string ExecuteButton
    {
      get { return "ExecuteButton"; }
    }

    public static string FinishBtnText
    {
      get { return "FinishBtnText"; }
    }

    public static string Function
    {
      get { return "Function"; }
    }

    public static string General
    {
      get { return "General"; }
    }

    public static string GenericFileFilter
    {
      get { return "GenericFileFilter"; }
    }

    public static string HelpButton
    {
      get { return "HelpButton"; }
    }

    public static string IgnoreAllErrors
    {
      get { return "IgnoreAllErrors"; }
    }

    public static string IgnoreButton
    {
      get { return "IgnoreButton"; }
    }

    public static string IlmPolicy
    {
      get { return "IlmPolicy"; }
    }

    public static string IndexOrganizationInfo
    {
      get { return "IndexOrganizationInfo"; }
    }

    public static string Info
    {
      get { return "Info"; }
    }

    public static string Layout
    {
      get { return "Layout"; }
    }

    public static string LogFileFilter
    {
      get { return "LogFileFilter"; }
    }

    public static string LookInPlaceAllOpenDocuments
    {
      get { return "LookInPlaceAllOpenDocuments"; }
    }

    public static string LookInPlaceCurrentDocument
    {
      get { return "LookInPlaceCurrentDocument"; }
    }

    public static string LookInPlaceCurrentProject
    {
      get { return "LookInPlaceCurrentProject"; }
    }

    public static string LookInPlaceCurrentWindow
    {
      get { return "LookInPlaceCurrentWindow"; }
    }

    public static string LookInPlaceSelection
    {
      get { return "LookInPlaceSelection"; }
    }

    public static string Lower
    {
      get { return "Lower"; }
    }

    public static string Name
    {
      get { return "Name"; }
    }

    public static string New
    {
      get { return "New"; }
    }

    public static string NoButton
    {
      get { return "NoButton"; }
    }

    public static string NoToAllButton
    {
      get { return "NoToAllButton"; }
    }

    public static string Object
    {
      get { return "Object"; }
    }

    public static string Objects
    {
      get { return "Objects"; }
    }

    public static string OkButton
    {
      get { return "OkButton"; }
    }

    public static string OpenButton
    {
      get { return "OpenButton"; }
    }

    public static string OpenFileLocationButton
    {
      get { return "OpenFileLocationButton"; }
    }

    public static string Options
    {
      get { return "Options"; }
    }

    public static string Original
    {
      get { return "Original"; }
    }

    public static string OverwriteButton
    {
      get { return "OverwriteButton"; }
    }

    public static string Parameters
    {
      get { return "Parameters"; }
    }

    public static string PartitionInfo
    {
      get { return "PartitionInfo"; }
    }

    public static string Procedure
    {
      get { return "Procedure"; }
    }

    public static string Profiler
    {
      get { return "Profiler"; }
    }

    public static string QuantitiesOf
    {
      get { return "QuantitiesOf"; }
    }

    public static string Ready
    {
      get { return "Ready"; }
    }

    public static string RegularExpressions
    {
      get { return "RegularExpressions"; }
    }

    public static string RetryButton
    {
      get { return "RetryButton"; }
    }

    public static string Rollback
    {
      get { return "Rollback"; }
    }

    public static string RunInstallationButton
    {
      get { return "RunInstallationButton"; }
    }

    public static string SaveAsButton
    {
      get { return "SaveAsButton"; }
    }

    public static string SaveButton
    {
      get { return "SaveButton"; }
    }

    public static string ScompFileFilter
    {
      get { return "ScompFileFilter"; }
    }

    public static string Source
    {
      get { return "Source"; }
    }

    public static string Sql
    {
      get { return "Sql"; }
    }

    public static string Stop
    {
      get { return "Stop"; }
    }

    public static string Strings
    {
      get { return "Strings"; }
    }

    public static string Sum
    {
      get { return "Sum"; }
    }

    public static string Table
    {
      get { return "Table"; }
    }

    public static string TableMenu
    {
      get { return "TableMenu"; }
    }

    public static string Target
    {
      get { return "Target"; }
    }

    public static string Text
    {
      get { return "Text"; }
    }

    public static string TextFileFilter
    {
      get { return "TextFileFilter|*.txt"; }
    }

    public static string Type
    {
      get { return "Type"; }
    }

    public static string Udf
    {
      get { return "Udf"; }
    }

    public static string Unknown
    {
      get { return "Unknown"; }
    }

    public static string Upper
    {
      get { return "Upper"; }
    }

    public static string UserSettingsFileFilter
    {
      get { return "UserSettingsFileFilter|*.settings"; }
    }

    public static string Version
    {
      get { return "Version"; }
    }

    public static string View
    {
      get { return "View"; }
    }

    public static string ViewOptions
    {
      get { return "ViewOptions"; }
    }

    public static string Warning
    {
      get { return "Warning"; }
    }

    public static string Wildcards
    {
      get { return "Wildcards"; }
    }

    public static string XmlFileFilter
    {
      get { return "XmlFileFilter|*.xml"; }
    }

    public static string YesButton
    {
      get { return "YesButton"; }
    }

    public static string YesToAllButton
    {
      get { return "YesToAllButton"; }
    }
  }
}
