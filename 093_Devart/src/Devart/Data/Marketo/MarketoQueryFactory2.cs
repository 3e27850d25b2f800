using System;
using Devart.Data.Expressions;
using Devart.Data.Marketo;
namespace Devart.Data.Marketo
{
  internal static class MarketoQueryFactory2
  {
    /// <summary>
    /// SpecialUpdateQueryType.h maps to MarketoInsertQuery; b and c share MarketoStandardQuery; d and e share
    /// a batch query in mode MarketoDateTime. Any other value throws.
    /// </summary>
    public static MarketoCommandBase CreateInsertQuery(SpecialUpdateQueryType cardinality, MarketoObject obj, SqlInsert insert, IParameterCollection parameters)
    {
      switch (cardinality)
      {
      case SpecialUpdateQueryType.h:
        return new MarketoInsertQuery(obj, insert, parameters, false);
      case SpecialUpdateQueryType.b:
      case SpecialUpdateQueryType.c:
        return new MarketoStandardQuery(obj, insert, parameters);
      case SpecialUpdateQueryType.d:
      case SpecialUpdateQueryType.e:
        return new MarketoBatchQuery(obj, insert, parameters, MarketoBatchMode.MarketoDateTime);
      default:
        throw new NotImplementedException("MarketoQueryFactory() incomplete");
      }
    }

    /// <summary>
    /// Each cardinality chooses a command type and its update and batch modes. Batch queries pair
    /// update mode CreateSubObj or PopObjUri with batch mode UpperMarketoId or MarketoDateTime, which gives the four cases d, e, f and g.
    /// SpecialUpdateQueryType.i and j choose a content update with the flag true or false. SpecialUpdateQueryType.None and
    /// any other value throw, so a group key must never reach this method unless it has its own
    /// case.
    /// </summary>
    public static MarketoCommandBase CreateUpdateQuery(SpecialUpdateQueryType cardinality, MarketoObject obj, SqlUpdate update, IParameterCollection parameters)
    {
      switch (cardinality)
      {
      case SpecialUpdateQueryType.h:
        return new MarketoInsertQuery(obj, update, parameters, MarketoUpdateMode.CreateObj);
      case SpecialUpdateQueryType.b:
        return new MarketoStandardQuery(obj, update, parameters, MarketoUpdateMode.CreateSubObj);
      case SpecialUpdateQueryType.c:
        return new MarketoStandardQuery(obj, update, parameters, MarketoUpdateMode.PopObjUri);
      case SpecialUpdateQueryType.d:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.CreateSubObj, MarketoBatchMode.MarketoDateTime);
      case SpecialUpdateQueryType.g:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.CreateSubObj, MarketoBatchMode.UpperMarketoId);
      case SpecialUpdateQueryType.f:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.PopObjUri, MarketoBatchMode.UpperMarketoId);
      case SpecialUpdateQueryType.e:
        return new MarketoBatchQuery(obj, update, parameters, MarketoUpdateMode.PopObjUri, MarketoBatchMode.MarketoDateTime);
      case SpecialUpdateQueryType.i:
        return new ContentUpdateCommand(obj, update, parameters, true);
      case SpecialUpdateQueryType.j:
        return new ContentUpdateCommand(obj, update, parameters, false);
      default:
        throw new NotImplementedException("MarketoQueryFactory() incomplete");
      }
    }
  }
}
