/*
 * Metadata object for a FreshBooks entity whose fields are created as FreshBooksMetadataField,
 * carrying an API name, a virtual flag, an aggregate field name and a parent name.
 */
namespace Devart.Data.FreshBooksClassic
{
  internal sealed class FreshBooksMetadataObject : MetadataObject
  {
    internal FreshBooksMetadataObject(FreshBooksMetadata metadata)
      : base(metadata)
    {
    }

    protected override MetadataField CreateFieldInternal()
    {
      return new FreshBooksMetadataField();
    }

    internal string ApiName { get; set; }

    public bool Virtual { get; set; }

    public string AggregateField { get; set; }

    internal string Parent { get; set; }
  }
}
