namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>A path that a selective XML index promotes: its name, node path, type and length.</summary>
  public class PromotedNodePathItem
  {
    public PathType Type { get; set; }

    public string PathName { get; set; }

    public string NodePath { get; set; }

    public string XsdType { get; set; }

    public bool IsSingleton { get; set; }

    public int Maxlenght { get; set; }
  }
}
