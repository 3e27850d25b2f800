using System;

namespace Devart.Data
{
  /// <summary>
  /// The provider's part of TempTableReaderBase (080 TempTableReaderBase.cs holds the rest):
  /// CreateReader hands composite plans and row buffers to its own readers and every other
  /// expression to CreateDefaultReader, which the provider overrides to read the expression from
  /// its service. A query that reads nothing from a service (InformationSchemaQuery builds its
  /// rows in memory) keeps this default, which reads no such expression.
  /// </summary>
  abstract partial class TempTableReaderBase<T, P>
  {
    protected virtual RecordReaderBase CreateDefaultReader(T provider, ISchemaProvider table, ColumnInfoCollection fields, ExpressionBase expression, IParameterCollection parameters)
    {
      throw new NotSupportedException(string.Format("{0} reads no {1} expression.", GetType().Name, expression == null ? "null" : expression.GetType().Name));
    }
  }
}
