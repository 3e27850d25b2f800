/*
 * Holds one described field; its name and read-only flag come from the nested rest object.
 */
namespace Devart.Data.Marketo.Types
{
  [System.Diagnostics.DebuggerDisplay("{rest.name} [{displayName}] : {dataType}, RO={rest.readOnly}")]
  internal class DescribeResponse
  {
    public int id;
    public string displayName;
    public string dataType;
    public int length;
    public DescribeRespREST rest;
  }
}
