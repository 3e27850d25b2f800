/*
 * Exposes the current row of an ExecutionResult as parameters. The constructor adds one parameter
 * per result field, named by its alias or else its name. Each ReadRow copies that row's values in,
 * with DBNull becoming null. As a p, it lets ExecuteRowCount run a command once per row.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data
{
  internal sealed class ReaderParameterSource : ParameterCollection, p, CommandContext, IEnumerable<MailChimpField>, IEnumerable
  {
    private ExecutionResult result;

    internal ReaderParameterSource(ExecutionResult A_0)
    {
      this.result = A_0;
      foreach (ResultColumn column in A_0.GetFields())
        this.Add(column.Alias ?? column.Name, column.DbType);
    }

    public bool ReadRow()
    {
      if (this.result.IsLoaded())
      {
        for (int index = 0; index < this.result.FieldCount; ++index)
          this.GetByName(this.result.GetName(index)).bu8(this.result.IsDBNull(index) ? (object) null : this.result.GetValue(index));
        return true;
      }
      return false;
    }
  }
}
