namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A file of a CLR assembly: its name and either its bytes or the path it is read from.</summary>
  public class AssemblyFile
  {
    public string FileName { get; set; }

    public byte[] BinarySource { get; set; }

    public string FilePath { get; set; }
  }
}
