/*
 * Plain field holder for one result entry with status, reasons and identifiers.
 */
#nullable disable
namespace Devart.Data.Marketo.Types
{
  internal class MarketoResult
  {
    public ResultStatus status;
    public int seq;
    public int id;
    public Error[] reasons;
    public string marketoGUID;
  }
}
