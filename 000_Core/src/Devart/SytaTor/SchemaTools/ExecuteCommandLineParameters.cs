using System.Text;

namespace Devart.SytaTor.SchemaTools
{
  /// <summary>
  /// The switches of the execute script (and schema import) command line that the command line editor's fields
  /// edit (013's converters): the script's encoding, the password of a zipped script and the project file, beside the
  /// connection, database and input file of the connectable command line.
  /// </summary>
  public class ExecuteCommandLineParameters : ConnectableCommandLineParameters
  {
    public Encoding Encoding { get; set; }

    public string ZipPassword { get; set; }

    public string ProjectFile { get; set; }
  }
}
