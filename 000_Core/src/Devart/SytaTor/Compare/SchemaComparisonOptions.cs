using Devart.Shell.Common.OptionGroup;

namespace Devart.SytaTor.Compare
{
  /// <summary>
  /// The options of a schema comparison and its script, handed to the objects' DDL generators. The options that
  /// callers set: IgnoreObjectTypeFilter (the source control's comparison; this engine has no type filter, so every
  /// kind it supports is compared either way), UseSubSchemaNamePrefix and ExcludeComments (the find object's script), BackupDatabase (off on a source control link).
  /// </summary>
  public class SchemaComparisonOptions : SimpleOptionGroup, ISchemaComparisonOptions
  {
    public SchemaComparisonOptions()
    {
      AddOption("IgnoreObjectTypeFilter", false);
      AddOption("UseSubSchemaNamePrefix", false);
      AddOption("ExcludeComments", false);
      AddOption("BackupDatabase", false);
    }
  }
}
