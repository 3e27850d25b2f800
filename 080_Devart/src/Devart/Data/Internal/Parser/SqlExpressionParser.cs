/*
 * Builds an SQL expression tree from parser callbacks, using operator-precedence shift-reduce.
 * CreateNode dispatches on the SqlNodeType in args[0]. Leaf creators (constant, column, parameter,
 * CASE, CAST, core function) only return a node. Operators and aggregate functions are pushed on
 * the nodes stack to wait for an operand. parseResult holds the most recently completed operand,
 * set through SetOperand or by a reduction. When a binary operator arrives, pending operators of
 * equal or higher priority are completed first. ResolveCurrent completes one pending node per
 * call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Devart.Data.Expressions;
using Devart.Common;

namespace Devart.Data.Internal.Parser
{
	#region SqlExpressionParser

	internal class SqlExpressionParser
	{
		/// <summary>
		/// Maps lowercased operator tokens to operations; "!=" and "&lt;&gt;" both map to
		/// NotEquals.
		/// </summary>
		private static Dictionary<string, BinaryOperation> binaryOperations;

		/// <summary>
		/// "-" and "+" appear both here and in binaryOperations, so the node type given in args[0]
		/// decides whether a sign is unary or binary.
		/// </summary>
		private static Dictionary<string, UnaryOperation> unaryOperations;

		/// <summary>
		/// Keyed by BinaryOperation, by UnaryOperation, or by SqlNodeType for LIKE, BETWEEN and IN.
		/// The static constructor assigns Or 1, And 2, Not 3, then 4 to comparisons, IS, LIKE,
		/// BETWEEN and IN. Additive operators get 5, multiplicative 6, unary signs 7 and
		/// concatenation 8; a higher number binds tighter.
		/// </summary>
		private static Dictionary<object, int> priorityDict;

		/// <summary>
		/// The operand most recently completed. A new binary operator takes it as its left side,
		/// and a popped operator takes it as its right side or argument.
		/// </summary>
		private SqlNode parseResult;

		static SqlExpressionParser()
		{
			priorityDict = new Dictionary<object, int>();
			int i = 0;
			binaryOperations = new Dictionary<string, BinaryOperation>(Enum.GetNames(typeof(BinaryOperation)).Length);
			unaryOperations = new Dictionary<string, UnaryOperation>(Enum.GetNames(typeof(UnaryOperation)).Length);
			priorityDict = new Dictionary<object, int>(binaryOperations.Count + unaryOperations.Count + 1);

			//lower priority

			binaryOperations.Add("or", BinaryOperation.Or);
			binaryOperations.Add("and", BinaryOperation.And);
			unaryOperations.Add("not", UnaryOperation.Not);

			// i is pre-incremented once per precedence level, and operators that share a level
			// reuse i unchanged.
			priorityDict.Add(BinaryOperation.Or, ++i);
			priorityDict.Add(BinaryOperation.And, ++i);
			priorityDict.Add(UnaryOperation.Not, ++i);

			//middle priority
			binaryOperations.Add("=", BinaryOperation.Equals);
			binaryOperations.Add("!=", BinaryOperation.NotEquals);
			binaryOperations.Add("<>", BinaryOperation.NotEquals);
			binaryOperations.Add(">", BinaryOperation.GreaterThan);
			binaryOperations.Add(">=", BinaryOperation.GreaterThanOrEquals);
			binaryOperations.Add("<", BinaryOperation.LessThan);
			binaryOperations.Add("<=", BinaryOperation.LessThanOrEquals);

			unaryOperations.Add("is", UnaryOperation.IsNull);
			unaryOperations.Add("isnot", UnaryOperation.IsNotNull);

			priorityDict.Add(BinaryOperation.Equals, ++i);
			priorityDict.Add(BinaryOperation.NotEquals, i);
			priorityDict.Add(BinaryOperation.GreaterThan, i);
			priorityDict.Add(BinaryOperation.GreaterThanOrEquals, i);
			priorityDict.Add(BinaryOperation.LessThan, i);
			priorityDict.Add(BinaryOperation.LessThanOrEquals, i);
			priorityDict.Add(UnaryOperation.IsNull, i);
			priorityDict.Add(UnaryOperation.IsNotNull, i);

			priorityDict.Add(SqlNodeType.Like, i);
			priorityDict.Add(SqlNodeType.Between, i);
			priorityDict.Add(SqlNodeType.In, i);

			//higher priority
			binaryOperations.Add("+", BinaryOperation.Plus);
			binaryOperations.Add("-", BinaryOperation.Minus);
			binaryOperations.Add("*", BinaryOperation.Multiply);
			binaryOperations.Add("/", BinaryOperation.Divide);
			binaryOperations.Add("%", BinaryOperation.Modulus);

			priorityDict.Add(BinaryOperation.Plus, ++i);
			priorityDict.Add(BinaryOperation.Minus, i);
			priorityDict.Add(BinaryOperation.Multiply, ++i);
			priorityDict.Add(BinaryOperation.Divide, i);
			priorityDict.Add(BinaryOperation.Modulus, i);


			unaryOperations.Add("-", UnaryOperation.Minus);
			unaryOperations.Add("+", UnaryOperation.Plus);

			// Unary minus never actually uses this value: _GetPriority returns 0 for it, and
			// _AddOperator forces it to reduce first.
			priorityDict.Add(UnaryOperation.Minus, ++i);
			priorityDict.Add(UnaryOperation.Plus, i);


			// highest priority
			binaryOperations.Add("||", BinaryOperation.Concat);

			priorityDict.Add(BinaryOperation.Concat, ++i);
		}

		/// <summary>
		/// Operators and aggregate functions still waiting for an operand, innermost on top.
		/// </summary>
		private Stack<SqlNode> nodes = new Stack<SqlNode>();

		private Stack<Stack<SqlNode>> subQueryStack = new Stack<Stack<SqlNode>>();

		public SqlExpressionParser()
			: base()
		{
		}

		#region creation

		/// <summary>
		/// args[1] is either a token string or a StringStack whose first entry is the name and
		/// whose second is the owner alias used for columns. Missing elements read as null through
		/// GetArgument, and unsupported types throw InvalidOperationException.
		/// </summary>
		public SqlNode CreateNode(object[] args)
		{
			SqlNodeType type = ParserHelper.GetArgument<SqlNodeType>(args, 0);
			object o = ParserHelper.GetArgument<object>(args, 1);
			SqlNode node = null;

			string s = null;
			string alias = null;

			if (o is string)
				s = (string)o;
			else if (o is StringStack)
			{
				StringStack arr = (StringStack)o;
				s = arr.GetCount() > 0 ? arr[0] : s;
				alias = arr.GetCount() > 1 ? arr[1] : alias;
			}

			switch (type)
			{
				case SqlNodeType.Constant:
					node = _CreateConstant(s);
					break;
				case SqlNodeType.Column:
					node = _CreateColumn(s, alias);
					break;
				case SqlNodeType.Parameter:
					node = _CreateParameter(s);
					break;
				case SqlNodeType.Unary:
					node = _CreateUnary(_CreateUnaryOperation(s));
					break;
				case SqlNodeType.Binary:
					node = _CreateBinary(args);
					break;
				case SqlNodeType.Like:
					node = _CreateLike(args);
					break;
				case SqlNodeType.Between:
					node = _CreateBetween(args);
					break;
				case SqlNodeType.In:
					node = _CreateIn(args);
					break;
				case SqlNodeType.Case:
					// CASE takes input, WHEN list, THEN list and ELSE straight from args[1..4] and
					// does not touch the stack or parseResult.
					node = _CreateCase(
						ParserHelper.GetArgument<SqlNode>(args, 1), 
						ParserHelper.GetArgument<List<SqlNode>>(args, 2), 
						ParserHelper.GetArgument<List<SqlNode>>(args, 3), 
						ParserHelper.GetArgument<SqlNode>(args, 4));
					break;
				case SqlNodeType.Cast:
					node = _CreateCast(ParserHelper.GetArgument<SqlNode>(args, 1), ParserHelper.GetArgument<string>(args, 2));
					break;
				case SqlNodeType.AggregateFunction:
					node = _CreateAggregate(s, "aggregate");
					break;
				case SqlNodeType.CoreFunction:
					node = _CreateCoreFunction(args);
					break;
				default:
					throw new InvalidOperationException(String.Format("Not supported expression type: '{0}'.", type.ToString()));
			}
			return node;
		}

		public void Reset()
		{
		}

		/// <summary>
		/// Pops only the topmost pending node, fills its missing operand from parseResult and makes
		/// it the new parseResult; with an empty stack it just returns parseResult. For a + b * c
		/// after c is set, a first call yields b*c and a second call yields a+(b*c).
		/// </summary>
		public SqlNode ResolveCurrent()
		{
			if (nodes.Count > 0)
				parseResult = _SetOpToNode(nodes.Pop()); 
			return parseResult;
		}

		/// <summary>
		/// Leaf nodes from CreateNode don't set parseResult themselves, so this is how they become
		/// the current operand.
		/// </summary>
		public void SetOperand(SqlNode node)
		{
			if (node == null)
				throw new InvalidOperationException("Operand can't be null.");

			parseResult = node;
		}

		#endregion

		#region node creators

		/// <summary>
		/// "''" is checked separately because IsQuoted needs more than two characters; it unquotes
		/// to an empty String constant. An unquoted literal such as 42 keeps its text with Unknown
		/// type.
		/// </summary>
		private SqlNode _CreateConstant(string s)
		{
			if (ConnectionHelper.CompareNoCase(s, "null"))
				return new SqlNull();

			SqlDataType type = ParserHelper.IsQuoted(s) || s == "''" ? SqlDataType.String : SqlDataType.Unknown;
			return new SqlConstant(ParserHelper.Unquote(s), type);
		}

		private SqlNode _CreateColumn(string column, string table)
		{
			return new SqlColumn()
			{
				Name = ParserHelper.Unquote(column),
				OwnerAlias = ParserHelper.Unquote(table)
			};
		}

		private SqlNode _CreateParameter(string name)
		{
			// A name like ":id" loses its one-character prefix, giving "id"; a name starting with
			// '?' becomes an unnamed parameter.
			if (name[0] != '?')
				name = name.Substring(1);
			else
				name = null;

			return new SqlParameter(name, SqlDataType.Unknown);
		}

		private SqlNode _CreateBinary(object[] args)
		{
			SqlNodeType type = ParserHelper.GetArgument<SqlNodeType>(args, 0);
			SqlNode node = null;
			if (type == SqlNodeType.Binary)
			{
				string o = ParserHelper.GetArgument<string>(args, 1);
				node = new SqlBinary(_CreateBinaryOperation(o));
			}
			else if (type == SqlNodeType.Like)
				node = new SqlLike();
			else if (type == SqlNodeType.Between)
				node = new SqlBetween();
			else if (type == SqlNodeType.In)
				node = new SqlIn();
			else
				throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.InvariantCulture, "Unsupported binary operation '{0}'", type.ToString()));

			// Precedence is resolved and the left operand set before the push. parseResult is then
			// cleared so the right operand starts empty.
			_AddOperator(node);
			parseResult = null;
			Push(node);
			return node;
		}

		/// <summary>
		/// Trace a * b + c. When + arrives, * is on top with priority 6 and + has 5. Since 5 &lt;=
		/// 6, * is popped with Right = b, and parseResult becomes a*b. The recursion then finds an
		/// empty stack and sets +.Left = a*b. Equal priorities also reduce, which makes operators
		/// left-associative. A non-operator on top, such as an aggregate function, stops the
		/// reduction.
		/// </summary>
		private void _AddOperator(SqlNode node)
		{
			SqlNode top = nodes.Count == 0 ? null : nodes.Peek();
			if (top != null && IsOprator(top.Type))
			{
				int priority1 = _GetPriority(node);
				int priority2 = _GetPriority(top);
				// A pending unary minus is always reduced first, so -a * b becomes (-a) * b.
				if (_IsUnaryMinus(top))
				{
					priority1 = 0;
					priority2 = 1;
				}
				if (priority1 <= priority2)
				{
					top = nodes.Pop();
					parseResult = _SetOpToNode(top);
					_AddOperator(node);
				}
				else
				{
					// add to the left node
					_SetNodeToOp(node, parseResult);
				}
			}
			else
				_SetNodeToOp(node, parseResult);
		}

		/// <summary>
		/// IS NULL and IS NOT NULL are postfix and complete at once. Other unary operators are
		/// prefix and wait on the stack until _SetOpToNode gives them their argument.
		/// </summary>
		private SqlNode _CreateUnary(UnaryOperation type)
		{
			SqlUnary node = new SqlUnary(type);
			if (type == UnaryOperation.IsNull || type == UnaryOperation.IsNotNull)
			{
				SqlNode top = nodes.Count == 0 ? null : nodes.Peek();
				int priority1 = _GetPriority(node);
				int priority2 = _GetPriority(top);
				// For a + b is null, + (5) outranks IS (4), so + is popped, completed with b and
				// used as the argument. An empty stack gives priority 0, so the current operand is
				// used.
				if (priority1 <= priority2)
				{
					top = nodes.Pop();
					node.Argument = _SetOpToNode(top);
				}
				else
					node.Argument = parseResult;
				parseResult = node;
			}
			else
				Push(node);
			return node;
		}

		/// <summary>
		/// Builds a complete node from the current operand and the pattern and escape in args. Like
		/// BETWEEN and IN, it reduces at most one pending operator of priority 4 or more. It then
		/// wraps the node in NOT when args[1] is true, and the result becomes parseResult without
		/// being pushed.
		/// </summary>
		private SqlNode _CreateLike(object[] args)
		{
			bool isNot = ParserHelper.GetArgument<bool>(args, 1);
			SqlNode pattern = ParserHelper.GetArgument<SqlNode>(args, 2);
			SqlNode escape = ParserHelper.GetArgument<SqlNode>(args, 3);

			SqlNode node = new SqlLike(parseResult, pattern, escape);

			SqlNode top = nodes.Count == 0 ? null : nodes.Peek();
			int priority1 = _GetPriority(node);
			int priority2 = _GetPriority(top);
			if (priority1 <= priority2)
				((SqlLike)node).Argument = _SetOpToNode(nodes.Pop());
			else
				((SqlLike)node).Argument = parseResult;

			if (isNot)
				node = new SqlUnary(UnaryOperation.Not, node);

			parseResult = node;
			return node;
		}

		private SqlNode _CreateBetween(object[] args)
		{
			bool isNot = ParserHelper.GetArgument<bool>(args, 1);
			SqlNode from = ParserHelper.GetArgument<SqlNode>(args, 2);
			SqlNode to = ParserHelper.GetArgument<SqlNode>(args, 3);

			SqlNode node = new SqlBetween(parseResult, from, to);

			SqlNode top = nodes.Count == 0 ? null : nodes.Peek();
			int priority1 = _GetPriority(node);
			int priority2 = _GetPriority(top);
			if (priority1 <= priority2)
				((SqlBetween)node).Argument = _SetOpToNode(nodes.Pop());

			if (isNot)
				node = new SqlUnary(UnaryOperation.Not, node);

			parseResult = node;
			return node;
		}

		private SqlNode _CreateIn(object[] args)
		{
			bool isNot = ParserHelper.GetArgument<bool>(args, 1);
			object val = ParserHelper.GetArgument<object>(args, 2);
			SqlNode options = null;
			List<SqlNode> list = null;
			// args[2] is either a single node, used as options, or a list of value nodes.
			if (val is SqlNode)
				options = (SqlNode)val;
			else
				list = (List<SqlNode>)val;

			SqlNode node = new SqlIn(parseResult, list, options);

			SqlNode top = nodes.Count == 0 ? null : nodes.Peek();
			int priority1 = _GetPriority(node);
			int priority2 = _GetPriority(top);
			if (priority1 <= priority2)
				((SqlIn)node).Argument = _SetOpToNode(nodes.Pop());

			if (isNot)
				node = new SqlUnary(UnaryOperation.Not, node);

			parseResult = node;
			return node;
		}

		private SqlNode _CreateCase(SqlNode input, List<SqlNode> when, List<SqlNode> then, SqlNode elseExp)
		{
			SqlCase node = new SqlCase();
			node.Input = input;
			node.When = when;
			node.Then = then;
			node.Else = elseExp;
			return node;
		}

		private SqlNode _CreateCast(SqlNode input, string typeName)
		{
			SqlCast node = new SqlCast();
			node.Input = input;
			node.TypeName = typeName;
			return node;
		}

		/// <summary>
		/// An empty name gives null and pushes nothing. The name is parsed case-insensitively as
		/// SqlAggregationType, and Enum.Parse throws on an unknown name. The node is pushed so that
		/// ResolveCurrent later sets parseResult as its argument.
		/// </summary>
		private SqlNode _CreateAggregate(string aggrType, string type)
		{
			SqlAggregateFunction node = null;
			if (ConnectionHelper.IsNullOrEmpty(aggrType))
				return null;

			if (ConnectionHelper.AreEqual(type, "aggregate"))
			{
				node = new SqlAggregateFunction();
				node.AggregationType = _CreateAggregationType(aggrType);
			}

			Push(node);
			return node;
		}

		private SqlNode _CreateCoreFunction(object[] args)
		{
			string name = ParserHelper.GetArgument<string>(args, 1);
			List<SqlNode> args1 = ParserHelper.GetArgument<List<SqlNode>>(args, 2);
			return new SqlCoreFunction(name, args1);
		}

		#endregion

		#region helpers

		/// <summary>
		/// Sets the left side or argument of a newly arriving operator; other node types are left
		/// unchanged.
		/// </summary>
		private static void _SetNodeToOp(SqlNode op, SqlNode node)
		{
			if (op.Type == SqlNodeType.Binary)
				((SqlBinary)op).Left = node;
			else if (op.Type == SqlNodeType.Like)
				((SqlLike)op).Argument = node;
			else if (op.Type == SqlNodeType.Between)
				((SqlBetween)op).Argument = node;
			else if (op.Type == SqlNodeType.In)
				((SqlIn)op).Argument = node;
		}

		/// <summary>
		/// Completes a popped node from parseResult: the right operand for binaries, the argument
		/// for unary and aggregate nodes. LIKE, BETWEEN and IN nodes pass through unchanged.
		/// </summary>
		private SqlNode _SetOpToNode(SqlNode node)
		{
			if (node.Type == SqlNodeType.Unary)
				((SqlUnary)node).Argument = parseResult;
			else if (node.Type == SqlNodeType.Binary)
				((SqlBinary)node).Right = parseResult;
			else if (node.Type == SqlNodeType.AggregateFunction)
				((SqlAggregateFunction)node).Argument = parseResult;

			return node;
		}

		private static UnaryOperation _CreateUnaryOperation(string o)
		{
			// The token is lowercased first; a token not in the table throws KeyNotFoundException
			// from the dictionary indexer.
			return unaryOperations[o.ToLowerInvariant()];
		}

		private static BinaryOperation _CreateBinaryOperation(string o)
		{
			return binaryOperations[o.ToLowerInvariant()];			
		}

		private static SqlAggregationType _CreateAggregationType(string o)
		{
			return (SqlAggregationType)Enum.Parse(typeof(SqlAggregationType), o, true);
		}

		/// <summary>
		/// Accepts either an operation value or a node, because _GetPriority passes both.
		/// </summary>
		private static bool _IsUnaryMinus(object node)
		{
			if (node is UnaryOperation)
				return (UnaryOperation)node == UnaryOperation.Minus;
			if (node is SqlNode && ((SqlNode)node).Type == SqlNodeType.Unary && ((SqlUnary)node).Operation == UnaryOperation.Minus)
				return true;
			return false;
		}

		/// <summary>
		/// Null nodes are skipped, so an aggregate with an empty name leaves the stack untouched.
		/// </summary>
		private void Push(SqlNode node)
		{
			if (node != null)
				nodes.Push(node);
		}

		private SqlNode Peek()
		{
			if (nodes.Count != 0)
				return nodes.Peek();
			return null;
		}

		private SqlNode Pop()
		{
			if (nodes.Count != 0)
				return nodes.Pop();
			return null;
		}

		private static bool IsOprator(SqlNodeType type)
		{
			switch (type)
			{
				case SqlNodeType.Binary:
				case SqlNodeType.Unary:
				case SqlNodeType.Like:
				case SqlNodeType.In:
				case SqlNodeType.Between:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Returns 0 for null, for nodes that are not operators and for unary minus; every other
		/// operation must have an entry in priorityDict.
		/// </summary>
		private static int _GetPriority(object node)
		{
			object op = null;
			if (node is SqlNode)
			{
				if (((SqlNode)node).Type == SqlNodeType.Binary)
					op = ((SqlBinary)node).Operation;
				else if (((SqlNode)node).Type == SqlNodeType.Unary)
					op = ((SqlUnary)node).Operation;
				else if (((SqlNode)node).Type == SqlNodeType.Like)
					op = SqlNodeType.Like;
				else if (((SqlNode)node).Type == SqlNodeType.Between)
					op = SqlNodeType.Between;
				else if (((SqlNode)node).Type == SqlNodeType.In)
					op = SqlNodeType.In;
			}
			else if (node is UnaryOperation || node is BinaryOperation)
				op = node;

			if (op == null || _IsUnaryMinus(op))
				return 0;
			return priorityDict[op];
		}

		#endregion
	}

	#endregion
}
