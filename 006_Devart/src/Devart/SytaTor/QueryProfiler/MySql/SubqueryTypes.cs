/*
 * Lists subquery placement kinds, numbered from 0, so SQ_SELECT_LIST is the default.
 */
namespace Devart.SytaTor.QueryProfiler.MySql
{
  public enum SubqueryTypes
  {
    SQ_SELECT_LIST,
    SQ_UPDATE_VALUE,
    SQ_INSERT_VALUES,
    SQ_INSERT_UPDATE,
    SQ_HAVING,
    SQ_OPTIMIZED_AWAY,
    SQ_ORDER_BY,
    SQ_GROUP_BY,
    SQ_MATERIALIZED_FROM_SUBQUERY,
  }
}
