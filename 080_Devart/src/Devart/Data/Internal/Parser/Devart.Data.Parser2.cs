/*
 * Builders turn parser callbacks into trees of SQL nodes for select, insert, update, delete and
 * stored-procedure statements. Each builder works in three steps: BuildNodeFromArgs creates a node
 * from an argument array whose first element is the clause type, ApplyClause stores that node in
 * the builder's fields, and BuildNode assembles the finished statement from them. The select
 * builder also chains UNION members, and JoinBuilder nests joins left-deep. SqlStatementParser
 * runs a lexer and parser over statement text. Token-kind codes, character constants, a token
 * comparer and two recognition-error types round out the lexer support.
 */
using System;
using System.Collections.Generic;

using Antlr.Runtime;

using Devart.Common;
using Devart.Data.Expressions;

namespace Devart.Data.Internal.Parser
{
	/// <summary>
	///  Builds select statements and chains them into unions.
	/// </summary>
	internal class SelectStatementBuilder
		: SqlNodeBuilderBase 
	{
		/// <summary>
		/// Node that BuildNode returns: the first union once a UNION clause has been applied,
		/// otherwise the single select.
		/// </summary>
		private SqlInput root;
		/// <summary>
		/// Most recent union; its Right is filled by the next union or, in BuildNode, by the final
		/// select.
		/// </summary>
		private SqlUnion lastUnion;
		/// <summary>
		/// Select currently being filled; each UNION completes it and Reset replaces it.
		/// </summary>
		private SqlSelect select;
		private JoinBuilder joins;
		private SqlLimit limit;
		private List<SqlColumn> columns;
		private List<SqlNode> groupBy;
		private List<OrderItem> orderBy;
		private bool isDistinct;
		
		private JoinBuilder Joins { get { return joins; } set { joins = value; } }
		
		private SqlLimit Limit { get { return limit; } set { limit = value; } }
		
		private List<SqlColumn> Columns { get { return columns; } set { columns = value; } }
		
		private List<SqlNode> GroupBy { get { return groupBy; } set { groupBy = value; } }
		
		private List<OrderItem> OrderBy { get { return orderBy; } set { orderBy = value; } }
		
		private bool IsDistinct { get { return isDistinct; } set { isDistinct = value; } }

		public SelectStatementBuilder() => Reset(); 
		
		/// <summary>
		/// Allocates new lists instead of clearing the old ones, because CompleteSelect has already
		/// handed the current GroupBy list to the finished select. root and lastUnion are not
		/// touched, so the union chain survives.
		/// </summary>
		private void Reset() {
			select = new SqlSelect();
			Joins = new JoinBuilder();
			Columns = new List<SqlColumn>();
			GroupBy = new List<SqlNode>();
			OrderBy = new List<OrderItem>();
			IsDistinct = false;
		}
		
		/// <summary>
		/// Copies only the columns, DISTINCT flag and GROUP BY, so selects that end at a UNION get
		/// no ORDER BY or LIMIT; BuildNode sets those on the last select alone.
		/// </summary>
		private SqlSelect CompleteSelect() {
			select.AddRangeOfColumns(Columns);
			select.IsDistinct = IsDistinct;
			select.GroupBy = GroupBy;

			return select;
		}
		
		/// <summary>
		///  Completes the current select statement and attaches it to the union chain, if any.
		/// </summary>
		/// <returns> Returns a tree of sql nodes.</returns>
		public override SqlNode BuildNode() {
			// For "s1 UNION s2 UNION s3": u1.Left = s1 and root = u1; then u2.Left = s2 and
			// u1.Right = u2; here u2.Right = s3, and u1 is returned.
			var target = CompleteSelect();
			// target and select are the same object, so ORDER BY and LIMIT land on the final
			// select.
			select.OrderBy = OrderBy;
			select.Limit = Limit;
			// Validate records a message instead of throwing, so a node is still returned.
			Validate(target);
			if (lastUnion != null) lastUnion.Right = target;
			else root = target;
			return root;
		}
		
		/// <summary>
		///  Applies a clause node to the select statement being built.
		/// </summary>
		/// <param name="clauseType"> Type of sql statement clause.</param>
		/// <param name="node"> Sql node of the clause.</param>
		public override void ApplyClause(StmtClauseType clauseType, SqlNode node) {
			// Null nodes are ignored, leaving the builder state unchanged.
			if (node == null)
				return;

			switch (clauseType) {

				case StmtClauseType.SelectClause:
					// Throws InvalidCastException for anything but a SqlColumn; the SelectClause
					// case of BuildNodeFromArgs always yields one.
					Columns.Add((SqlColumn) node);
					break;

				case StmtClauseType.FromClause:
					// FROM, WHERE and HAVING are single-valued: a later call overwrites an earlier
					// one.
					select.From = (SqlInput) node;
					break;

				case StmtClauseType.WhereClause:
					select.Where = node;
					break;

				case StmtClauseType.GroupByClause:
					GroupBy.Add(node);
					break;

				case StmtClauseType.HavingClause:
					select.Having = node;
					break;

				case StmtClauseType.OrderByClause:
					OrderBy.Add((OrderItem) node);
					break;

				case StmtClauseType.LimitOffset:
					Limit = (SqlLimit) node;
					break;

				// All clauses of the left select must be applied before this, since Reset starts a
				// new select right after it is completed.
				case StmtClauseType.UnionClause:
					SqlUnion union = (SqlUnion) node;
					union.Left = CompleteSelect();
					if (lastUnion != null)
						lastUnion.Right = union;
					lastUnion = union;
					Reset();
					// Only the first union becomes root; later unions hang off lastUnion.Right.
					if (root == null)
						root = lastUnion;
					break;
			}
		}
		
		/// <summary>
		///  Creates a sql node from the clause type and its arguments.
		/// </summary>
		/// <param name="args"> Clause type followed by the values required to create the sql node.</param>
		/// <returns> Returns a sql node of the given clause type.</returns>
		public override SqlNode BuildNodeFromArgs(Object[] args) {
			// args[0] is the clause type; the positions of the remaining values depend on the case
			// below.
			SqlNode node = null;
			var stmtType = ParserHelper.GetArgument<StmtClauseType>(args, 0);

			switch (stmtType) {

				case StmtClauseType.SelectClause: {
					SqlNode exprNode = ParserHelper.GetArgument<SqlNode>(args, 1);
					SqlColumn selectColumn=null;
					// An expression that is already a column is reused as it is; any other
					// expression is wrapped. In both cases args[2] overwrites the alias.
					if (exprNode is SqlColumn)
						selectColumn=(SqlColumn) exprNode;
					else {
						selectColumn=new SqlColumn();
						selectColumn.Expression = exprNode;
					}
					selectColumn.Alias = ParserHelper.Unquote(ParserHelper.GetArgument<String>(args, 2));
					node = selectColumn;
					break;
				}

				case StmtClauseType.FromClause: {
					// FROM yields only a plain table from name args[1] and alias args[2]; joins
					// come from the JoinClause case.
					SqlTable fields = new SqlTable();
					fields.Name = ParserHelper.Unquote(ParserHelper.GetArgument<String>(args, 1));
					fields.Alias = ParserHelper.Unquote(ParserHelper.GetArgument<String>(args, 2));
					node = fields;
				}
					break;

				case StmtClauseType.WhereClause:
					node = ParserHelper.GetArgument<SqlNode>(args, 1);
					break;

				case StmtClauseType.JoinClause: {
					SqlJoin join = new SqlJoin();
					// args[1] is the join keyword, args[2] and args[3] are the inputs, args[4] is
					// the ON condition; ParseJoinType throws on an unknown keyword.
					join.JoinType = ParseJoinType(ParserHelper.GetArgument<String>(args, 1));
					join.Left = ParserHelper.GetArgument<SqlInput>(args, 2);
					join.Right = ParserHelper.GetArgument<SqlInput>(args, 3);
					join.Condition = ParserHelper.GetArgument<SqlNode>(args, 4);
					node = join;
				}
					break;

				case StmtClauseType.GroupByClause:
					node = ParserHelper.GetArgument<SqlNode>(args, 1);
					break;

				case StmtClauseType.HavingClause:
					node = ParserHelper.GetArgument<SqlNode>(args, 1);
					break;

				case StmtClauseType.OrderByClause: {
					string orderType = ParserHelper.GetArgument<String>(args, 2);
					OrderItem itemOrder = new OrderItem(ParserHelper.GetArgument<SqlNode>(args, 1), !ConnectionHelper.c(orderType, "desc", true));
					node = itemOrder;
				}
					break;

				case StmtClauseType.LimitOffset:
					// args[1] is the row count and args[2] the offset, which may be null.
					node = CreateLimit(ParserHelper.GetArgument<SqlNode>(args, 1), ParserHelper.GetArgument<SqlNode>(args, 2));
					break;

				default:
					// Clause types without a case here, UnionClause and GroupBy-unrelated DML
					// types included, throw NotImplementedException.
					throw new NotImplementedException(stmtType.ToString());
			}

			return node;
		}
		
		/// <summary>
		/// The count is required; a null offset is passed through to SqlLimit.
		/// </summary>
		private SqlNode CreateLimit(SqlNode count, SqlNode offset) {
			if (count == null)
				throw new ArgumentNullException("LIMIT count");

			return new SqlLimit(count, offset);
		}
		
		/// <summary>
		///  Applies a select statement modifier; only DISTINCT is recognized.
		/// </summary>
		/// <param name="modifier"> Modifier of the select statement.</param>
		public void ApplyModifier(string modifier) {
			if (ConnectionHelper.g(modifier))
				return;
			// Matching ignores case; any other modifier is silently ignored, and once set,
			// DISTINCT is never cleared by this method.
			if (modifier.ToLowerInvariant() == "distinct")
				IsDistinct = true;
		}
		
		private static SqlJoinType ParseJoinType(String joinType) {
			// A null keyword becomes empty, which matches no case and reaches the exception below.
			if (joinType == null) joinType = string.Empty;
			switch (joinType.ToLowerInvariant()) {

				// A comma between FROM inputs is treated as a cross join.
				case ",":
				case "cross":
					return SqlJoinType.Cross;

				case "inner":
					return SqlJoinType.Inner;

				case "left":
					return SqlJoinType.Left;

			}
			// For example, "right" or "full" throw here, since only cross, inner and left are
			// recognized.
			throw new InvalidOperationException(string.Format("Unknown '{0}' join type.", joinType));
		}

		private void Validate(SqlSelect target) {
			// A select such as "SELECT 1 + 1" passes, because none of its columns is a star or a
			// non-expression column.
			if (target.From == null)
				if (target.Columns.Exists(RequiresTable))
					Text = "No tables specified";
		}
		
		/// <summary>
		///  Returns true if the column needs a table: it is a star or not an expression.
		/// </summary>
		/// <param name="column"> Column.</param>
		/// <returns> True if the column needs a table.</returns>
		private static bool RequiresTable(SqlColumn column) => column.IsStar || !column.IsExpression;
	}
	
	/// <summary>
	/// Adds a RETURNING list, held as a select over the target table, to the shared DML state.
	/// </summary>
	internal class InsertStatementBuilder : DmlStatementBuilder
	{
		private SqlSelect returningSelect;

		protected SqlSelect ReturningSelect { get { return returningSelect; } set { returningSelect = value; } }

		public InsertStatementBuilder()
			: base() {
		}
		
		/// <summary>
		/// The builder's lists are handed over by reference, not copied.
		/// </summary>
		public override SqlNode BuildNode() {
			SqlInsert insert = new SqlInsert();
			insert.Table = Table;
			insert.Columns = Columns;
			insert.Values = Values;
			insert.Returning = ReturningSelect;
			return insert;
		}
		
		public override SqlNode BuildNodeFromArgs(Object[] args) {
			SqlNode node = null;
			StmtClauseType clauseType = ParserHelper.GetArgument<StmtClauseType>(args, 0);
			switch (clauseType) {
				case StmtClauseType.Returning:
					// From is read from Table at this moment, so DmlTargetClause must be applied
					// before the Returning clause is built, or From stays null.
					ReturningSelect = new SqlSelect();
					ReturningSelect.From = Table;
					node = ReturningSelect;
					break;
				default:
					node = base.BuildNodeFromArgs(args);
					break;
			}
			return node;
		}

		public override void ApplyClause(StmtClauseType clauseType, SqlNode node) {
			if (node == null)
				return;
			switch (clauseType) {
				case StmtClauseType.Returning:
					// Requires that BuildNodeFromArgs has already run for Returning; otherwise
					// ReturningSelect is null.
					ReturningSelect.AddColumn((SqlColumn) node);
					break;
				default:
					base.ApplyClause(clauseType, node);
					break;
			}
		}
	}
	
	/// <summary>
	/// Same RETURNING handling as the insert builder, plus the WHERE condition.
	/// </summary>
	internal class UpdateStatementBuilder : DmlStatementBuilder
	{
		private SqlSelect returningSelect;

		protected SqlSelect ReturningSelect { get { return returningSelect; } set { returningSelect = value; } }

		public UpdateStatementBuilder()
			: base() {
		}
		
		public override SqlNode BuildNode() {
			SqlUpdate update = new SqlUpdate();
			update.Table = Table;
			update.Columns = Columns;
			update.Values = Values;
			update.Where = Where;
			update.Returning = ReturningSelect;
			return update;
		}
		
		public override SqlNode BuildNodeFromArgs(Object[] args) {
			SqlNode node = null;
			StmtClauseType clauseType = ParserHelper.GetArgument<StmtClauseType>(args, 0);
			switch (clauseType) {
				case StmtClauseType.Returning:
					ReturningSelect = new SqlSelect();
					ReturningSelect.From = Table;
					node = ReturningSelect;
					break;
				default:
					node = base.BuildNodeFromArgs(args);
					break;
			}
			return node;
		}

		public override void ApplyClause(StmtClauseType clauseType, SqlNode node) {
			if (node == null)
				return;
			switch (clauseType) {
				case StmtClauseType.Returning:
					ReturningSelect.AddColumn((SqlColumn) node);
					break;
				default:
					base.ApplyClause(clauseType, node);
					break;
			}
		}
	}
	
	/// <summary>
	/// Only the table and WHERE condition are used, so any SET fields or values that are applied
	/// are dropped from the result.
	/// </summary>
	internal class DeleteStatementBuilder : DmlStatementBuilder
	{		
		public DeleteStatementBuilder()
			: base() {
		}
		
		public override SqlNode BuildNode() {
			SqlDelete delete = new SqlDelete();
			delete.Table = Table;
			delete.Where = Where;
			return delete;
		}
	}
	
	/// <summary>
	/// Collects a procedure name and its argument nodes, in the order they are applied.
	/// </summary>
	internal class StoredProcedureBuilder : SqlNodeBuilderBase
	{
		protected string procedureName;
		private List<SqlNode> arguments;

		protected List<SqlNode> Arguments { get { return arguments; } set { arguments = value; } }

		public StoredProcedureBuilder() : base() => Arguments = new List<SqlNode>(); 
		
		public override SqlNode BuildNodeFromArgs(Object[] args) {
			SqlNode node = null;
			StmtClauseType clauseType = ParserHelper.GetArgument<StmtClauseType>(args, 0);

			switch (clauseType) {
				case StmtClauseType.DmlTargetClause:
					SqlTable fields = new SqlTable(ParserHelper.GetArgument<String>(args, 1));
					// The table is built from the raw text and then its name is unquoted; only the
					// name is kept later.
					fields.Name = ParserHelper.Unquote(fields.Name);
					node = fields;
					break;

				case StmtClauseType.ProcArgsClause:
					node = ParserHelper.GetArgument<SqlNode>(args, 1);
					break;

				default:
					// Any clause other than target and arguments throws.
					throw new NotImplementedException(clauseType.ToString());
			}
			return node;
		}

		public override void ApplyClause(StmtClauseType clauseType, SqlNode node) {
			if (node == null)
				return;
			switch (clauseType) {
				case StmtClauseType.DmlTargetClause:
					// A later DmlTargetClause replaces the name.
					procedureName = ((SqlTable) node).Name;
					break;
				case StmtClauseType.ProcArgsClause:
					Arguments.Add(node);
					break;
			}
		}

		public override SqlNode BuildNode() {
			SqlStoredProcedure proc = new SqlStoredProcedure();
			proc.Name = procedureName;
			proc.Arguments = Arguments;
			return proc;
		}
	}
	
	/// <summary>
	///  Builds a left-deep tree of joins.
	/// </summary>
	internal class JoinBuilder
	{
		/// <summary>
		///  First assigned table.
		/// </summary>
		private SqlInput fromTable;
		/// <summary>
		/// Topmost join so far; each new join nests the previous one as its Left.
		/// </summary>
		private SqlJoin join;
		private int joinCount;

		public JoinBuilder() {
		}
		
		/// <summary>
		///  Adds an input; the first becomes the source table, the second starts a cross join, later ones replace the right input of the current join.
		/// </summary>
		/// <param name="input"> Sql Input.</param>
		public void AddInput(SqlInput input) {
			// Trace: AddInput(a) sets the source; AddInput(b) gives Cross(a, b); AddInput(c) then
			// gives Cross(a, c), because b is replaced rather than nested.
			if (fromTable == null) {
				fromTable = input;
				return;
			}
			if (join != null)
				join.Right = input;
			else {
				join = new SqlJoin();
				join.JoinType = SqlJoinType.Cross;
				join.Left = fromTable;
				join.Right = input;
				++joinCount;
			}
		}
		
		/// <summary>
		///  Adds a join whose left input is the source table or the current join.
		/// </summary>
		/// <param name="newJoin"> Sql Join.</param>
		public void AddJoin(SqlJoin newJoin) {
			// The first join gets the source table as Left, overwriting any Left it carried. Later
			// joins wrap the current one, so "a JOIN b JOIN c" becomes Join2(Join1(a, b), c), each
			// keeping its own Right and condition.
			if (join == null) { join = newJoin; join.Left = fromTable; }
			else {
				newJoin.Left = join;
				join = newJoin;
			}
			++joinCount;
		}
		
		/// <summary>
		///  Returns the join if one was built, otherwise the source table.
		/// </summary>
		/// <returns> Sql Join or table.</returns>
		public SqlInput GetResult() {
			// Returns null when no input or join was ever added.
			if (join==null) {
				if (fromTable!=null)
					return fromTable;
			return null;
			}
			return join;
		}
	}
	
	/// <summary>
	/// Holds the target table, WHERE condition, SET columns and values shared by the insert, update
	/// and delete builders.
	/// </summary>
	internal class DmlStatementBuilder : SqlNodeBuilderBase
	{
		private SqlTable table;
		private SqlNode whereClause;
		private List<SqlColumn> columns;
		private List<SqlNode> values;

		protected SqlTable Table { get { return table; } set { table = value; } }

		protected SqlNode Where { get { return whereClause; } set { whereClause = value; } }

		protected List<SqlColumn> Columns { get { return columns; } set { columns = value; } }

		protected List<SqlNode> Values { get { return values; } set { values = value; } }

		public DmlStatementBuilder()
			: base() {
			Columns = new List<SqlColumn>();
			Values = new List<SqlNode>();
		}

		public override SqlNode BuildNodeFromArgs(Object[] args) {
			SqlNode node = null;
			var stmtType = ParserHelper.GetArgument<StmtClauseType>(args, 0);

			switch (stmtType) {
				
				case StmtClauseType.DmlTargetClause:
					// The name is unquoted after construction, so the stored name never keeps its
					// quotes.
					SqlTable fields = new SqlTable(ParserHelper.GetArgument<String>(args, 1));
					fields.Name = ParserHelper.Unquote(fields.Name);
					node = fields;
					break;

				case StmtClauseType.SetFieldClause:
				// Both SET forms pass the node through unchanged; ApplyClause then expects the
				// field node to be a SqlColumn.
				case StmtClauseType.SetValueClause:
					node = ParserHelper.GetArgument<SqlNode>(args, 1);
					break;

				case StmtClauseType.WhereClause:
					node = ParserHelper.GetArgument<SqlNode>(args, 1);
					break;

				default:
					throw new NotImplementedException(stmtType.ToString());
			}
			return node;
		}
		
		/// <summary>
		/// Unlike BuildNodeFromArgs, unknown clause types are ignored here rather than throwing.
		/// </summary>
		public override void ApplyClause(StmtClauseType clauseType, SqlNode node) {
			if (node == null)
				return;
			var stmtType = clauseType;
			switch (stmtType) {
				case StmtClauseType.DmlTargetClause:
					// Table and WHERE are single-valued; the last applied value wins.
					Table = (SqlTable) node;
					break;
				case StmtClauseType.SetFieldClause:
					Columns.Add((SqlColumn) node);
					break;
				case StmtClauseType.SetValueClause:
					Values.Add(node);
					break;
				case StmtClauseType.WhereClause:
					Where = node;
					break;
			}
		}
	}
	
	/// <summary>
	///  Sql node with an optional alias.
	/// </summary>
	internal class AliasedNode
	{
		private SqlNode node;
		private string alias;

		/// <summary>
		///  Sets the node and its alias.
		/// </summary>
		/// <param name="node"> Sql node.</param>
		/// <param name="alias"> Alias.</param>
		public AliasedNode(SqlNode node, string alias) {
			Node = node;
			Alias = alias;
		}

		public SqlNode Node { get { return this.node; } protected set { this.node = value; } }

		public string Alias { get { return this.alias; } protected set { this.alias = value; } }
	}
	
	/// <summary>
	/// Wraps a node with no alias and exposes a join condition only when the node is a SqlJoin.
	/// </summary>
	internal class JoinConditionNode
		: AliasedNode 
	{
		public JoinConditionNode(SqlNode node)
			: base(node, null) {
		}
		
		public SqlNode Condition {
			get {
				// For any other node the getter returns null and the setter does nothing.
				if (Node is SqlJoin) return ((SqlJoin) Node).Condition;
				return null;
			}
			set {
				if (Node is SqlJoin)
					((SqlJoin) Node).Condition = value;
			}
		}
	}
	
	internal class SqlStatementParser
	{
		private BlockAwareLexer lexer;
		private SqlParserBase parser;

		/// <summary>
		/// The parser reads its tokens from this one lexer, which each call reuses.
		/// </summary>
		public SqlStatementParser() {
			lexer = new BlockAwareLexer();
			parser = new global::SqlExpressionParser(lexer);
		}

		public SqlNode ParseStatement(String sql) {
			// The lexer text must be set before Parse, since each call replaces the text left by
			// the previous statement.
			lexer.SetFullText(sql);
			if (parser.Parse(false)) return parser.GetSqlNode(); 
		// The message contains the full statement text.
		throw new InvalidOperationException("You have an error in your SQL syntax: '" + sql + "'.");
		}
	}

	
	/// <summary>
	///  Token kind constants used by the lexer.
	/// </summary>
	internal class TokenKinds {
		/// <summary>
		/// Codes 27, 30, 32 and 34 to 36 carry placeholder names and are not mapped by ParseKind.
		/// </summary>
		public const int Text = 0;

		public const int Identifier = 1;

		public const int Number = 2;

		public const int String = 3;

		public const int Comment = 4;

		public const int Whitespace = 5;

		public const int ProgramLabel = 6;

		public const int Keyword = 7;

		public const int Function = 8;

		public const int DataType = 9;

		public const int Region = 10;

		public const int Code = 11;

		public const int Operator = 12;

		public const int QuotedIdentifier = 13;

		public const int Delimiter = 14;

		public const int Wrapped = 15;

		public const int RegionEnd = 16;

		public const int StatementDelimiter = 17;

		public const int ProgramDelimiter = 18;

		public const int Parameter = 19;

		public const int LabelBegin = 20;

		public const int LabelEnd = 21;

		public const int UserVariable = 22;

		public const int ServerVariable = 23;

		public const int MemoryCapacity = 24;

		public const int ControlCommentBegin = 25;

		public const int ControlCommentEnd = 26;

		public const int UnassignedKind27 = 27;

		public const int HexadecimalNumber = 28;

		public const int MonetaryValue = 29;

		public const int UnassignedKind30 = 30;

		public const int CharsetIntroducer = 31;

		public const int UnassignedKind32 = 32;

		public const int IntegerDecimalNumber = 33;

		public const int UnassignedKind34 = 34;

		public const int UnassignedKind35 = 35;

		public const int UnassignedKind36 = 36;
		
		/// <summary>
		///  Whether the token kind lies between Text and LabelEnd.
		/// </summary>
		/// <param name="kind"> Token kind.</param>
		/// <returns> True if the kind is within that range.</returns>
		public static bool IsKnownKind(int kind) => kind <= TokenKinds.LabelEnd && kind >= 0; 
		
		/// <summary>
		///  Whether token type is significant token, check by number.
		/// </summary>
		/// <param name="kind"> Token type.</param>
		/// <returns> True if token is significant (like code and identifier).</returns>
		public static bool IsSignificantKind(int kind) {
			// Text, Number, String, Comment, Whitespace, Region, Delimiter, Wrapped, RegionEnd,
			// MemoryCapacity, both control-comment kinds, HexadecimalNumber, CharsetIntroducer and
			// 32 are not significant. Every other code, including negative or undefined ones such
			// as 99, returns true.
			switch (kind) {
				case Text:
				case 2:
				case 3:
				case 4:
				case 5:
				case 10:
				case 14:
				case 15:
				case 16:
				case 24:
				case 25:
				case 26:
				case 28:
				case 31:
				case 32:
					return false;
				default:
					return true;
			}
		}
		
		/// <summary>
		///  Returns token type by name.
		/// </summary>
		/// <param name="name"> Token name.</param>
		/// <returns> Token type.</returns>
		public static int ParseKind(string name) {
			// Names match ignoring case; both "Number" and "DecimalNumber" map to 2, so the
			// mapping cannot be reversed uniquely. A null or unknown name matches nothing and
			// returns -1.
			if (string.Compare(name, "Text", true) == 0) return Text;
			if (string.Compare(name, "Identifier", true) == 0) return Identifier;
			if (string.Compare(name, "QuotedIdentifier", true) == 0) return TokenKinds.QuotedIdentifier;
			if (string.Compare(name, "Number", true) == 0) return 2;
			if (string.Compare(name, "String", true) == 0) return 3;
			if (string.Compare(name, "Comment", true) == 0) return 4;
			if (string.Compare(name, "Whitespace", true) == 0) return 5;
			if (string.Compare(name, "ProgramLabel", true) == 0) return 6;
			if (string.Compare(name, "LabelBegin", true) == 0) return TokenKinds.LabelBegin;
			if (string.Compare(name, "LabelEnd", true) == 0) return TokenKinds.LabelEnd;
			if (string.Compare(name, "Keyword", true) == 0) return 7;
			if (string.Compare(name, "Function", true) == 0) return 8;
			if (string.Compare(name, "DataType", true) == 0) return 9;
			if (string.Compare(name, "Region", true) == 0) return TokenKinds.Region;
			if (string.Compare(name, "Delimiter", true) == 0) return TokenKinds.Delimiter;
			if (string.Compare(name, "Wrapped", true) == 0) return TokenKinds.Wrapped;
			if (string.Compare(name, "RegionEnd", true) == 0) return TokenKinds.RegionEnd;
			if (string.Compare(name, "StatementDelimiter", true) == 0) return TokenKinds.StatementDelimiter;
			if (string.Compare(name, "ProgramDelimiter", true) == 0) return TokenKinds.ProgramDelimiter;
			if (string.Compare(name, "Parameter", true) == 0) return TokenKinds.Parameter;
			if (string.Compare(name, "MemoryCapacity", true) == 0) return TokenKinds.MemoryCapacity;
			if (string.Compare(name, "ControlCommentBegin", true) == 0) return TokenKinds.ControlCommentBegin;
			if (string.Compare(name, "ControlCommentEnd", true) == 0) return TokenKinds.ControlCommentEnd;
			if (string.Compare(name, "CharsetIntroducer", true) == 0) return TokenKinds.CharsetIntroducer;
			if (string.Compare(name, "Code", true) == 0) return TokenKinds.Code;
			if (string.Compare(name, "DecimalNumber", true) == 0) return 2;
			if (string.Compare(name, "IntegerDecimalNumber", true) == 0) return TokenKinds.IntegerDecimalNumber;
			if (string.Compare(name, "HexadecimalNumber", true) == 0) return TokenKinds.HexadecimalNumber;
			if (string.Compare(name, "MonetaryValue", true) == 0) return TokenKinds.MonetaryValue;
			if (string.Compare(name, "UserVariable", true) == 0) return TokenKinds.UserVariable;
			if (string.Compare(name, "ServerVariable", true) == 0) return TokenKinds.ServerVariable;
			if (string.Compare(name, "Operator", true) == 0) return TokenKinds.Operator;
			return -1;
		}
	}
	
	/// <summary>
	/// Orders tokens by column, then by stop index, and as a side effect remembers the token that
	/// compared as not later.
	/// </summary>
	internal class TokenPriorityComparer
		: IComparer<IToken> {
		private SqlToken bestToken;
		public SqlToken BestToken { get { return bestToken; } }

		public int Compare(IToken x, IToken y) {
			SqlToken first = x as SqlToken;
			SqlToken second = y as SqlToken;
			
			// A non-SqlToken x sorts after y.
			if (first == null) return 1;
			
			// Only the column in the line is compared, not the line number. Example: x at column 5
			// stopping at 10 and y at column 5 stopping at 12 give -2, and x becomes BestToken.
			int compare = first.CharPositionInLine-second.CharPositionInLine;
			if (compare == 0)
				compare = first.GetStopIndex() - second.GetStopIndex();
			
			// BestToken therefore depends on the order in which a sort calls Compare; ties also
			// record x.
			if (compare <= 0)
				bestToken = first;
			
			return compare;
		}
	}
	
	/// <summary>
	///  Character and string constants used by the lexer.
	/// </summary>
	internal class CharConstants {
		/// <summary>
		///  Constant containing blank character.
		/// </summary>
		public const char Space = ' ';

		/// <summary>
		///  Constant containing the ideographic space character.
		/// </summary>
		public const char IdeographicSpace = '\u3000';

		/// <summary>
		///  Constant containing carriage return (return in the beginning of the line) character.
		/// </summary>
		public const char CarriageReturn = '\r';

		/// <summary>
		///  Constant containing the new line character.
		/// </summary>
		public const char LineFeed = '\n';

		/// <summary>
		///  Constant containing the tab character.
		/// </summary>
		public const char Tab = '\t';

		/// <summary>
		///  Constant containing the "x" character.
		/// </summary>
		public const char HexPrefix = 'x';

		/// <summary>
		///  Constant containing the end of line sequence.
		/// </summary>
		public const string NewLine = "\r\n";
		
		/// <summary>
		///  Constant containing the tab.
		/// </summary>
		public const string TabString = "\t";

		/// <summary>
		///  Constant containing line end characters (CR LF).
		/// </summary>
		public static char[] NewLineChars = {'\r', '\n'};
		/// <summary>
		/// A private constructor keeps the class from being instantiated; only its constants and
		/// static field are used.
		/// </summary>
		private CharConstants() {
		}
	}
	
	/// <summary>
	///  Recognition error raised on a token stream.
	/// </summary>
	internal class RecognitionFailure
		: RecognitionError 
	{
		public RecognitionFailure(ITokenStream input) 
		: base(input) {}
	}

	/// <summary>
	///  Recognition error carrying an error code.
	/// </summary>
	internal class RecognitionErrorWithCode
		: RecognitionError {
		private int errorCode;

		/// <summary>
		/// The base receives an empty message and the inner error; the code is kept only here.
		/// </summary>
		public RecognitionErrorWithCode(ITokenStream input, int code, RecognitionError inner) : base(string.Empty, inner, input) => errorCode = code;

		public int ErrorCode { get { return errorCode; } }
	}
}
