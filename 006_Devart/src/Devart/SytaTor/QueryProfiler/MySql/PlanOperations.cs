/*
 * Lists the kinds of nodes a MySQL query plan can hold, from row operations through
 * statement-level kinds to a fallback.
 */
namespace Devart.SytaTor.QueryProfiler.MySql
{
  /// <summary>
  /// Members take implicit values counting up from 0 in declaration order, so
  /// default(PlanOperations) is TABLE_SCAN, not Unknown, and inserting a member shifts every later
  /// number.
  /// </summary>
  public enum PlanOperations
  {
    TABLE_SCAN,
    SAMPLE_SCAN,
    INDEX_SCAN,
    INDEX_DISTANCE_SCAN,
    REF,
    REF_OR_NULL,
    EQ_REF,
    PUSHED_JOIN_REF,
    FULL_TEXT_SEARCH,
    CONST_TABLE,
    MRR,
    FOLLOW_TAIL,
    INDEX_RANGE_SCAN,
    INDEX_MERGE,
    ROWID_INTERSECTION,
    ROWID_UNION,
    INDEX_SKIP_SCAN,
    GROUP_INDEX_SKIP_SCAN,
    DYNAMIC_INDEX_RANGE_SCAN,
    TABLE_VALUE_CONSTRUCTOR,
    FAKE_SINGLE_ROW,
    ZERO_ROWS,
    ZERO_ROWS_AGGREGATED,
    MATERIALIZED_TABLE_FUNCTION,
    UNQUALIFIED_COUNT,
    NESTED_LOOP_JOIN,
    NESTED_LOOP_SEMIJOIN_WITH_DUPLICATE_REMOVAL,
    BKA_JOIN,
    HASH_JOIN,
    FILTER,
    GROUP,
    SORT,
    AGGREGATE,
    TEMPTABLE_AGGREGATE,
    LIMIT_OFFSET,
    STREAM,
    MATERIALIZE,
    MATERIALIZE_INFORMATION_SCHEMA_TABLE,
    APPEND,
    WINDOW,
    WEEDOUT,
    REMOVE_DUPLICATES,
    REMOVE_DUPLICATES_ON_INDEX,
    ALTERNATIVE,
    CACHE_INVALIDATOR,
    DELETE_ROWS,
    UPDATE_ROWS,
    REPLACE_VALUES,
    INSERT_VALUES,
    /// <summary>
    /// Statement kinds and QueryBlock follow the upper-case operations and use PascalCase instead.
    /// </summary>
    SelectStatement,
    InsertStatement,
    UpdateStatement,
    DeleteStatement,
    ReplaceStatement,
    QueryBlock,
    /// <summary>
    /// Unknown is last, so it holds the largest value, 55.
    /// </summary>
    Unknown,
  }
}
