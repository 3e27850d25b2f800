namespace Devart.SytaTor.DbObjectModels.SqlServer
{
  /// <summary>An XML index: primary or secondary (on its primary index), or selective with its promoted paths and namespaces.</summary>
  public class SqlXmlIndexModel : SqlIndexModel
  {
    public SqlXmlIndexModel(ObjectModelName name, ILocation location)
      : base(name, null, location)
    {
    }

    public string XmlIndexType { get; set; }

    public System.Collections.Generic.Dictionary<string, string> XmlNamespaces { get; } = new System.Collections.Generic.Dictionary<string, string>();

    public System.Collections.Generic.List<PromotedNodePathItem> PromotedNodesPath { get; } = new System.Collections.Generic.List<PromotedNodePathItem>();
  }
}
