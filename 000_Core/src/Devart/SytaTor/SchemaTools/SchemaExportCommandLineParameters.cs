namespace Devart.SytaTor.SchemaTools
{
  /// <summary>
  /// The switches of the schema export command line that the command line editor's fields edit (013's converters):
  /// the project file, beside the connection, database and output file of the connectable command line.
  /// </summary>
  public class SchemaExportCommandLineParameters : ConnectableCommandLineParameters
  {
    public string ProjectFile { get; set; }
  }
}
