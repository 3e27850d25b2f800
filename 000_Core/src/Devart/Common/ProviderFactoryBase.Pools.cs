using System.Collections.Generic;

namespace Devart.Common
{
  internal abstract partial class ProviderFactoryBase
  {
    /// <summary>Empties every pool of this factory (DB2Connection.ClearPool): the idle internal connections are closed.</summary>
    public void ClearAll()
    {
      List<SchemaRequest> idle = new List<SchemaRequest>();
      lock (shared)
      {
        foreach (Stack<SchemaRequest> stack in pooled.Values)
          idle.AddRange(stack);
        pooled.Clear();
      }
      foreach (SchemaRequest connection in idle)
        connection.Close();
    }
  }
}
