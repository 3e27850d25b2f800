using PlanOp = Devart.SytaTor.QueryProfiler.MySql.PlanOperations;

namespace Devart.SytaTor.QueryProfiler.MySql.Internal
{
  /// <summary>
  /// The image of a plan node on the profiler's plan diagram (ProfilerImageRepository's ids 4500 to
  /// 4584, 2109 the default): by its node type, then its join type or subquery type; the mapping
  /// of the other version of the plan model (Tk1e's PlanNodeViewModel, left out).
  /// </summary>
  internal static class PlanNodeImages
  {
      public static int Of(PlanNode node) => node.NodeType switch
      {
          PlanOp.TABLE_SCAN when node.HasProperty("join_type") => node.GetProperty<string>("join_type") switch
          {
              "ALL" or "system" => 4553,
              "ref"             => 4567,
              "index"           => 4521,
              "eq_ref"          => 4541,
              "const"           => 4514,
              "UNKNOWN"         => 4584,
              _                 => 4521
          },
          PlanOp.TABLE_SCAN                                 => 4553,
          PlanOp.SAMPLE_SCAN                                => 4553,
          (PlanOp.INDEX_SCAN or PlanOp.INDEX_DISTANCE_SCAN)   => 4521,
          (PlanOp.REF or PlanOp.REF_OR_NULL)                 => 4567,
          (PlanOp.EQ_REF or PlanOp.PUSHED_JOIN_REF)          => 4541,
          PlanOp.FULL_TEXT_SEARCH                           => 4521,
          PlanOp.CONST_TABLE                                => 4514,
          PlanOp.MRR                                        => 4522,
          PlanOp.FOLLOW_TAIL                                => 2109,
          PlanOp.INDEX_RANGE_SCAN                           => 4521,
          PlanOp.INDEX_MERGE                                => 4508,
          PlanOp.ROWID_INTERSECTION                         => 4508,
          PlanOp.ROWID_UNION                                => 4513,
          PlanOp.INDEX_SKIP_SCAN                            => 2109,
          PlanOp.GROUP_INDEX_SKIP_SCAN                      => 2109,
          PlanOp.DYNAMIC_INDEX_RANGE_SCAN                   => 4521,
          PlanOp.TABLE_VALUE_CONSTRUCTOR                    => 4570,
          PlanOp.FAKE_SINGLE_ROW                            => 4570,
          PlanOp.ZERO_ROWS                                  => 4542,
          PlanOp.ZERO_ROWS_AGGREGATED                       => 4542,
          PlanOp.MATERIALIZED_TABLE_FUNCTION                => 4583,
          PlanOp.UNQUALIFIED_COUNT                          => 4542,
          PlanOp.NESTED_LOOP_JOIN                           => 4529,
          PlanOp.NESTED_LOOP_SEMIJOIN_WITH_DUPLICATE_REMOVAL=> 4529,
          PlanOp.BKA_JOIN => node.HasProperty("join_type") ? node.GetProperty<string>("join_type") switch
          {
              "BNL"  => 4529,
              "BNLH" => 4518,
              "BKA"  => 4531,
              "BKAH" => 4531,
              _      => 4529
          } : 4531,
          PlanOp.HASH_JOIN                  => 4518,
          PlanOp.FILTER                     => 4516,
          (PlanOp.GROUP or PlanOp.SORT)       => 4546,
          PlanOp.AGGREGATE                  => 4548,
          PlanOp.TEMPTABLE_AGGREGATE        => 4548,
          PlanOp.LIMIT_OFFSET               => 4526,
          PlanOp.STREAM                     => 4548,
          PlanOp.MATERIALIZE                => 4583,
          PlanOp.MATERIALIZE_INFORMATION_SCHEMA_TABLE => 4583,
          PlanOp.APPEND                     => 4513,
          PlanOp.WINDOW                     => 4554,
          PlanOp.WEEDOUT                    => 4550,
          PlanOp.REMOVE_DUPLICATES          => 2109,
          PlanOp.REMOVE_DUPLICATES_ON_INDEX => 2109,
          PlanOp.ALTERNATIVE                => 4562,
          PlanOp.CACHE_INVALIDATOR          => 2109,
          PlanOp.DELETE_ROWS                => 4581,
          PlanOp.UPDATE_ROWS                => 4555,
          PlanOp.INSERT_VALUES              => 4552,
          PlanOp.SelectStatement            => 4563,
          PlanOp.InsertStatement            => 4579,
          PlanOp.UpdateStatement            => 4580,
          PlanOp.DeleteStatement            => 4581,
          PlanOp.ReplaceStatement           => 4580,
          PlanOp.QueryBlock when node.HasProperty("subquery_type") => node.GetProperty<
                  SubqueryTypes>("subquery_type") switch
          {
              SubqueryTypes.SQ_MATERIALIZED_FROM_SUBQUERY => 4583,
              SubqueryTypes.SQ_GROUP_BY                   => 4546,
              SubqueryTypes.SQ_ORDER_BY                   => 4546,
              SubqueryTypes.SQ_INSERT_UPDATE              => 4552,
              SubqueryTypes.SQ_UPDATE_VALUE               => 4555,
              SubqueryTypes.SQ_SELECT_LIST                => 4563,
              SubqueryTypes.SQ_HAVING                     => 4516,
              SubqueryTypes.SQ_INSERT_VALUES              => 4552,
              SubqueryTypes.SQ_OPTIMIZED_AWAY             => 4560,
              _                                           => 4570
          },
          PlanOp.QueryBlock => 4570,
          _               => 2109
      };
  }
}
