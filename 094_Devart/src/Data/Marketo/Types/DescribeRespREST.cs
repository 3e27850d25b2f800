/*
 * Holds a name and a read-only flag, nested under DescribeResponse.
 */
namespace Devart.Data.Marketo.Types
{
  internal class DescribeRespREST
  {
    public string name;
    public bool readOnly;
  }
}
