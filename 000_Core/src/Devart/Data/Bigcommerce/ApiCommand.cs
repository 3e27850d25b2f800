namespace Devart.Data.Bigcommerce
{
  /// <summary>
  /// A Bigcommerce write request's resource path with its parameter placeholders (080 RequestBuilder.BuildDelete,
  /// DeleteCommand2), built as ParameterBase builds request text.
  /// </summary>
  internal class ApiCommand : ParameterBase
  {
  }
}
