using System.ComponentModel;

using Devart.Data;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;


namespace Devart.Data.BigQuery
{
  /// <summary>
  /// BigQueryParameterCollection is a collection of BigQueryParameter objects.
  /// </summary>

  [ListBindable(false)]
  internal sealed class BigQueryParameterCollection: ParameterCollection3<BigQueryParameter>
  {
    /// <summary>
    /// Binds the collection to its owning command, which the base collection reports back through
    /// GetParentCommand.
    /// </summary>
    internal BigQueryParameterCollection(BigQueryCommand container) : base(container) 
		{
		}
	}
}
