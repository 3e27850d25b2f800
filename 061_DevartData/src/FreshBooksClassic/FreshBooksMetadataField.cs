/*
 * Adds FreshBooks mapping data to a metadata field: the API element name, the parent nodes it is
 * nested under, an identifier flag and the name of a linked array object.
 */
namespace Devart.Data.FreshBooksClassic
{
  internal sealed class FreshBooksMetadataField : MetadataField
  {
    #region Properties

    /// <summary>
    /// True only when ParentNodes is non-null and has at least one entry.
    /// </summary>
    internal bool IsComplexType
    {
      get
      {
        return ParentNodes != null && ParentNodes.Length > 0;
      }
    }

    internal string ApiName { get; set; }

    internal string[] ParentNodes { get; set; }

    internal bool Identifier { get; set; }

    public string ArrayObject { get; set; }

    #endregion
  }
}
