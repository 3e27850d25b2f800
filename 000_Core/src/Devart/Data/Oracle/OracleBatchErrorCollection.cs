using System.Collections.ObjectModel;

namespace Devart.Data.Oracle
{
  /// <summary>The errors of an array-bound statement's run that an OracleException carries (ExecuteResponse).</summary>
  public sealed class OracleBatchErrorCollection : ReadOnlyCollection<OracleBatchError>
  {
    public OracleBatchErrorCollection(OracleBatchError[] errors) : base(errors)
    {
    }
  }
}
