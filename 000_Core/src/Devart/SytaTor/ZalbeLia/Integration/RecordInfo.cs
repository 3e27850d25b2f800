namespace Devart.SytaTor.ZalbeLia.Integration
{
  /// <summary>One expression that a title template may hold: its name as written in the template and its caption.</summary>
  public class RecordInfo
  {
    public RecordInfo(string name, string caption)
    {
      Name = name;
      Caption = caption;
    }

    public string Name { get; private set; }

    public string Caption { get; private set; }
  }
}
