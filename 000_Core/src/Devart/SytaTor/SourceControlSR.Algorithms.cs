namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of 020's source control steps and their progress (UIUtils) that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static partial class SourceControlSR
  {
    public static string AlgorithmItemUpdateDf
    {
      get { return "AlgorithmItemUpdateDf"; }
    }

    public static string AlgorithmStatusCheckin
    {
      get { return "AlgorithmStatusCheckin"; }
    }

    public static string AlgorithmStatusCheckout
    {
      get { return "AlgorithmStatusCheckout"; }
    }

    public static string AlgorithmStatusDependencies
    {
      get { return "AlgorithmStatusDependencies"; }
    }

    public static string AlgorithmStatusRefresh
    {
      get { return "AlgorithmStatusRefresh"; }
    }

    public static string AlgorithmStatusRevert
    {
      get { return "AlgorithmStatusRevert"; }
    }

    public static string AlgorithmStatusUndo
    {
      get { return "AlgorithmStatusUndo"; }
    }

    public static string AlgorithmStatusUpdateDf
    {
      get { return "AlgorithmStatusUpdateDf"; }
    }

    public static string AlgorithmTypeCheckin
    {
      get { return "AlgorithmTypeCheckin"; }
    }

    public static string AlgorithmTypeCheckout
    {
      get { return "AlgorithmTypeCheckout"; }
    }

    public static string AlgorithmTypeDependencies
    {
      get { return "AlgorithmTypeDependencies"; }
    }

    public static string AlgorithmTypeRefresh
    {
      get { return "AlgorithmTypeRefresh"; }
    }

    public static string AlgorithmTypeRevert
    {
      get { return "AlgorithmTypeRevert"; }
    }

    public static string AlgorithmTypeUndo
    {
      get { return "AlgorithmTypeUndo"; }
    }

    public static string DataSourceTypeDatabase
    {
      get { return "DataSourceTypeDatabase"; }
    }

    public static string DataSourceTypeDatabaseFolder
    {
      get { return "DataSourceTypeDatabaseFolder"; }
    }

    public static string DataSourceTypeSourceFolder
    {
      get { return "DataSourceTypeSourceFolder"; }
    }

    public static string TaskInfoBuildDependencies
    {
      get { return "TaskInfoBuildDependencies"; }
    }

    public static string TaskInfoCheckin
    {
      get { return "TaskInfoCheckin"; }
    }

    public static string TaskInfoCheckout
    {
      get { return "TaskInfoCheckout"; }
    }

    public static string TaskInfoCompare
    {
      get { return "TaskInfoCompare"; }
    }

    public static string TaskInfoGetAdditionalDependencies
    {
      get { return "TaskInfoGetAdditionalDependencies"; }
    }

    public static string TaskInfoOneWayCompare
    {
      get { return "TaskInfoOneWayCompare"; }
    }

    public static string TaskInfoOtherOperations
    {
      get { return "TaskInfoOtherOperations"; }
    }

    public static string TaskInfoRefreshDatabaseFolderRepository
    {
      get { return "TaskInfoRefreshDatabaseFolderRepository"; }
    }

    public static string TaskInfoRefreshDatabaseRepository
    {
      get { return "TaskInfoRefreshDatabaseRepository"; }
    }

    public static string TaskInfoRefreshSourceFolderRepository
    {
      get { return "TaskInfoRefreshSourceFolderRepository"; }
    }

    public static string TaskInfoRevert
    {
      get { return "TaskInfoRevert"; }
    }

    public static string TaskInfoSynchronize
    {
      get { return "TaskInfoSynchronize"; }
    }

    public static string TaskInfoThreeWayCompare
    {
      get { return "TaskInfoThreeWayCompare"; }
    }

    public static string ChangeTypeConflictDisplayText
    {
      get { return "ChangeTypeConflictDisplayText"; }
    }
  }
}
