/*
 * Holds the FreshBooks mapping data for one field: its API name, its XML parent nodes, an
 * identifier flag and an array object name.
 */
namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksMetadataField : MetadataField
  {
    internal bool IsComplexType
    {
      get
      {
        // A null or empty array both give false.
        var result = (ParentNodes != null && ParentNodes.Length > 0);
        return result;
      }
    }

    internal string ApiName { get; set; }

    internal string[] ParentNodes { get; set; }

    internal bool Identifier { get; set; }

    public string ArrayObject { get; set; }
  }
}
