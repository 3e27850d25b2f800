/*
 * Pairs a MarketoErrorCode with its message; MarketoException formats and collects these.
 */
namespace Devart.Data.Marketo.Types
{
  internal class Error
  {
    public MarketoErrorCode code;
    public string message;
  }
}
