/*
 * Extends the generic metadata object with an API name, a virtual flag, an aggregate field and a
 * parent, and makes every field it creates a FreshBooksMetadataField.
 */
namespace Devart.Data.FreshBooks
{
  internal sealed class FreshBooksMetadataObject : MetadataObject
  {
    internal FreshBooksMetadataObject(FreshBooksMetadata metadata)
      : base(metadata)
    {
    }

    protected override MetadataField CreateFieldInternal()
    {
      MetadataField field = new FreshBooksMetadataField();
      return field;
    }

    internal string ApiName { get; set; }

    /// <summary>
    /// When true, the select operation reads this object through FreshBooksLinesResultSet instead
    /// of FreshBooksResultSet.
    /// </summary>
    public bool Virtual { get; set; }

    public string AggregateField { get; set; }

    internal string Parent { get; set; }
  }
}
