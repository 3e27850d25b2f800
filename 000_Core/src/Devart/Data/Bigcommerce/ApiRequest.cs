namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// A Bigcommerce read request (080 RequestBuilder.BuildSelect, VirtualQuery): the resource path and query text
  /// with its parameter placeholders, built as ParameterBase builds request text; FieldParameter is one.
  /// </summary>
  internal class ApiRequest : ParameterBase
  {
  }
}
