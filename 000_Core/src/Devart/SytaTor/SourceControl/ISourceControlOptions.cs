using Devart.Shell;

namespace Devart.SytaTor.SourceControl
{
  /// <summary>
  /// The options of one database's link to source control (020's SourceControlOptionsBase): the scripts folders,
  /// whether dependencies go with the chosen objects, and the schema comparison's options.
  /// </summary>
  public interface ISourceControlOptions : IOptionGroup
  {
    string SourceFolderPath { get; set; }

    string DatabaseFolderPath { get; set; }

    bool IncludeDependencies { get; set; }

    ISchemaComparisonOptions SchemaComparisonOptions { get; }
  }
}
