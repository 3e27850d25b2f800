namespace Devart.Shell.Common.HttpHandler
{
  /// <summary>
  /// The result code that the update server puts at the start of its answer ("xxN;...").
  /// Stand-in: the server's protocol is in no file of the project, so these numbers are this
  /// stand-in's own; UpdateHelper maps the names to its messages.
  /// </summary>
  public enum ResultCode
  {
    Success = 0,
    FileNotFound = 1,
    ServerNotAnswer = 2,
    SecurityError = 3,
    ProductNotFound = 4,
    ProductNoPermission = 5
  }
}
