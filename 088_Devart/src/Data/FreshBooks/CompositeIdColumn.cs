/*
 * Builds a composite record key from the ID column's value and a dependent line number joined by a
 * dash, and can pick whichever of two key pairs has the larger Value.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Devart.Data.FreshBooks {
  internal partial class CompositeIdColumn : RecordJsonExporter {
    private HashSet<int> _LineNumbers;

    public CompositeIdColumn(TableDefinition table, RequestContext context)
      : base(table, context) {
      _LineNumbers = new HashSet<int>();
    }

    public override TKey GetId<TKey>(IParameterCollection recordInfo) {
      if(idColumnIndex == -1)
        throw new InvalidOperationException("Invalid parameter index for ID column.");

      var idLineNumber = Convert.ToInt32(recordInfo[idColumnIndex].Value);
      var dependantId = GetDependantLineNumber(recordInfo);

      // Example: an ID value of 12 and a dependent number of 3 give "12-3", which is then
      // converted to TKey.
      var key = string.Format("{0}-{1}", idLineNumber, dependantId);
      return (TKey)Convert.ChangeType(key, typeof(TKey));
    }

    /// <summary>
    /// Compares the pairs by Value; on a tie NewKey is returned.
    /// </summary>
    static KeyValuePair<int, int> GetMaxKey(KeyValuePair<int, int> PrevKey, KeyValuePair<int, int> NewKey) {
      if(PrevKey.Value > NewKey.Value)
        return PrevKey;

      return NewKey;
    }
  }
}
