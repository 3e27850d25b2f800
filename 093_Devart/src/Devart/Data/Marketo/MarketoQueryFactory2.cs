using System;
using Devart.Data.Expressions;
using Devart.Data.Marketo;
namespace Devart.Data.Marketo
{
  internal static class MarketoQueryFactory2
  {
    /// <summary>
    /// Cardinality.h maps to MarketoInsertQuery; b and c share MarketoStandardQuery; d and e share
    /// a batch query in mode b. Any other value throws.
    /// </summary>
    public static MarketoCommandBase CreateInsertQuery(Cardinality cardinality, MarketoObject obj, SqlInsert insert, IParameterCollection parameters)
    {
      switch (cardinality)
      {
      case Cardinality.h:
        return new MarketoInsertQuery(obj, insert, parameters, false);
      case Cardinality.b:
      case Cardinality.c:
        return new MarketoStandardQuery(obj, insert, parameters);
      case Cardinality.d:
      case Cardinality.e:
        return new MarketoBatchQuery(obj, insert, parameters, MarketoBatchMode.b);
      default:
        throw new NotImplementedException("MarketoQueryFactory() incomplete");
      }
    }

    /// <summary>
    /// Each cardinality chooses a command type and its update and batch modes. Batch queries pair
    /// update mode b or c with batch mode a or b, which gives the four cases d, e, f and g.
    /// Cardinality.i and j choose a content update with the flag true or false. Cardinality.a and
    /// any other value throw, so a group key must never reach this method unless it has its own
    /// case.
    /// </summary>
    public static MarketoCommandBase CreateUpdateQuery(Cardinality cardinality, MarketoObject obj, SqlUpdate update, IParameterCollection parameters)
    {
      switch (cardinality)
      {
      case Cardinality.h:
        return new MarketoInsertQuery(obj, update, parameters, MarketoUpdateMode.a);
      case Cardinality.b:
        return new MarketoStandardQuery(obj, update, parameters, MarketoUpdateMode.b);
      case Cardinality.c:
        return new MarketoStandardQuery(obj, update, parameters, MarketoUpdateMode.c);
      case Cardinality.d:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.b, MarketoBatchMode.b);
      case Cardinality.g:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.b, MarketoBatchMode.a);
      case Cardinality.f:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.c, MarketoBatchMode.a);
      case Cardinality.e:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.c, MarketoBatchMode.b);
      case Cardinality.i:
        return new ContentUpdateCommand(obj, update, parameters, true);
      case Cardinality.j:
        return new ContentUpdateCommand(obj, update, parameters, false);
      default:
        throw new NotImplementedException("MarketoQueryFactory() incomplete");
      }
    }
  }
}
