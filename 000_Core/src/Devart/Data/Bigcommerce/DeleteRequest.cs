namespace Devart.Data.Bigcommerce
{
  /// <summary>The resource path of a Bigcommerce DELETE (080 RequestBuilder.BuildDelete).</summary>
  internal sealed class DeleteRequest : ApiCommand
  {
  }
}
