/*
 * Holds the source database name and the include-data and drop-if-exists choices as plain settable
 * properties.
 */
namespace Devart.SytaTor.SchemaTools.CopyDatabase
{
  internal class CopyDatabaseWizardSessionModel
  {
    public string SourceDatabase { get; set; }

    public bool IncludeData { get; set; }

    public bool DropIfExists { get; set; }
  }
}
