namespace Devart.SytaTor.Repository
{
  /// <summary>
  /// The repository's progress messages.
  /// </summary>
  internal static class RepositorySR
  {
    public const string LoadingModelsInRepository = "Loading objects into the repository...";
    public const string BindingModels = "Binding objects...";
    public const string DescribeModelProgressMessage = "Describing {0} ({1})...";
    public const string DescribeProgressMessage = "Reading {0}...";
  }
}
