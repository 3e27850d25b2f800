/*
 * Turns a parsed SELECT expression tree back into SQL text. Generate passes one StringBuilder
 * through a set of AppendSql overloads, and AppendSubExpression routes each node by kind: nested
 * statements, FROM lists, operations and collections, identifiers, or raw text. Each call passes
 * the operator of the enclosing expression down as rootOperator, and the operators table compares
 * priorities to decide where parentheses go. Join keywords come from the virtual
 * GenerateSpecificJoinType, and the provider's formatter is applied to the finished text only when
 * the caller asks for it.
 */
using Devart.Shell;
using Devart.Shell.Interfaces;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.CodeDom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Devart.SytaTor.QueryBuilder
{
	using ExpressionType = Devart.SytaTor.LanguageService.StatementExpressions.ExpressionType;
	public abstract class SqlGenerator
	{
		/// <summary>
		/// Built by the provider's language service in the constructor; read only by Generate when
		/// useFormatter is true.
		/// </summary>
		private ICodeFormatter formatter;
		/// <summary>
		/// Priority, associativity and text lookup for operator names, which decide where
		/// parentheses go and how operators are written.
		/// </summary>
		protected Operators operators;
		protected Functions functions;
		/// <summary>
		/// Separator written between list items, FROM items and join groups.
		/// </summary>
		protected string comma = ", ";
		protected bool useAliasesInGroupByClause = true;

		/// <summary>
		/// Finds the database provider registered under providerId and asks it for its
		/// "LanguageService" object; the formatter is taken from that object.
		/// </summary>
		protected SqlGenerator(Guid providerId)
		{
			IDatabaseProviderService service = ServiceManager.GetService<IDatabaseProviderService>();
			IDbLanguageService service2 = service[providerId].CreateObject("LanguageService") as IDbLanguageService;
			this.formatter = service2.CreateFormatter();
		}
		public string Generate(Expression expression)
		{
			return Generate(expression, false);
		}
		/// <summary>
		/// A null expression gives an empty string instead of an exception. Otherwise the raw SQL
		/// is built first and formatting, if requested, is applied once to the whole text.
		/// </summary>
		public string Generate(Expression expression, bool useFormatter)
		{
			if (expression == null)
			{
				return "";
			}
			StringBuilder stringBuilder = new StringBuilder(512);
			this.AppendSql(expression, stringBuilder);
			if (useFormatter)
			{
				return this.formatter.FormatText(stringBuilder.ToString());
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Any JoinType not listed here gives null, which then appears as an empty keyword in the
		/// join text.
		/// </summary>
		public static string GenerateJoinType(JoinType type)
		{
			switch (type)
			{
				case JoinType.InnerJoin:
					return "Inner Join";
				case JoinType.OuterJoin:
					return "Full Outer Join";
				case JoinType.LeftJoin:
					return "Left Outer Join";
				case JoinType.RightJoin:
					return "Right Outer Join";
				case JoinType.NaturalLeftJoin:
					return "Natural Left Join";
				case JoinType.NaturalRightJoin:
					return "Natural Right Join";
				case JoinType.NaturalJoin:
					return "Natural Join";
				case JoinType.CrossJoin:
					return "Cross Join";
				default:
					return null;
			}
		}

		/// <summary>
		/// Join keywords are always written through this method, so a derived generator can change
		/// their spelling for its dialect.
		/// </summary>
		protected virtual string GenerateSpecificJoinType(JoinType type)
		{
			return SqlGenerator.GenerateJoinType(type);
		}

		/// <summary>
		/// Gives the position of the first select item that stands for all columns, or -1 if there
		/// is none.
		/// </summary>
		private static int GetGlobalIdentifierIndex(SelectStatement statement)
		{
			foreach (SelectListItem current in statement.SelectList)
			{
				if (SelectStatement.IsGlobalMultiIdentifier(current))
				{
					return statement.SelectList.IndexOf(current);
				}
			}
			return -1;
		}

		private void AppendSql(SelectStatement statement, StringBuilder sql)
		{
			// A statement with a parent is a subquery, so it is wrapped in parentheses to keep it
			// apart from the surrounding SQL.
			bool isTopLevel = statement.ParentExpression == null;
			string text = this.GenerateSelectList(statement);
			if (text.Length > 0)
			{
				if (!isTopLevel)
				{
					sql.Append('(');
				}
				sql.Append("SELECT ");
				if (statement.UniqueOption)
				{
					sql.Append("DISTINCT ");
				}
				if (!string.IsNullOrEmpty(statement.PreOptions))
				{
					sql.Append(statement.PreOptions.Replace("\r\n", " ")).Append(" ");
				}
				sql.Append(text);
			}
			else
			{
				if (statement.FromList.Count == 0)
				{
					return;
				}
			}
			if (statement.FromList.Count > 0)
			{
				this.AppendSql((Expression)statement.FromList, "FROM", sql);
			}
			else
			{
				// A select list with no FROM items still needs a FROM clause, so DUAL is used.
				sql.Append(" FROM DUAL");
			}
			// Each clause is written only if its collection is non-empty, and the order WHERE,
			// GROUP BY, HAVING, ORDER BY follows SQL grammar.
			this.AppendSql(statement.WhereList, "WHERE", sql);
			this.AppendSql((Expression)statement.GroupList, "GROUP BY", sql);
			this.AppendSql(statement.HavingList, "HAVING", sql);
			this.AppendSql((Expression)statement.OrderList, "ORDER BY", sql);
			if (!string.IsNullOrEmpty(statement.PostOptions))
			{
				sql.Append(" " + statement.PostOptions.Replace("\r\n", " "));
			}
			if (!isTopLevel)
			{
				sql.Append(')');
			}
		}

		/// <summary>
		/// Moves the all-columns item to the front as "*". For example, [a, *, b] becomes "*, "
		/// followed by "a, b". A single "*" with no FROM items gives an empty string, so the
		/// statement is skipped.
		/// </summary>
		private string GenerateSelectList(SelectStatement statement)
		{
			bool noFromItems = statement.FromList.Count == 0;
			StringBuilder stringBuilder = new StringBuilder();
			if (statement.SelectList.Count != 0)
			{
				if (SqlGenerator.GetGlobalIdentifierIndex(statement) > -1)
				{
					if (statement.SelectList.Count == 1)
					{
						if (!noFromItems)
						{
							stringBuilder.Append("* ");
						}
					}
					else
					{
						stringBuilder.Append("*" + this.comma);
					}
				}
				this.AppendSql((Expression)statement.SelectList, stringBuilder);
			}
			else
			{
				if (!noFromItems)
				{
					stringBuilder.Append("* ");
				}
			}
			return stringBuilder.ToString();
		}
		private void AppendSql(Expression expressions, string sectionName, StringBuilder sql)
		{
			// An empty collection adds no keyword, so an empty clause is never left behind.
			if (expressions == null || (expressions is IExpressionCollection && ((ICollection)expressions).Count == 0))
			{
				return;
			}
			sql.AppendFormat(" {0} ", sectionName);
			this.AppendSql(expressions, sql);
		}

		private void AppendSql(IExpressionCollection expressions, StringBuilder sql, string rootOperator)
		{
			string postfixExpression = null;
			GroupItemCollection groupItemCollection = null;
			SelectItemCollection selectItemCollection = expressions as SelectItemCollection;
			if (selectItemCollection == null)
			{
				groupItemCollection = (expressions as GroupItemCollection);
				if (groupItemCollection != null)
				{
					postfixExpression = groupItemCollection.PostOptions;
				}
			}
			else
			{
				postfixExpression = selectItemCollection.PostOptions;
			}
			// For select lists this is the index of the all-columns item, which is skipped here
			// because GenerateSelectList has already written it as a leading "*". For other
			// collections it is -1.
			int num = (selectItemCollection != null) ? SqlGenerator.GetGlobalIdentifierIndex(((Expression)expressions).Statement) : -1;
			bool wrapInParentheses = this.operators.GetPriority(rootOperator) > 0;
			if (wrapInParentheses)
			{
				sql.Append("(");
			}
			for (int i = 0; i < ((ICollection)expressions).Count; i++)
			{
				if (selectItemCollection != null)
				{
					if (i != num)
					{
						this.AppendSql(expressions[i] as SelectListItem, sql);
					}
				}
				else
				{
					if (groupItemCollection != null)
					{
						this.AppendSql(expressions[i] as GroupListItem, sql);
					}
					else
					{
						this.AppendSql(expressions[i], sql);
					}
				}
				// The separator is left out before the skipped item and after it when it comes
				// first. For [*, a, b] (num 0): i=0 writes nothing, i=1 writes "a, ", i=2 writes
				// "b". For [a, *, b] (num 1): i=0 writes "a", i=1 writes ", ", i=2 writes "b".
				if (num != i + 1 && i < ((ICollection)expressions).Count - 1 && (num != 0 || i != 0))
				{
					sql.Append(this.comma);
				}
			}
			if (!string.IsNullOrEmpty(postfixExpression))
			{
				sql.AppendFormat(" {0} ", postfixExpression.Replace("\r\n", " "));
			}
			if (wrapInParentheses)
			{
				sql.Append(")");
			}
		}

		private void AppendSql(MultiOperation operation, StringBuilder sql, string rootOperator)
		{
			bool singleOperator = operation.Operators.Count == 1;
			int priority = this.operators.GetPriority(operation.Operators[0]);
			int priority2 = this.operators.GetPriority(rootOperator);
			// A sub-operation binding less tightly than its parent must be parenthesised. For
			// example, with root priority 3 and inner priority 2, the inner operands are wrapped.
			bool wrapInParentheses = operation.Operators[0] != "None" && priority2 > priority;
			// At equal priority, parentheses are dropped only when the inner operator can be
			// combined and the outer one is associative, so the grouping does not change meaning.
			if (!wrapInParentheses && priority2 == priority && (!this.operators.IsCombinedOperator(operation.Operators[0]) || !this.operators.IsAssociativeOperator(rootOperator)))
			{
				wrapInParentheses = true;
			}
			if (wrapInParentheses)
			{
				sql.Append("(");
			}
			for (int i = 0; i < operation.Count; i++)
			{
				// Operand i is rendered against operator i, or the last operator when there are
				// fewer operators than operands. With one operator, such as AND over three
				// operands, every operand sees AND as its root.
				string text = operation.Operators[(i >= operation.Operators.Count) ? (operation.Operators.Count - 1) : i];
				this.AppendSubExpression(operation[i], sql, text);
				if (singleOperator)
				{
					if (i < operation.Count - 1)
					{
						sql.Append(this.AddOperatorSql(operation.Operators[0]));
					}
				}
				else
				{
					// With mixed operators, operator i follows operand i, so n operands normally
					// carry n-1 operators.
					if (i < operation.Operators.Count)
					{
						sql.Append(this.AddOperatorSql(operation.Operators[i]));
					}
				}
			}
			if (wrapInParentheses)
			{
				sql.Append(")");
			}
		}

		private string AddOperatorSql(string operatorName)
		{
			// The "None" operator is written without surrounding spaces.
			if (operatorName == "None")
			{
				return this.operators.ConstToString(operatorName);
			}
			return string.Format(CultureInfo.InvariantCulture, " {0} ", new object[]
			{
				this.operators.ConstToString(operatorName)
			});
		}

		private void AppendSql(UnaryOperation operation, StringBuilder sql, string rootOperator)
		{
			int priority = this.operators.GetPriority(rootOperator);
			int priority2 = this.operators.GetPriority(operation.Operator);
			// The operand is wrapped when the enclosing operator binds at least as tightly as this
			// unary operator.
			bool wrapInParentheses = priority >= priority2;
			if (wrapInParentheses)
			{
				sql.Append("(");
			}
			sql.AppendFormat("{0} ", this.operators.ConstToString(operation.Operator));
			this.AppendSubExpression(operation.Operand, sql, operation.Operator);
			if (wrapInParentheses)
			{
				sql.Append(")");
			}
		}

		private void AppendSql(FunctionOperation function, StringBuilder sql)
		{
			// Functions marked as subquery functions take their argument without parentheses, so
			// the operand itself supplies any brackets, such as a nested SELECT.
			bool wrapInParentheses = !this.functions.IsSubqueryFunction(function.Function);
			sql.Append(function.Function);
			if (wrapInParentheses)
			{
				sql.Append("(");
			}
			if (function.Expression != null)
			{
				this.AppendSql(function.Expression, sql);
			}
			if (wrapInParentheses)
			{
				sql.Append(")");
			}
		}

		private void AppendSql(SelectListItem selectItem, StringBuilder sql)
		{
			// The all-columns item is never written here; GenerateSelectList has already put it in
			// the text as "*".
			if (SelectStatement.IsGlobalMultiIdentifier(selectItem))
			{
				return;
			}
			this.AppendSql((Expression)selectItem, sql);
			if (!string.IsNullOrEmpty(selectItem.Alias))
			{
				sql.Append(" AS ");
				sql.Append(selectItem.GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.IdentifierQuotationOnDemand));
			}
		}

		private void AppendSql(FromListItem fromItem, StringBuilder sql)
		{
			this.AppendSql((Expression)fromItem, sql);
			// An alias is written for joins, and for items whose alias differs from the name the
			// statement gives their reference, so redundant aliases are left out.
			if (fromItem.ExpressionType == ExpressionType.Join || fromItem.Alias != fromItem.Statement.GetName(fromItem.Reference, false))
			{
				sql.Append(" ");
				sql.Append(fromItem.GetIdentifier(IdentifierOptions.MarkAliases | IdentifierOptions.IdentifierQuotationOnDemand));
			}
			if (!string.IsNullOrEmpty(fromItem.PostOptions))
			{
				sql.AppendFormat(" {0} ", fromItem.PostOptions.Replace("\r\n", " "));
			}
		}

		private void AppendSql(GroupListItem groupItem, StringBuilder sql)
		{
			this.AppendSql((Expression)groupItem, sql);
			// Only a descending order is written; ascending is the SQL default and is left
			// implicit.
			if (groupItem.Order == OrderType.Desc)
			{
				sql.Append(" " + groupItem.Order);
			}
		}

		/// <summary>
		/// The top-level entry for any node: "None" as root means the node has no enclosing
		/// operator.
		/// </summary>
		private void AppendSql(Expression expression, StringBuilder sql)
		{
			this.AppendSubExpression(expression, sql, "None");
		}

		private void AppendSubExpression(Expression expression, StringBuilder sql, string rootOperator)
		{
			if (expression.ExpressionType == ExpressionType.SelectStatement)
			{
				this.AppendSql(expression as SelectStatement, sql);
				return;
			}
			FromItemCollection fromItemCollection = expression as FromItemCollection;
			if (fromItemCollection != null)
			{
				this.AppendSql(fromItemCollection, sql);
				return;
			}
			// Join-typed nodes go to the runtime-type dispatcher below, references and wildcards
			// are written as dotted identifiers quoted only when needed, and everything else is
			// written from its stored Text.
			switch (expression.ExpressionType)
			{
				case ExpressionType.Join:
					this.AppendSql(expression, sql, rootOperator);
					return;
				case ExpressionType.Reference:
				case ExpressionType.WildcardIdentifier:
					sql.Append(expression.GetIdentifier(IdentifierOptions.DotsInMultiIdentifier | IdentifierOptions.IdentifierQuotationOnDemand));
					return;
				default:
					sql.Append(expression.Text);
					return;
			}
		}

		/// <summary>
		/// Chooses the overload by the node's runtime class. A node matching none of these classes
		/// raises NotSupportedException.
		/// </summary>
		private void AppendSql(Expression expression, StringBuilder sql, string rootOperator)
		{
			if (expression is FunctionOperation)
			{
				this.AppendSql(expression as FunctionOperation, sql);
				return;
			}
			if (expression is UnaryOperation)
			{
				this.AppendSql(expression as UnaryOperation, sql, rootOperator);
				return;
			}
			if (expression is MultiOperation)
			{
				this.AppendSql(expression as MultiOperation, sql, rootOperator);
				return;
			}
			if (expression is IExpressionCollection)
			{
				this.AppendSql(expression as IExpressionCollection, sql, rootOperator);
				return;
			}
			if (expression is CompoundExpression)
			{
				this.AppendSql((expression as CompoundExpression).Expression, sql);
				return;
			}
			throw new NotSupportedException();
		}

		private void AppendSql(FromItemCollection fromItems, StringBuilder sql)
		{
			// FROM items that are not part of a join are written first, separated by commas. The
			// join groups follow, and a comma is added after the last standalone item only if
			// groups exist.
			JoinGroups joinGroups = fromItems.Statement.GetJoinGroups();
			FromItemCollection fromItemCollection = new FromItemCollection(true);
			foreach (FromListItem current in fromItems)
			{
				if (!SelectStatement.InJoin(current))
				{
					fromItemCollection.Add(current);
				}
			}
			int num;
			for (num = 0; num < fromItemCollection.Count; num++)
			{
				this.AppendSql(fromItemCollection[num], sql);
				if (num < fromItemCollection.Count - 1 || joinGroups.Count > 0)
				{
					sql.Append(this.comma);
				}
			}
			for (int i = 0; i < joinGroups.Count; i++)
			{
				for (int j = 0; j < joinGroups[i].Count; j++)
				{
					// Within a group, only the first join writes its left item. Later joins add
					// just their keyword and right item, chaining into one join expression, for
					// example "A Inner Join B ON c1 Left Outer Join C ON c2".
					bool isLast = j == joinGroups[i].Count - 1;
					JoinItem nextJoinItem = isLast ? null : joinGroups[i][j + 1];
					// firstRightItem is true except for the last join, so nextJoinItem is non-null
					// whenever the callee reads it.
					this.AppendSql(joinGroups[i][j], nextJoinItem, j == 0, !isLast, sql);
				}
				if (i < joinGroups.Count - 1)
				{
					sql.Append(this.comma);
				}
			}
		}

		private void AppendSql(JoinItem joinItem, JoinItem nextJoinItem, bool appendLeftJoinItem, bool firstRightItem, StringBuilder sql)
		{
			if (appendLeftJoinItem)
			{
				if (!string.IsNullOrEmpty(joinItem.PreOptions))
				{
					sql.AppendFormat(" {0} ", joinItem.PreOptions.Replace("\r\n", " "));
				}
				this.AppendSql(joinItem.LeftJoinItem, sql);
			}
			sql.AppendFormat(" {0} ", this.GenerateSpecificJoinType(joinItem.JoinType));
			// The next join's pre-options are written before this join's right item, which is also
			// the left item of the next join.
			if (firstRightItem && !string.IsNullOrEmpty(nextJoinItem.PreOptions))
			{
				sql.AppendFormat(" {0} ", nextJoinItem.PreOptions.Replace("\r\n", " "));
			}
			this.AppendSql(joinItem.RightJoinItem, sql);
			if (joinItem.Condition != null)
			{
				sql.Append(" ON ");
				this.AppendSql(joinItem.Condition, sql);
			}
			if (!string.IsNullOrEmpty(joinItem.PostOptions))
			{
				sql.AppendFormat(" {0} ", joinItem.PostOptions.Replace("\r\n", " "));
			}
		}
	}
}
