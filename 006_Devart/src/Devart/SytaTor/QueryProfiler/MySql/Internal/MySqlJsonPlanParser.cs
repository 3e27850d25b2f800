/*
 * Turns a MySQL JSON execution plan into a tree of PlanNode objects. ReadNode walks the JSON token
 * by token and keeps the nodes being built on the inherited nodeStack: an object opens a node,
 * recognized property names are copied onto the top node, and the matching EndObject pops that
 * node and attaches it to its parent. The four private mapping methods turn MySQL's string codes
 * for statement, access, index-access and join kinds into PlanOperations values, report any code
 * they do not recognize to telemetry, and yield Unknown for it. Parse is the public entry point
 * and hands the work to the base class's ParsePlan.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Devart.SytaTor.QueryProfiler;
using PlanOps = Devart.SytaTor.QueryProfiler.MySql.PlanOperations;
namespace Devart.SytaTor.QueryProfiler.MySql.Internal {
internal sealed class MySqlJsonPlanParser : JsonPlanParserBase {
public PlanNode Parse ( string json ) { return ParsePlan ( json, "V2" ); }
protected override void ReadNode ( JsonTextReader reader ) {
// The bottom node is a container root, pushed only while the stack is empty. Statement-level
// values are written to it through Last(), which on a stack enumerated from the top returns this
// first-pushed node.
if ( nodeStack.Count == 0 ) nodeStack.Push ( new PlanNode () );
// A call made with the reader on an object start opens a node for that object. On the first call
// both the root and the top-level object's node are pushed, so the top-level object becomes the
// root's child.
if ( reader.TokenType == JsonToken.StartObject ) nodeStack.Push ( new PlanNode () );
while ( reader.Read() ) {
if ( reader.TokenType == JsonToken.PropertyName ) {
var propertyName = (string) reader.Value;
switch ( propertyName ) {
case "estimated_first_row_cost":
	// The value is not consumed here: the next Read returns the number token, which matches
	// neither branch below and so is ignored.
	continue;
case "query":
	// The query text belongs to the whole statement, so it goes on the root rather than the
	// current node.
	nodeStack.Last().QueryText = reader.ReadAsString();
	continue;
case "operation":
	nodeStack.Peek().SetProperty ( "operation", reader.ReadAsString() );
	continue;
case "message":
	nodeStack.Peek().SetProperty ( "message", reader.ReadAsString() );
	continue;
case "table_name":
	nodeStack.Peek().SetProperty ( "table_name", reader.ReadAsString() );
	continue;
case "alias":
	nodeStack.Peek().SetProperty ( "alias", reader.ReadAsString() );
	continue;
case "index_name":
	nodeStack.Peek().SetProperty ( "index_name", reader.ReadAsString() );
	continue;
case "lookup_condition":
	nodeStack.Peek().SetProperty ( "lookup_condition", reader.ReadAsString() );
	continue;
case "schema_name":
	nodeStack.Peek().SetProperty ( "schema_name", reader.ReadAsString() );
	continue;
case "join_type":
	nodeStack.Peek().SetProperty ( "join_type", reader.ReadAsString() );
	continue;
case "estimated_total_cost":
	// Stored under the generic key "cost" rather than under the MySQL name.
	nodeStack.Peek().SetProperty( "cost", reader.ReadAsDouble() );
	continue;
case "estimated_rows":
	nodeStack.Peek().SetProperty ( "estimated_rows", reader.ReadAsDouble() );
	continue;
case "actual_rows":
	nodeStack.Peek().SetProperty ( "actual_rows", reader.ReadAsDouble() );
	continue;
case "actual_loops":
	nodeStack.Peek().SetProperty ( "actual_loops", reader.ReadAsInt32() );
	continue;
case "actual_last_row_ms":
	nodeStack.Peek().SetProperty ( "actual_last_row_ms", reader.ReadAsDouble() );
	continue;
case "actual_first_row_ms":
	nodeStack.Peek().SetProperty ( "actual_first_row_ms", reader.ReadAsDouble() );
	continue;
case "sort_fields":
	// Only a real array is read as a string list; any other token drops to the Skip after the
	// switch.
	if ( reader.Read() && reader.TokenType == JsonToken.StartArray ) {
		nodeStack.Peek().SetProperty ( "sort_fields", ReadStringArray ( reader ) );
		continue;
	}
	break;
case "key_columns":
	if ( reader.Read() && reader.TokenType == JsonToken.StartArray ) {
		nodeStack.Peek().SetProperty ( "key_columns", ReadStringArray ( reader ) );
		continue;
	}
	break;
case "query_type":
	// The statement kind is set on the root, like the query text.
	nodeStack.Last().SetProperty ( "NodeType", ParseQueryType(reader ) );
	continue;
case "access_type":
	nodeStack.Peek().SetProperty ( "NodeType", ParseAccessType(reader ) );
	// A temp-table aggregate also flags the node as using a temporary table, so one access_type
	// value sets two properties.
	if ( nodeStack.Peek().NodeType == PlanOps.TEMPTABLE_AGGREGATE ) {
		nodeStack.Peek().SetProperty ( "using_temporary_table", true );
		continue;
	}
	continue;
case "index_access_type":
	nodeStack.Peek().SetProperty ( "NodeType", ParseIndexAccessType(reader ) );
	continue;
case "join_algorithm":
	nodeStack.Peek().SetProperty ( "NodeType", ParseJoinAlgorithm(reader) );
	continue;
case "semijoin_strategy":
	// Only these two strategies change the node type. Other values are read and dropped, and any
	// type already set stays.
	switch ( reader.ReadAsString () ) {
	case "firstmatch_with_loosescan":
		nodeStack.Peek().SetProperty ( "NodeType", PlanOps.NESTED_LOOP_SEMIJOIN_WITH_DUPLICATE_REMOVAL );
		continue;
	case "weedout":
		nodeStack.Peek().SetProperty ( "NodeType", PlanOps.WEEDOUT );
		continue;
	}
	continue;
case "sampling_type":
	// Any sampling_type marks a sample scan. A scalar value is not read here and is passed over by
	// the next Read.
	nodeStack.Peek().SetProperty ( "NodeType", PlanOps.SAMPLE_SCAN );
	continue;
case "query_plan":
	// query_plan gets no node of its own: its properties are read into the current node, and its
	// EndObject is excluded from popping below.
	if ( reader.Read() && reader.TokenType == JsonToken.StartObject ) continue;
	break;
case "inputs":
case "inputs_from_select_list":
	// On a child array the method returns with the reader on the array start and leaves the
	// children to the caller. Any other token lets the loop read on.
	if ( !reader.Read() || reader.TokenType != JsonToken.StartArray ) continue;
	return;
}
// For an unlisted property, Skip consumes its whole value, nested objects and arrays included. In
// the break cases the value token has already been read, and Skip passes over it only if it opens
// a container.
reader.Skip();
}
else if ( reader.TokenType == JsonToken.EndObject && reader.Path != "query_plan" ) {
	var node = nodeStack.Pop();
	// UPDATE_ROWS is a fallback used only when no other property set a type. For example,
	// operation "Update t1" with no access_type becomes UPDATE_ROWS.
	if ( !node.HasProperty ( "NodeType" ) && node.HasProperty ( "operation" ) && node.GetProperty<string>( "operation" ).StartsWith ( "Update" ) )
		node.SetProperty ( "NodeType", PlanOps.UPDATE_ROWS );
	// The parent is whatever node is now on top; top-level nodes attach to the root.
	nodeStack.Peek().AddChild(node );
	// Closing any object other than query_plan ends this call.
	break;
}
}
}
/// <summary>
/// A null token reads as a null string, which the switch sends to the default branch.
/// </summary>
private PlanOps ParseQueryType ( JsonTextReader reader ) {
var sqlCmd = reader.ReadAsString ();
PlanOps result;
switch ( sqlCmd ) {
case "insert": result = PlanOps.InsertStatement; break;
case "replace": result = PlanOps.ReplaceStatement; break;
case "select": result = PlanOps.SelectStatement; break;
case "update": result = PlanOps.UpdateStatement; break;
case "delete": result = PlanOps.DeleteStatement; break;
default: result = ReportUnknownOperation ( sqlCmd ); break;
}
return result;
}
private PlanOps ParseJoinAlgorithm ( JsonTextReader reader ) {
var sqlCmd = reader.ReadAsString ();
PlanOps result;
switch ( sqlCmd ) {
case "nested_loop": result = PlanOps.NESTED_LOOP_JOIN; break;
case "batch_key_access": result = PlanOps.BKA_JOIN; break;
case "hash": result = PlanOps.HASH_JOIN; break;
default: result = ReportUnknownOperation ( sqlCmd ); break;
}
return result;
}
private PlanOps ParseIndexAccessType ( JsonTextReader reader ) {
var sqlCmd = reader.ReadAsString ();
PlanOps result;
switch ( sqlCmd ) {
case "index_scan": result = PlanOps.INDEX_SCAN; break;
case "index_merge": result = PlanOps.INDEX_MERGE; break;
// index_lookup maps to REF, as does access_type "lookup".
case "index_lookup": result = PlanOps.REF; break;
case "index_range_scan": result = PlanOps.INDEX_RANGE_SCAN; break;
case "dynamic_index_range_scan": result = PlanOps.DYNAMIC_INDEX_RANGE_SCAN; break;
case "index_skip_scan": result = PlanOps.INDEX_SKIP_SCAN; break;
case "group_index_skip_scan": result = PlanOps.GROUP_INDEX_SKIP_SCAN; break;
case "index_distance_scan": result = PlanOps.INDEX_DISTANCE_SCAN; break;
case "pushed_join_ref": result = PlanOps.PUSHED_JOIN_REF; break;
case "full_text_search": result = PlanOps.FULL_TEXT_SEARCH; break;
case "multi_range_read": result = PlanOps.MRR; break;
default: result = ReportUnknownOperation ( sqlCmd ); break;
}
return result;
}
/// <summary>
/// Access types cover table access methods and also non-join operators such as sort, limit and
/// window.
/// </summary>
private PlanOps ParseAccessType ( JsonTextReader reader ) {
var sqlCmd = reader.ReadAsString ();
PlanOps result;
switch ( sqlCmd ) {
case "table": result = PlanOps.TABLE_SCAN; break;
case "index": result = PlanOps.INDEX_SCAN; break;
case "lookup": result = PlanOps.REF; break;
case "constant_row": result = PlanOps.CONST_TABLE; break;
case "scan_new_records": result = PlanOps.FOLLOW_TAIL; break;
case "rowid_intersection": result = PlanOps.ROWID_INTERSECTION; break;
case "rowid_union": result = PlanOps.ROWID_UNION; break;
case "rows_fetched_before_execution": result = PlanOps.TABLE_VALUE_CONSTRUCTOR; break;
case "zero_rows": result = PlanOps.ZERO_ROWS; break;
case "zero_rows_aggregated": result = PlanOps.ZERO_ROWS_AGGREGATED; break;
case "materialized_table_function": result = PlanOps.MATERIALIZED_TABLE_FUNCTION; break;
case "count_rows": result = PlanOps.UNQUALIFIED_COUNT; break;
case "filter": result = PlanOps.FILTER; break;
case "sort": result = PlanOps.SORT; break;
case "aggregate": result = PlanOps.AGGREGATE; break;
case "temp_table_aggregate": result = PlanOps.TEMPTABLE_AGGREGATE; break;
case "limit": result = PlanOps.LIMIT_OFFSET; break;
case "stream": result = PlanOps.STREAM; break;
case "materialize": result = PlanOps.MATERIALIZE; break;
case "materialize_information_schema": result = PlanOps.MATERIALIZE_INFORMATION_SCHEMA_TABLE; break;
case "append": result = PlanOps.APPEND; break;
case "window": result = PlanOps.WINDOW; break;
case "remove_duplicates_from_groups": result = PlanOps.REMOVE_DUPLICATES; break;
case "remove_duplicates_on_index": result = PlanOps.REMOVE_DUPLICATES_ON_INDEX; break;
case "alternative_plans_for_in_subquery": result = PlanOps.ALTERNATIVE; break;
case "invalidate_materialized_tables": result = PlanOps.CACHE_INVALIDATOR; break;
case "delete_rows": result = PlanOps.DELETE_ROWS; break;
case "replace_values": result = PlanOps.REPLACE_VALUES; break;
case "join": result = PlanOps.BKA_JOIN; break;
case "insert_values": result = PlanOps.INSERT_VALUES; break;
default: result = ReportUnknownOperation ( sqlCmd ); break;
}
return result;
}
/// <summary>
/// Returning Unknown instead of failing lets an unmapped code still yield a typed node while
/// telemetry records the code.
/// </summary>
private PlanOps ReportUnknownOperation ( string operation ) {
PlanTelemetry.AddOperationUnknown ( operation );
return PlanOps.Unknown;
}
}}
