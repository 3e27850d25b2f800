/*
 * Resolves the names inside a parsed SELECT statement, or inside a text fragment parsed for one of
 * its clauses, against database tables, views and columns and against the statement's own select
 * items. The work runs as separate passes chosen by AnalyzeOptions. Describe binds FROM items to
 * schema objects and checks aliases. References binds column references and moves column-to-column
 * WHERE comparisons into joins. Links records back-links from FROM items and select items to the
 * expressions that use them, and ClearText empties the text of resolved columns; the entry points
 * run Describe first and ClearText last. Each pass walks the clauses through one dispatcher that
 * resolves against the FROM list and one that resolves against the select list, recursing into
 * subqueries with the enclosing statement as parent and an optional CTE statement as last search
 * scope, while a shared dictionary carries each expression's earlier matches between passes.
 */
namespace Devart.SytaTor.QueryBuilder
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;

    using Devart.SytaTor.LanguageService.StatementExpressions;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Devart.Shell.LanguageService;

    /// <summary>
    /// Binds one connection's converter, language service and factory at construction. All calls on
    /// an instance share one match cache, so one analysis must finish before the next entry call
    /// clears that cache.
    /// </summary>
    public class SelectStatementAnalyzer : ISelectStatementAnalyzer
    {
        /// <summary>
        /// Splits, compares, validates and unquotes schema names; the name lookups below compare
        /// through it, so matching follows its case and quoting rules.
        /// </summary>
        private SchemaObjectNameConverter _nameConverter;
        /// <summary>
        /// Provides the object factory and CreateObjectByType, which turns a FROM item's text into
        /// a table or view object during Describe.
        /// </summary>
        private IDataConnectionSupport _connectionSupport;
        /// <summary>
        /// Parses clause text into Expression trees for the text-based Analyze overloads.
        /// </summary>
        private IDbLanguageService _languageService;
        /// <summary>
        /// Built lazily on first use by FindComplexSliForSort and then shared by every instance,
        /// because the field is static.
        /// </summary>
        private static SubQueryEnumerator _gliValidator;
        /// <summary>
        /// Cache keyed by expression. It holds the FROM item and select item that an earlier pass
        /// found for a column reference, plus the options gathered for it, so a later pass, or the
        /// select-list dispatcher running after the FROM-list dispatcher, reuses the match instead
        /// of searching again. The public Analyze, AnalyzeComplexStructure and ResolveReferences
        /// clear it; ResolveLinks does not, so it reuses what the last of those calls stored.
        /// </summary>
        private Dictionary<Expression, _StatItemPart> _statItemPartDictionary = new Dictionary<Expression, _StatItemPart>();

        public ISqlScriptState ScriptState { get; set; }

        public StatementSupport StatementSupport { get; } = new StatementSupport();

        /// <summary>
        /// Takes the name converter and language service from the connection's factory by name; the
        /// casts throw InvalidCastException if the factory returns objects of other types.
        /// </summary>
        public SelectStatementAnalyzer(IDataConnectionSupport connectionSupport)
        {
            _connectionSupport = connectionSupport;
            _nameConverter = (SchemaObjectNameConverter)connectionSupport.Factory.CreateObject("SchemaObjectNameConverter");
            _languageService = (IDbLanguageService)connectionSupport.Factory.CreateObject("LanguageService");
        }

        /// <summary>
        /// Normalizes and checks FROM item aliases in list order. An item without an alias gets its
        /// identifier, quotes are stripped, and each alias is then checked by the statement against
        /// the items already processed.
        /// </summary>
        private void CheckFromListAliases(FromItemCollection fromList)
        {
            // Grows as the loop runs, so CheckAlias sees, for each item, only the items that come
            // before it.
            List<FromListItem> actualResult = new List<FromListItem>();
         
            foreach (FromListItem derived in fromList)
            {
               
                // A missing alias is filled from the item's identifier with wildcards skipped,
                // then unquoted, so later alias lookups compare bare names.
                if (string.IsNullOrEmpty(derived.Alias))
                {
                    derived.Alias = derived.GetIdentifier(IdentifierOptions.SkipWildCards);
                }
                if (_nameConverter.IsQuoted(derived.Alias))
                {
                    derived.Alias = _nameConverter.ClearQuotes(derived.Alias);
                }
                try
                {
                    // CheckAlias reports problems as MessageException; rewrapping it as
                    // AnalyzerException attaches the item's text span, so the error points at the
                    // offending item.
                    fromList.Statement.CheckAlias(derived.Alias, actualResult, false);
                }
                catch (MessageException exception)
                {
                    throw new AnalyzerException(exception.Message, exception, derived.TextSpan);
                }
                actualResult.Add(derived);
            }
        }

        /// <summary>
        /// Parses text in the given clause context. The cast throws if the language service returns
        /// something other than an Expression, and a null result passes through to the caller's
        /// check.
        /// </summary>
        private Expression CreateExpression(string text, CodeContext codeContext)
        {
            return (Expression)_languageService.GetExpression(text, codeContext);
        }

        /// <summary>
        /// Entry point for a single clause fragment. It clears the match cache and runs all four
        /// passes with no CTE scope, so the fragment is resolved only against the statement and its
        /// enclosing queries.
        /// </summary>
        public Expression Analyze(SelectStatement statement, SelectClauseType clauseType, string text, ExpressionValidationHandler validateExpression)
        {
            // Stale matches from an earlier analysis would otherwise be reused for expressions of
            // the new tree.
            _statItemPartDictionary.Clear();
            return this.Analyze(statement, clauseType, CodeContext.Unknown, text, 
                AnalyzeOptions.Describe | AnalyzeOptions.References | AnalyzeOptions.Links | AnalyzeOptions.ClearText, validateExpression, null, SelectClauseType.Unknown);
        }

        /// <summary>
        /// Parses text for one clause and runs the passes selected by analyzeOption in fixed order:
        /// Describe, References, the first validation call, Links, alias generation for FROM
        /// fragments, ClearText, then the second validation call. Each pass calls the
        /// statement-level Analyze with a single option.
        /// </summary>
        private Expression Analyze(SelectStatement topStatement, SelectClauseType clauseType, CodeContext codeContext, string text, AnalyzeOptions analyzeOption, ExpressionValidationHandler validateExpression, SelectStatement cteStatement, SelectClauseType cteStatementClause)
        {
            // A null text is reported as ArgumentException; an empty string still goes on to the
            // parser.
            if (text == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "text", "Analyze" }));
            }
            // An unknown context is derived from the clause type. GetCodeContext throws for clause
            // types it does not list.
            if (codeContext == CodeContext.Unknown)
            {
                codeContext = GetCodeContext(clauseType);
            }
            Expression expression = this.CreateExpression(text, codeContext);
            // The parse must yield a root expression; a null result or one already attached to a
            // parent is rejected.
            if ((expression == null) || (expression.ParentExpression != null))
            {
                throw new InvalidOperationException();
            }
            // Without a CTE statement, the top statement itself becomes the fallback scope, so
            // fallback lookups search the same statement again under the requested clause.
            if (cteStatement == null)
            {
                cteStatement = topStatement;
                cteStatementClause = clauseType;
            }
            // Describe goes first so FROM items carry their table or view objects before
            // References looks up columns in them.
            if ((analyzeOption & AnalyzeOptions.Describe) == AnalyzeOptions.Describe)
            {
                this.Analyze(topStatement, clauseType, expression, AnalyzeOptions.Describe, cteStatement, cteStatementClause);
            }
            try
            {
                // Asterisk fragments skip the References pass.
                if ((expression.ExpressionType != ExpressionType.AsteriskReference) && ((analyzeOption & AnalyzeOptions.References) == AnalyzeOptions.References))
                {
                    this.Analyze(topStatement, clauseType, expression, AnalyzeOptions.References, cteStatement, cteStatementClause);
                }
            }
            catch (AnalyzerException exception)
            {
                // Only recoverable errors on expressions that are not function operations get the
                // re-parse fallback; all other errors propagate unchanged.
                if (exception.Recoverable && !(expression is FunctionOperation))
                {
                    try
                    {
                        // Recovery passes the text through ValidateString and parses it again.
                        // That fresh expression is returned as it is, without any further pass and
                        // without the validation callback.
                        return this.CreateExpression(_nameConverter.ValidateString(text), codeContext);
                    }
                    catch (ParsingFailException)
                    {
                        // If even the validated text fails to parse, the original analyzer error
                        // is rethrown rather than the parse error.
                        throw exception;
                    }
                }
                throw;
            }
            // The callback runs twice: with false after the References step, and with true after
            // Links and ClearText.
            if (validateExpression != null)
            {
                validateExpression(expression, false);
            }
            if ((analyzeOption & AnalyzeOptions.Links) == AnalyzeOptions.Links)
            {
                this.Analyze(topStatement, clauseType, expression, AnalyzeOptions.Links, cteStatement, cteStatementClause);
            }
            // A FROM fragment that still has no alias gets a generated one from the top statement,
            // after the Links step.
            if (clauseType == SelectClauseType.FromList)
            {
                FromListItem item = expression as FromListItem;
                if ((item != null) && string.IsNullOrEmpty(item.Alias))
                {
                    topStatement.GenerateFromItemAlias(item);
                }
            }
            // ClearText runs last because it empties the text of resolved column references, which
            // every earlier lookup splits and compares.
            if ((analyzeOption & AnalyzeOptions.ClearText) == AnalyzeOptions.ClearText)
            {
                this.Analyze(topStatement.FromList, expression, clauseType, AnalyzeOptions.ClearText, cteStatement, cteStatementClause);
            }
            if (validateExpression != null)
            {
                validateExpression(expression, true);
            }
            return expression;
        }

        /// <summary>
        /// Runs one pass over an expression that belongs to the statement.
        /// </summary>
        private void Analyze(SelectStatement statement, SelectClauseType clause, Expression expression, AnalyzeOptions currentOption, SelectStatement cteStatement, SelectClauseType cteStatementClause)
        {
            // Only values declared as members of AnalyzeOptions are accepted. An OR of flags that
            // is not itself a declared member is rejected, so callers pass one pass at a time.
            List<AnalyzeOptions> list = new List<AnalyzeOptions>((AnalyzeOptions[])Enum.GetValues(typeof(AnalyzeOptions)));
            if (!list.Contains(currentOption))
            {
                throw new ArgumentException("Combination of options are not supported here");
            }
            // The FROM list is searched for every clause. ORDER BY, GROUP BY and HAVING also go
            // through the select-list dispatcher, where select aliases and positions can resolve
            // what the FROM list cannot.
            this.Analyze(statement.FromList, expression, clause, currentOption, cteStatement, cteStatementClause);
            if (IsExpressionCollectionContainingSelectListItem(clause))
            {
                this.Analyze(statement.SelectList, expression, clause, currentOption, cteStatement, cteStatementClause);
            }
        }

        /// <summary>
        /// One-to-one mapping from clause type to parser context; Unknown maps to Unknown.
        /// </summary>
        private static CodeContext GetCodeContext(SelectClauseType clauseType)
        {
            switch (clauseType)
            {
                case SelectClauseType.Unknown:
                    {
                        return CodeContext.Unknown;
                    }
                case SelectClauseType.SelectList:
                    {
                        return CodeContext.SelectList;
                    }
                case SelectClauseType.FromList:
                    {
                        return CodeContext.FromList;
                    }
                case SelectClauseType.WhereList:
                    {
                        return CodeContext.WhereList;
                    }
                case SelectClauseType.HavingList:
                    {
                        return CodeContext.HavingList;
                    }
                case SelectClauseType.GroupList:
                    {
                        return CodeContext.GroupList;
                    }
                case SelectClauseType.OrderList:
                    {
                        return CodeContext.OrderList;
                    }
                case SelectClauseType.JoinList:
                    {
                        return CodeContext.JoinList;
                    }
            }
            // Any clause type without a case above ends here.
            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "SelectClauseType", "GetCodeContext" }));
        }

        /// <summary>
        /// True for the three clauses that may name select-list items. Both dispatchers use it to
        /// defer FROM-item binding to the select-list pass for these clauses.
        /// </summary>
        private static bool IsExpressionCollectionContainingSelectListItem(SelectClauseType clauseType)
        {
            return ((clauseType == SelectClauseType.OrderList) || (clauseType == SelectClauseType.GroupList)) || (clauseType == SelectClauseType.HavingList);
        }

        /// <summary>
        /// Collects, from a WHERE tree, comparisons between columns of two different FROM items,
        /// keyed by the pair of items. Recursion starts at depth 1, which is the whole WHERE
        /// expression.
        /// </summary>
        private Dictionary<JoinKey, IList<MultiOperation>> GetJoinConditions(MultiOperation expression, SelectStatement topStatement, SelectClauseType clause)
        {
            Dictionary<JoinKey, IList<MultiOperation>> dictionary = new Dictionary<JoinKey, IList<MultiOperation>>();
            AddJoinConditions(expression, 1, dictionary, topStatement, clause);
            return dictionary;
        }

        /// <summary>
        /// Depth 1 is the WHERE root and depth 2 its direct operands under a top-level AND chain;
        /// nothing deeper is examined. The first comparison found for a pair becomes the key's
        /// expression, and later ones for the same pair go into the key's list.
        /// </summary>
        private void AddJoinConditions(MultiOperation expression, int depth, Dictionary<JoinKey, IList<MultiOperation>> joinConditions, SelectStatement topStatement, SelectClauseType clauseType)
        {
            // Operands that are not MultiOperation arrive here as null through the as-cast at the
            // recursive call and are skipped.
            if (expression == null)
            {
                return;
            }
            if (depth > 2)
            {
                return;
            }
            // A single operator means a binary operation, which is the only shape that can be a
            // join comparison.
            if (expression.Operators.Count == 1)
            {
                // The statement's own operator set is used when present; otherwise a fresh one is
                // created from the connection's factory.
                Operators operators = (expression.Statement.Operators != null) ? expression.Statement.Operators : ((Operators)this._connectionSupport.Factory.CreateObject("Operators"));
            
                if (operators.IsComparisonOperator(expression.Operators[0]))
                {
                    // Both operands must be plain column references, so a comparison of a column
                    // with a literal is ignored.
                    Expression expression2 = expression[0];
                    Expression expression3 = expression[1];
                    if ((expression2.ExpressionType != ExpressionType.ColumnReference) || (expression3.ExpressionType != ExpressionType.ColumnReference))
                    {
                        return;
                    }
                    // Each side is resolved to the FROM item that owns it; if either side resolves
                    // to no item, the comparison stays in WHERE.
                    FromListItem leftItem = this.FindJoinItem(expression2, topStatement, clauseType);
                    if (leftItem == null)
                    {
                        return;
                    }
                    FromListItem rightItem = this.FindJoinItem(expression3, topStatement, clauseType);
                    if (rightItem == null)
                    {
                        return;
                    }
                    // When both columns come from the same FROM item, the comparison is a filter
                    // on one item and is left alone.
                    if (leftItem == rightItem)
                    {
                        return;
                    }
                    // Stays null when neither side is in a join; it is set only when both are, to
                    // the existing join connecting them in either direction.
                    JoinItem parentForFromListItem = null;
                    bool rightInJoin = SelectStatement.InJoin(rightItem);
                    // If only one of the two items already takes part in a join, the comparison is
                    // left in WHERE. When both do, it moves only if an existing join links exactly
                    // these two items.
                    if (SelectStatement.InJoin(leftItem))
                    {
                        if (!rightInJoin)
                        {
                            return;
                        }
                        foreach (JoinItem item3 in expression.Statement.JoinList)
                        {
                            if (((item3.LeftJoinItem == leftItem) && (item3.RightJoinItem == rightItem)) || ((item3.LeftJoinItem == rightItem) && (item3.RightJoinItem == leftItem)))
                            {
                                parentForFromListItem = item3;
                                break;
                            }
                        }
                        if (parentForFromListItem == null)
                        {
                            return;
                        }
                    }
                    else if (rightInJoin)
                    {
                        return;
                    }
                    // Looks for a key for this pair in either order, so a.x = b.x and b.y = a.y
                    // share one key.
                    KeyValuePair<JoinKey, IList<MultiOperation>> pair = GetKeyValuePair(joinConditions, leftItem, rightItem);
                    // At depth 1 the dictionary is still empty, so a new key is always made. At
                    // depth 2, a new key is made only for a pair not seen yet. Example: a.x = b.x
                    // And a.y = b.y gives one key with expression a.x = b.x and list [a.y = b.y].
                    if ((depth == 1) || (pair.Key == null))
                    {
                        joinConditions.Add(new JoinKey(leftItem, rightItem, expression, parentForFromListItem), new List<MultiOperation>());
                    }
                    else if (pair.Key != null)
                    {
                        pair.Value.Add(expression);
                    }
                    return;
                }
            }
            // Only the root is searched further, and only when every operator is And. One Or, for
            // example, leaves the whole WHERE clause untouched.
            if (depth <= 1)
            {
                foreach (string str in expression.Operators)
                {
                    if (str != "And")
                    {
                        return;
                    }
                }
                foreach (Expression expression4 in expression)
                {
                    this.AddJoinConditions(expression4 as MultiOperation, depth + 1, joinConditions, topStatement, clauseType);
                }
            }
        }

        /// <summary>
        /// Resolves a join-candidate column in its own statement, searching as a WHERE-clause
        /// reference, so ambiguity is reported as it would be in WHERE.
        /// </summary>
        private FromListItem FindJoinItem(Expression expression, SelectStatement topStatement, SelectClauseType clauseType)
        {
            FromListItem item = this.FindFromListItem(expression.Statement, expression, SelectClauseType.WhereList);
            return item;
        }

        /// <summary>
        /// Runs the given pass over the WHERE clause. In the References pass it also moves
        /// column-to-column comparisons found by GetJoinConditions out of WHERE and into join
        /// conditions.
        /// </summary>
        private void CorrectJoinConditions(SelectStatement statement, AnalyzeOptions currentOption, SelectStatement cteStatement, SelectClauseType cteStatementClause)
        {
            // Describe and ClearText only walk WHERE; no conditions move.
            if ((currentOption == AnalyzeOptions.Describe) || (currentOption == AnalyzeOptions.ClearText))
            {
                this.Analyze(statement.FromList, statement.WhereList, SelectClauseType.WhereList, currentOption, cteStatement, cteStatementClause);
            }
            else if ((currentOption & AnalyzeOptions.References) == AnalyzeOptions.References)
            {
                // WHERE references are bound first, because GetJoinConditions resolves each column
                // to its FROM item.
                this.Analyze(statement.FromList, statement.WhereList, SelectClauseType.WhereList, AnalyzeOptions.References, cteStatement, cteStatementClause);
                Dictionary<JoinKey, IList<MultiOperation>> joinConditions = this.GetJoinConditions(statement.WhereList as MultiOperation, cteStatement, cteStatementClause);
                foreach (KeyValuePair<JoinKey, IList<MultiOperation>> pair in joinConditions)
                {
                    // The key's comparison is dropped from WHERE, and each extra comparison for
                    // the same pair is removed from its parent collection.
                    SelectStatement.DropPartExpression(((Expression)pair.Key.Expression));
                    foreach (MultiOperation operation in pair.Value)
                    {
                        ((ExpressionCollection<Expression>)((Expression)operation).ParentExpression).Remove(operation);
                    }
                    JoinItem item = pair.Key.Join;
                    // A join not yet in the statement's join list is added. Only for a join that
                    // was already present is the key's comparison merged into its condition here.
                    if (!((ExpressionCollection<JoinItem>)statement.JoinList).Contains(item))
                    {
                        ((ExpressionCollection<JoinItem>)statement.JoinList).Add(item);
                    }
                    else
                    {
                        AddNewJoinCondition(item, pair.Key.Expression);
                    }

                    // Extra comparisons for the pair are ANDed into the join condition one by one,
                    // in the order they were found.
                    for (int i = 0; i < pair.Value.Count; i++)
                    {
                        AddNewJoinCondition(item, pair.Value[i]);
                    }
                }
            }
            // Checked separately from the branches above, so a combined option holding both
            // References and Links gets both treatments.
            if ((currentOption & AnalyzeOptions.Links) == AnalyzeOptions.Links)
            {
                this.Analyze(statement.FromList, statement.WhereList, SelectClauseType.WhereList, AnalyzeOptions.Links, cteStatement, cteStatementClause);
            }
        }

        /// <summary>
        /// Order-insensitive lookup of a key for two items. With no match it returns a default pair
        /// whose Key is null, which callers test.
        /// </summary>
        private static KeyValuePair<JoinKey, IList<MultiOperation>> GetKeyValuePair(Dictionary<JoinKey, IList<MultiOperation>> joinConditions, FromListItem leftItem, FromListItem rightItem)
        {
            foreach (KeyValuePair<JoinKey, IList<MultiOperation>> pair in joinConditions)
            {
                if (((pair.Key.LeftItem == leftItem) && (pair.Key.RightItem == rightItem)) || ((pair.Key.LeftItem == rightItem) && (pair.Key.RightItem == leftItem)))
                {
                    return pair;
                }
            }
            return new KeyValuePair<JoinKey, IList<MultiOperation>>();
        }

        /// <summary>
        /// Sets the condition when the join has none; otherwise merges the new condition into the
        /// existing one through InsertExpression.
        /// </summary>
        private static void AddNewJoinCondition(JoinItem join, Expression newCondition)
        {
            if (join.Condition == null)
            {
                join.Condition = newCondition;
            }
            else
            {
                // The old condition is detached from the join while InsertExpression works on it.
                // The root comes back by ref and may differ from the old condition, so it is
                // stored back afterwards.
                Expression expression = join.Condition;
                join.Condition = null;
                SelectStatement.InsertExpression(ref expression, newCondition, false);
                join.Condition = expression;
            }
        }

        /// <summary>
        /// Analyzes an expression tree that was built rather than parsed from one string. Nested
        /// general-complex parts are re-parsed with Describe and References; then Links and
        /// ClearText run over the whole tree in the statement.
        /// </summary>
        public Expression AnalyzeComplexStructure(SelectStatement statement, SelectClauseType clauseType, Expression expression, ExpressionValidationHandler validateExpression)
        {
            // The tree must not yet belong to a statement.
            if (expression.Statement != null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "statement", "AnalyzeComplexStructure" }));
            }
            _statItemPartDictionary.Clear();
            // Describe and References are applied per re-parsed part, while Links and ClearText
            // below walk the final tree as a whole.
            expression = this.InnerAnalyzeComplexStructure(statement, clauseType, expression, AnalyzeOptions.Describe | AnalyzeOptions.References);
            if (validateExpression != null)
            {
                validateExpression(expression, false);
            }
            this.Analyze(statement, clauseType, expression, AnalyzeOptions.Links, null, SelectClauseType.Unknown);
            this.Analyze(statement, clauseType, expression, AnalyzeOptions.ClearText, null, SelectClauseType.Unknown);
            if (validateExpression != null)
            {
                validateExpression(expression, true);
            }
            return expression;
        }

        /// <summary>
        /// Recursively replaces every general-complex leaf with a freshly parsed and analyzed
        /// version of its text. Collections and compound expressions keep their own node and get
        /// their children swapped in place.
        /// </summary>
        private Expression InnerAnalyzeComplexStructure(SelectStatement statement, SelectClauseType clauseType, Expression expression, AnalyzeOptions analyzeOption)
        {
            if (expression == null)
            {
                return null;
            }
            // Each child is analyzed and swapped into the collection at the same position.
            IExpressionCollection expressions = expression as IExpressionCollection;
            if (expressions != null)
            {
                for (int i = 0; i < expressions.Count; i++)
                {
                    Expression expression2 = this.InnerAnalyzeComplexStructure(statement, clauseType, expressions[i], analyzeOption);
                    SelectStatement.SwapExpressions(expression, expressions[i], expression2);
                }
                return expression;
            }
            if (expression.ExpressionType == ExpressionType.Select)
            {
                throw new NotImplementedException();
            }
            // A compound wrapper keeps its node and only its inner expression is replaced. Any
            // other general-complex node is re-parsed from its text in a context derived from its
            // parent.
            if (expression.ExpressionType == ExpressionType.GeneralComplex)
            {
                CompoundExpression compound = expression as CompoundExpression;
                if (compound != null)
                {
                    Expression expression3 = this.InnerAnalyzeComplexStructure(statement, clauseType, compound.Expression, analyzeOption);
                    SelectStatement.SwapExpressions(compound, compound.Expression, expression3);
                    return compound;
                }
                // Without a function parent, the text is parsed alone, with Exists or Is/IsNot
                // parents choosing a special context.
                FunctionOperation operation = expression.ParentExpression as FunctionOperation;
                if (operation == null)
                {
                    return this.Analyze(statement, clauseType, GetCodeContext(expression), expression.Text, analyzeOption, null, null, SelectClauseType.Unknown);
                }
                // Under a function, the text is wrapped as a call so it parses as an argument. For
                // function F and text a + b, this parses F(a + b) and returns the argument of the
                // result. The format uses the invariant culture so the built text does not depend
                // on locale.
                string text = string.Format(CultureInfo.InvariantCulture, "{0}({1})", new object[] { operation.Function, expression.Text });
                operation = (FunctionOperation)this.Analyze(statement, clauseType, CodeContext.Unknown, text, analyzeOption, null, null, SelectClauseType.Unknown);
                return operation.Expression;
            }
            return expression;
        }

        /// <summary>
        /// Chooses a parser context from the parent. An operand of a unary Exists gets SubLink; the
        /// right operand of a binary Is or IsNot gets IsIsNotOperator; anything else gets Unknown,
        /// which the text-based Analyze then maps from the clause type.
        /// </summary>
        private static CodeContext GetCodeContext(Expression expression)
        {
            UnaryOperation parentExpression = expression.ParentExpression as UnaryOperation;
            if ((parentExpression != null) && (parentExpression.Operator == "Exists"))
            {
                return CodeContext.SubLink;
            }
            MultiOperation operation = expression.ParentExpression as MultiOperation;
            // All of these must hold for IsIsNotOperator: the parent is one binary operation, its
            // single operator is Is or IsNot, and the expression is its second operand. The left
            // operand of the same operation gets Unknown.
            if ((((operation == null) || (operation.Operators.Count != 1)) || (operation.Count != 2)) || ((operation[1] != expression) || ((operation.Operators[0] != "Is") && (operation.Operators[0] != "IsNot"))))
            {
                return CodeContext.Unknown;
            }
            return CodeContext.IsIsNotOperator;
        }

        /// <summary>
        /// Resolves a whole top-level statement in three passes over all clauses, with no parent
        /// statement and no CTE scope.
        /// </summary>
        public void ResolveReferences(SelectStatement statement)
        {
            _statItemPartDictionary.Clear();
            this.AnalyzeStatement(null, statement, SelectClauseType.Unknown, AnalyzeOptions.Describe, null, SelectClauseType.Unknown);
            this.AnalyzeStatement(null, statement, SelectClauseType.Unknown, AnalyzeOptions.General, null, SelectClauseType.Unknown);
            this.AnalyzeStatement(null, statement, SelectClauseType.Unknown, AnalyzeOptions.ClearText, null, SelectClauseType.Unknown);
        }

        /// <summary>
        /// Validates every join condition of the statement; the flag tells the validator whether
        /// this pass includes Links.
        /// </summary>
        private static void CheckJoinConditions(SelectStatement topStatement, AnalyzeOptions currentOption)
        {
            foreach (JoinItem item in topStatement.JoinList)
            {
                topStatement.ValidateJoinCondition(item.Condition, item, (currentOption & AnalyzeOptions.Links) == AnalyzeOptions.Links);
            }
        }
       
        /// <summary>
        /// Removes FROM items whose text is dual, compared ignoring case, and throws if such an
        /// item takes part in a join.
        /// </summary>
        private static void CheckFromList(FromItemCollection fromList)
        {
            // Iterates backwards so RemoveAt does not shift items that are still to be visited.
            for (int i = fromList.Count - 1; i >= 0; i--)
            {
                FromListItem item = fromList[i];
                if ((string.Compare(item.Text, "dual", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    foreach (JoinItem item2 in fromList.Statement.JoinList)
                    {
                        if ((item2.LeftJoinItem == item) || (item2.RightJoinItem == item))
                        {
                            throw new AnalyzerException(QueryBuilderSR.DualInJoin, item.TextSpan);
                        }
                    }
                    fromList.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Strips quotes from quoted select aliases so later alias comparisons work on bare names;
        /// empty aliases are left as they are.
        /// </summary>
        private void CheckSelectList(SelectItemCollection selectList)
        {
            foreach (SelectListItem item in selectList)
            {
                if (!string.IsNullOrEmpty(item.Alias) && _nameConverter.IsQuoted(item.Alias))
                {
                    item.Alias = _nameConverter.ClearQuotes(item.Alias);
                }
            }
        }

        /// <summary>
        /// FROM-list dispatcher: runs one pass for an expression, or for each member of a
        /// collection. Joins go to AnalyzeJoin, subqueries recurse as statements, and compound
        /// expressions unwrap. Column references and qualified asterisks are then resolved against
        /// this FROM list, enclosing queries, the CTE scope and enclosing select lists.
        /// </summary>
        private void Analyze(FromItemCollection fromList, Expression expression, SelectClauseType clause, AnalyzeOptions currentOption, SelectStatement cteStatement, SelectClauseType cteStatementClause)
        {
            if (expression == null)
            {
                return;
            }
            // An unknown clause is taken from the expression, and the resolved clause is passed
            // down to every child.
            if (clause == SelectClauseType.Unknown)
            {
                clause = expression.SelectClauseType;
            }
            // Collections are detected through the non-generic ICollection interface and walked
            // member by member.
            ICollection expressions = expression as ICollection;
            if (expressions != null)
            {
                foreach (Expression expression2 in expressions)
                {
                    this.Analyze(fromList, expression2, clause, currentOption, cteStatement, cteStatementClause);
                }
                return;
            }
            JoinItem item = expression as JoinItem;
            if (item != null)
            {
                this.AnalyzeJoin(fromList, item, currentOption, cteStatement, cteStatementClause);
            }
            else
            {
                // A bare asterisk and literals need no resolution. A qualified asterisk falls
                // through to be resolved by its qualifier.
                if (expression.ExpressionType != ExpressionType.ColumnReference)
                {
                    if (expression.ExpressionType == ExpressionType.AsteriskReference)
                    {
                        if (string.IsNullOrEmpty(expression.Text))
                        {
                            return;
                        }
                    }
                    else
                    {
                        if (expression.ExpressionType == ExpressionType.Literal)
                        {
                            return;
                        }
                        // A subquery is analyzed as a statement whose parent is this FROM list's
                        // statement. The Optimize pass does not enter subqueries.
                        if (expression.ExpressionType == ExpressionType.Select)
                        {
                            if (currentOption != AnalyzeOptions.Optimize)
                            {
                                this.AnalyzeStatement(fromList.Statement, expression as SelectStatement, clause, currentOption, cteStatement, cteStatementClause);
                            }
                            return;
                        }
                        // Every remaining expression type is treated as a compound expression; the
                        // cast throws for any other type.
                        this.Analyze(fromList, ((CompoundExpression)expression).Expression, clause, currentOption, cteStatement, cteStatementClause);
                        return;
                    }
                }
                FromListItem reference;
                SelectListItem nearestSelectListItem;
                _StatItemPart part;
                // Describe touches only FROM items; References, Links and other passes go to the
                // last branch.
                if (currentOption == AnalyzeOptions.Describe)
                {
                    if (expression is FromListItem)
                    {
                        try
                        {
                            // Looks up the item's text as a table or view through the connection.
                            // Lookup errors are rethrown as AnalyzerException without a text span.
                            expression.Reference = this._connectionSupport.CreateObjectByType(expression.Text, true, true, true, null, new string[] { "Table", "View" });
                        }
                        catch (MessageException exception3)
                        {
                            throw new AnalyzerException(exception3.Message, exception3);
                        }
                    }
                }
                else if (currentOption == AnalyzeOptions.ClearText)
                {
                    // ClearText blanks resolved column references only; qualified asterisks keep
                    // their text.
                    if (expression.ExpressionType == ExpressionType.ColumnReference)
                    {
                        expression.Text = string.Empty;
                    }
                }
                else
                {
                    // FROM items themselves are not looked up as columns in these passes.
                    if (clause == SelectClauseType.FromList)
                    {
                        return;
                    }
                    reference = null;
                    nearestSelectListItem = null;
                    if (expression.ExpressionType == ExpressionType.AsteriskReference)
                    {
                        if (string.IsNullOrEmpty(expression.Text))
                        {
                            return;
                        }
                      
                        // A qualified asterisk resolves only through its qualifier, matched as a
                        // FROM alias.
                        reference = this.FindFromListItemByAlias(expression.Text, fromList);
                    }
                    else
                    {
                        // A match cached by an earlier pass is reused, and the current option is
                        // ORed into it so the select-list pass knows which passes still apply.
                        part = _statItemPartDictionary.ContainsKey(expression) ? _statItemPartDictionary[expression] : null;
                        if (part != null)
                        {
                            reference = part.FromItem;
                            nearestSelectListItem = part.SelectItem;
                            part.Options |= currentOption;
                        }
                        else
                        {
                            // Searches this statement and then its enclosing queries, then the CTE
                            // scope; a FROM match is cached for later passes.
                            reference = this.FindFromListItem(fromList.Statement, expression, clause);
                            if ((reference == null) && (cteStatement != null))
                            {
                                reference = this.FindFromListItem(cteStatement, expression, cteStatementClause);
                            }
                            if (reference != null)
                            {
                                _statItemPartDictionary.Add(expression, new _StatItemPart(reference, null, currentOption));
                            }
                        }
                    }
                    // With no FROM match outside ORDER BY, GROUP BY and HAVING, a column reference
                    // may still name a select item of an enclosing query or of the CTE scope.
                    // Otherwise it is an unknown identifier. In those three clauses the
                    // select-list pass decides instead.
                    if (reference == null)
                    {
                        if (!IsExpressionCollectionContainingSelectListItem(clause))
                        {
                            if (expression.ExpressionType == ExpressionType.ColumnReference)
                            {
                                if (nearestSelectListItem == null)
                                {
                                    // A select item found here is cached without a FROM item, so
                                    // later passes take the cached branch above.
                                    nearestSelectListItem = (SelectListItem)SelectStatement.FindItemInSuperQueries(fromList.Statement, expression, clause, new FindItemHandler(FindEqualColumn));
                                    if ((nearestSelectListItem == null) && (cteStatement != null))
                                    {
                                        nearestSelectListItem = SearchInSelectList(cteStatement, expression, cteStatementClause);
                                    }
                                    if (nearestSelectListItem != null)
                                    {
                                        _statItemPartDictionary.Add(expression, new _StatItemPart(null, nearestSelectListItem, currentOption));
                                    }
                                }
                                if (nearestSelectListItem != null)
                                {
                                    SetReference(nearestSelectListItem, expression, currentOption);
                                    return;
                                }
                            }
                            // The extra flag is set only for detached WHERE or HAVING expressions
                            // and is passed to the exception so it can treat the error position
                            // differently.
                            bool throwOffsetException = ((expression.Statement == null) && ((clause == SelectClauseType.WhereList) || (clause == SelectClauseType.HavingList)));
                            throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.UnknownIdentifier, new object[] { expression.Text }), expression.TextSpan, throwOffsetException);
                        }
                    }
                    else if (!IsExpressionCollectionContainingSelectListItem(clause))
                    {
                        // The column is bound to the FROM item here for ordinary clauses. For
                        // ORDER BY, GROUP BY and HAVING, binding waits for the select-list
                        // dispatcher, which compares both matches.
                        this.Analyze(reference, expression, clause, currentOption);
                    }
                }
            }
        }

        /// <summary>
        /// Runs one pass over a whole statement in fixed clause order: FROM, SELECT, WHERE and join
        /// correction, GROUP BY, ORDER BY, JOIN, join validation, HAVING. The order matters because
        /// later clauses read aliases, references and joins set by earlier ones.
        /// </summary>
        private void AnalyzeStatement(SelectStatement parentStatement, SelectStatement statement, SelectClauseType clause, AnalyzeOptions currentOption, SelectStatement cteStatement, SelectClauseType cteStatementClause)
        {
            List<AnalyzeOptions> list = new List<AnalyzeOptions>((AnalyzeOptions[])Enum.GetValues(typeof(AnalyzeOptions)));
            if (!list.Contains(currentOption))
            {
                throw new ArgumentException("Combination of options is not supported here");
            }
            // A subquery inherits the analyzer's name converter, and the parent's operator set and
            // alias length limit, wherever it has none of its own.
            if (parentStatement != null)
            {
                if (statement.NameConverter == null)
                {
                    statement.NameConverter = _nameConverter;
                }
                if (statement.Operators == null)
                {
                    statement.Operators = parentStatement.Operators;
                }
                if (statement.MaxAliasLength == 0)
                {
                    statement.MaxAliasLength = parentStatement.MaxAliasLength;
                }
            }
            // Describe removes dual items before FROM items are looked up as tables or views.
            if (currentOption == AnalyzeOptions.Describe)
            {
                CheckFromList(statement.FromList);
            }
            // FROM items are described first; alias checks follow because generated aliases come
            // from the identifiers of described items.
            this.Analyze(statement.FromList, statement.FromList, SelectClauseType.FromList, currentOption, cteStatement, cteStatementClause);
            if (currentOption == AnalyzeOptions.Describe)
            {
                this.CheckFromListAliases(statement.FromList);
                statement.CheckSelectAliases();
            }
            // In the References pass only subqueries have their asterisks expanded, before the
            // select list is analyzed, so the column items it inserts are bound in the same pass.
            if (((currentOption & AnalyzeOptions.References) == AnalyzeOptions.References) && (parentStatement != null))
            {
                this.ExpandAsterisks(statement);
            }
            // The select list is resolved after FROM, because its columns are looked up in the
            // FROM items.
            this.Analyze(statement.FromList, statement.SelectList, SelectClauseType.SelectList, currentOption, cteStatement, cteStatementClause);
            if ((currentOption & AnalyzeOptions.References) == AnalyzeOptions.References)
            {
                this.CheckSelectList(statement.SelectList);
            }
            // In the Links pass, column aliases are checked or generated; subquery rules apply to
            // nested statements and to any statement analyzed with a CTE scope.
            if ((currentOption & AnalyzeOptions.Links) == AnalyzeOptions.Links)
            {
                this.CheckColumnAliases(statement.SelectList, (parentStatement != null) || (cteStatement != null));
            }
            // WHERE is handled here, and its column-to-column comparisons may become join
            // conditions before the JOIN list below is walked.
            this.CorrectJoinConditions(statement, currentOption, cteStatement, cteStatementClause);
            this.Analyze(statement.FromList, statement.GroupList, SelectClauseType.GroupList, currentOption, cteStatement, cteStatementClause);
            this.Analyze(statement.SelectList, statement.GroupList, SelectClauseType.GroupList, currentOption, cteStatement, cteStatementClause);
            // Before References, an Optimize pass over ORDER BY caches the FROM item of each ORDER
            // BY column, with the Optimize flag, for the select-list pass to use.
            if ((currentOption & AnalyzeOptions.References) == AnalyzeOptions.References)
            {
                this.Analyze(statement.FromList, statement.OrderList, SelectClauseType.OrderList, AnalyzeOptions.Optimize, cteStatement, cteStatementClause);
            }
            this.Analyze(statement.FromList, statement.OrderList, SelectClauseType.OrderList, currentOption, cteStatement, cteStatementClause);
            this.Analyze(statement.SelectList, statement.OrderList, SelectClauseType.OrderList, currentOption, cteStatement, cteStatementClause);
            // The JOIN list is walked after WHERE so joins created from WHERE comparisons are
            // included.
            this.Analyze(statement.FromList, statement.JoinList, SelectClauseType.JoinList, currentOption, cteStatement, cteStatementClause);
            if ((currentOption & AnalyzeOptions.Links) == AnalyzeOptions.Links)
            {
                statement.NormalizeJoinConditions();
            }
            // Join conditions are validated in every pass, after the Links pass has normalized
            // them.
            CheckJoinConditions(statement, currentOption);
            this.Analyze(statement.FromList, statement.HavingList, SelectClauseType.HavingList, currentOption, cteStatement, cteStatementClause);
            this.Analyze(statement.SelectList, statement.HavingList, SelectClauseType.HavingList, currentOption, cteStatement, cteStatementClause);
            // In the final ClearText pass, a subquery is subscribed to its parent statement.
            if ((currentOption == AnalyzeOptions.ClearText) && (parentStatement != null))
            {
                parentStatement.Subscribe(statement);
            }
        }

        /// <summary>
        /// Runs Links and then ClearText for an expression already attached to a statement, using
        /// its own clause. It reuses whatever the match cache still holds, because it does not
        /// clear it.
        /// </summary>
        public void ResolveLinks(Expression expression)
        {
            this.Analyze(expression.Statement, expression.SelectClauseType, expression, AnalyzeOptions.Links, null, SelectClauseType.Unknown);
            this.Analyze(expression.Statement, expression.SelectClauseType, expression, AnalyzeOptions.ClearText, null, SelectClauseType.Unknown);
        }

        /// <summary>
        /// Replaces each asterisk in the select list with column items: a bare asterisk with all
        /// available columns, and a qualified one with those of the FROM item named by its
        /// qualifier.
        /// </summary>
        private void ExpandAsterisks(SelectStatement statement)
        {
            int index = 0;
            // Inserted items are skipped by advancing the index past them. Example: [a, *, b] with
            // columns x and y becomes [a, x, y, b], and the loop resumes at b with index 3.
            while (index < statement.SelectList.Count)
            {
                SelectListItem item = statement.SelectList[index];
                if (item.ExpressionType == ExpressionType.AsteriskReference)
                {
                    statement.SelectList.RemoveAt(index);
                    if (string.IsNullOrEmpty(item.Text))
                    {
                        IList<ColumnInfo> columns = statement.GetAvailableColumns(null, false, false);
                        foreach (ColumnInfo column in columns)
                        {
                            // Columns are inserted at the asterisk's former position; when no
                            // columns are available the asterisk simply disappears.
                            statement.SelectList.Insert(index, CreateColumnItem(column.FullValidateName));
                            index++;
                        }
                    }
                    else
                    {
                        // An unknown qualifier is an error, reported at the asterisk's text span.
                        FromListItem fromItem = this.FindFromListItemByAlias(item.Text, statement.FromList);
                        if (fromItem == null)
                        {
                            throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.UnknownIdentifier, new object[] { item.Text }), item.TextSpan);
                        }
                        IList<ColumnInfo> columns = statement.GetAvailableColumns(fromItem, false, false);
                        foreach (ColumnInfo column in columns)
                        {
                            statement.SelectList.Insert(index, CreateColumnItem(column.FullValidateName));
                            index++;
                        }
                    }
                }
                else
                {
                    index++;
                }
            }
        }

        /// <summary>
        /// Builds an unresolved column reference select item from a full validated name; the
        /// References pass binds it afterwards like a parsed column.
        /// </summary>
        private static SelectListItem CreateColumnItem(string text)
        {
            SelectListItem item = new SelectListItem {
                ExpressionType = ExpressionType.ColumnReference,
                Text = text
            };
            return item;
        }

        /// <summary>
        /// Generates aliases where a select item needs one and rejects duplicate explicit aliases.
        /// Each item is compared only with the items after it, so among unaliased duplicates the
        /// later item gets the generated alias.
        /// </summary>
        private void CheckColumnAliases(SelectItemCollection selectList, bool isSubQuery)
        {
            for (int i = 0; i < selectList.Count; i++)
            {
                string alias = selectList[i].Alias;
                bool generateAlias = false;
                if (string.IsNullOrEmpty(alias))
                {
                    // Unaliased complex items always get an alias, and unaliased literals get one
                    // inside subqueries.
                    generateAlias = (selectList[i].ExpressionType == ExpressionType.GeneralComplex) || (isSubQuery && (selectList[i].ExpressionType == ExpressionType.Literal));
                }
                if (generateAlias)
                {
                    selectList.Statement.GenerateColumnAlias(selectList[i], !isSubQuery);
                }
                else
                {
                    // Only items that did not just receive a generated alias are compared with the
                    // later items.
                    for (int j = i + 1; j < selectList.Count; j++)
                    {
                        string otherAlias = selectList[j].Alias;
                        bool sameAlias = _nameConverter.Compare(alias, otherAlias, false) == 0;
                        if (sameAlias)
                        {
                            // When both aliases are empty, the later item is renamed if the two
                            // items are equal, or if, in a subquery, both are column references
                            // with the same identifier. Example: in a subquery selecting a and a,
                            // the second a gets a generated alias.
                            if (string.IsNullOrEmpty(alias))
                            {
                                generateAlias = false;
                                if (selectList[i].IsEqual(selectList[j]))
                                {
                                    generateAlias = true;
                                }
                                else if (isSubQuery && (selectList[i].ExpressionType == ExpressionType.ColumnReference) && (selectList[j].ExpressionType == ExpressionType.ColumnReference) && (_nameConverter.Compare(selectList[i].GetIdentifier(IdentifierOptions.SkipWildCards), selectList[j].GetIdentifier(IdentifierOptions.SkipWildCards), false) == 0))
                                {
                                    generateAlias = true;
                                }
                                if (generateAlias)
                                {
                                    selectList.Statement.GenerateColumnAlias(selectList[j], !isSubQuery);
                                }
                            }
                            else
                            {
                                // Two items with the same non-empty alias, such as x AS n and y AS
                                // n, are rejected with the duplicate alias in the message.
                                throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.DuplicateColumnName, new object[] { otherAlias }));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Links a join to both of its items. A bare list of column names as condition is turned
        /// into equality comparisons between the two sides; any other condition is resolved through
        /// the FROM-list dispatcher.
        /// </summary>
        private void AnalyzeJoin(FromItemCollection fromList, JoinItem item, AnalyzeOptions option, SelectStatement cteStatement, SelectClauseType cteStatementClause)
        {
            if ((option & AnalyzeOptions.Links) == AnalyzeOptions.Links)
            {
                item.LeftJoinItem.Links.Add(item);
                item.RightJoinItem.Links.Add(item);
            }
            IExpressionCollection expressions = GetExpressionCollection(item);
            // The list form is rebuilt only when the option shares a flag with General; otherwise,
            // and for every MultiOperation condition, the condition is walked as an expression.
            if ((expressions != null) && ((option & AnalyzeOptions.General) != AnalyzeOptions.None))
            {
                // The expressions variable still refers to the original list, so replacing
                // item.Condition below does not disturb the loop.
                bool severalExpressions = expressions.Count > 1;
                if (severalExpressions)
                {
                    item.Condition = new MultiOperation();
                }
                foreach (Expression expression in expressions)
                {
                    if (expression.ExpressionType != ExpressionType.ColumnReference)
                    {
                        throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "join", "AnalyzeJoin" }));
                    }
                    // Each column is copied so one instance can be bound to the left item and the
                    // copy to the right item.
                    Expression expression2 = new Expression();
                    expression.CopyTo(expression2);
                    this.Analyze(item.LeftJoinItem, expression, SelectClauseType.JoinList, option);
                    this.Analyze(item.RightJoinItem, expression2, SelectClauseType.JoinList, option);
                    MultiOperation operation = new MultiOperation();
                    operation.Add(expression);
                    operation.Add(expression2);
                    operation.Operators.Add("Equality");
                    // And is added from the second comparison on, so operators number one fewer
                    // than operands. Example: [id, code] becomes (id = id) And (code = code).
                    if (severalExpressions)
                    {
                        MultiOperation operation2 = (MultiOperation)item.Condition;
                        operation2.Add(operation);
                        if (operation2.Count > 1)
                        {
                            operation2.Operators.Add("And");
                        }
                    }
                    else
                    {
                        item.Condition = operation;
                    }
                }
            }
            else
            {
                // The condition is resolved in the JoinList clause against the FROM list, using
                // the same CTE scope.
                this.Analyze(fromList, item.Condition, SelectClauseType.JoinList, option, cteStatement, cteStatementClause);
            }
        }

        /// <summary>
        /// Binds an expression to a column of the given FROM item and records back-links. The
        /// Optimize pass on ORDER BY may also rewrite the text to a matching select alias.
        /// </summary>
        private void Analyze(FromListItem parentFromListItem, Expression expression, SelectClauseType clause, AnalyzeOptions currentOption)
        {
            if (expression.ExpressionType != ExpressionType.AsteriskReference)
            {
                if ((currentOption & AnalyzeOptions.References) == AnalyzeOptions.References)
                {
                    // Only the last name part is looked up. Example: s.t.c is searched as c among
                    // the item's columns, so a qualifier has to be checked before this call.
                    string[] strArray = _nameConverter.Split(expression.Text, false);
                    expression.Reference = this.FindColumn(parentFromListItem, strArray[strArray.Length - 1]);
                    if (expression.Reference == null)
                    {
                        throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.TableDoesNotHaveColumn, new object[] { parentFromListItem.GetIdentifier(IdentifierOptions.RemoveDatabase), expression.Text }), expression.TextSpan);
                    }
                    // When the column comes from a derived table, it is a select item, which gets
                    // a back-link to this expression.
                    SelectListItem reference = expression.Reference as SelectListItem;
                    if (reference != null)
                    {
                        reference.Links.Add(expression);
                    }
                }
                // Optimize on ORDER BY replaces the text with the alias of an equal aliased select
                // item.
                if ((currentOption == AnalyzeOptions.Optimize) && (clause == SelectClauseType.OrderList))
                {
                    SelectListItem item2 = this.FindEqualColumn(parentFromListItem.Statement, expression, clause);
                    if ((item2 != null) && !string.IsNullOrEmpty(item2.Alias))
                    {
                        if (expression.Reference != null)
                        {
                            throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "item", "Act" }));
                        }
                        expression.Text = item2.Alias;
                    }
                }
            }
            // Links are recorded for column references and asterisks alike.
            if ((currentOption & AnalyzeOptions.Links) == AnalyzeOptions.Links)
            {
                parentFromListItem.Links.Add(expression);
            }
        }

        /// <summary>
        /// Applies a select-item match. Links adds a back-link from the item. References copies the
        /// item's own Reference into the expression only when the item has no alias; an aliased
        /// item leaves the expression's Reference untouched.
        /// </summary>
        private static void SetReference(SelectListItem selectItem, Expression expression, AnalyzeOptions currentOption)
        {
            if ((currentOption & AnalyzeOptions.Links) == AnalyzeOptions.Links)
            {
                selectItem.Links.Add(expression);
            }
            if (((currentOption & AnalyzeOptions.References) == AnalyzeOptions.References) && string.IsNullOrEmpty(selectItem.Alias))
            {
                expression.Reference = selectItem.Reference;
            }
        }

        /// <summary>
        /// Returns the first FROM item whose links contain the expression, or null.
        /// </summary>
        private static FromListItem GetFromListItem(FromItemCollection fromList, Expression outerLink)
        {
            foreach (FromListItem item in fromList)
            {
                if (item.Links.Contains(outerLink))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Select-list dispatcher, used mainly for ORDER BY, GROUP BY and HAVING. It resolves
        /// column references against select items, takes cached FROM matches into account by
        /// statement depth, maps asterisks to select items with the same text, checks positional
        /// literals and replaces complex ORDER BY items with aliases.
        /// </summary>
        private void Analyze(SelectItemCollection columnHost, Expression expression, SelectClauseType clause, AnalyzeOptions currentOption, SelectStatement cteStatement, SelectClauseType cteStatementClause)
        {
            if (expression == null)
            {
                return;
            }
            if (clause == SelectClauseType.Unknown)
            {
                clause = expression.SelectClauseType;
            }
            IExpressionCollection expressions = expression as IExpressionCollection;
            if (expressions != null)
            {
                for (int i = 0; i < expressions.Count; i++)
                {
                    this.Analyze(columnHost, expressions[i], clause, currentOption, cteStatement, cteStatementClause);
                }
            }
            else
            {
                // In Describe only complex expressions and subqueries need handling here.
                if ((currentOption == AnalyzeOptions.Describe) && ((expression.ExpressionType != ExpressionType.GeneralComplex) && (expression.ExpressionType != ExpressionType.Select)))
                {
                    return;
                }
                GroupListItem item = expression as GroupListItem;
                SelectListItem itemForAssignment = null;
                string text = expression.Text;
                FromListItem reference;
                _StatItemPart part;
                // An asterisk is matched to a select item with exactly the same text. The built
                // text, * or t.*, is used only in the error message.
                if (expression.ExpressionType == ExpressionType.AsteriskReference)
                {
                    if (currentOption == AnalyzeOptions.ClearText)
                    {
                        return;
                    }
                    if (string.IsNullOrEmpty(text))
                    {
                        text = "*";
                    }
                    else
                    {
                        text = text + ".*";
                    }
                    itemForAssignment = this.FindSelectItemByText(expression.Text, columnHost);
                }
                else
                {
                    // Complex expressions are handled through their inner expression. In Links, an
                    // ORDER BY item equal to an aliased complex select item is rewritten to refer
                    // to that item.
                    if (expression.ExpressionType == ExpressionType.GeneralComplex)
                    {
                        this.Analyze(columnHost, ((CompoundExpression)expression).Expression, clause, currentOption, cteStatement, cteStatementClause);
                        if (((currentOption & AnalyzeOptions.Links) == AnalyzeOptions.Links) && ((item != null) && ((item.Statement != null) && (clause == SelectClauseType.OrderList))))
                        {
                            itemForAssignment = FindComplexSliForSort(columnHost, item);
                            if (itemForAssignment != null)
                            {
                                SetIndexForInternalExpression(itemForAssignment, item);
                            }
                        }
                        return;
                    }
                    // A literal matters only as a group or order item, where it is a select-list
                    // position. It is unchecked under SELECT *; otherwise a position above the
                    // item count fails, for example 3 with two select items.
                    if (expression.ExpressionType == ExpressionType.Literal)
                    {
                        if (item == null)
                        {
                            return;
                        }
                        if (columnHost.Statement.AsteriskSelected)
                        {
                            return;
                        }
                        if (SelectStatement.GetGliIndex(item) > columnHost.Count)
                        {
                            throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.UnknownIdentifier, new object[] { expression.Text }), expression.TextSpan);
                        }
                        return;
                    }
                    if (expression.ExpressionType == ExpressionType.Select)
                    {
                        return;
                    }
                    if ((expression.ExpressionType == ExpressionType.ColumnReference) && (currentOption == AnalyzeOptions.ClearText))
                    {
                        expression.Text = string.Empty;
                        return;
                    }
                }
                // Resolution starts from the cached matches, then searches the select lists of
                // this statement, its enclosing queries and finally the CTE scope.
                if (itemForAssignment == null)
                {
                    reference = null;
                    part = _statItemPartDictionary.ContainsKey(expression) ? _statItemPartDictionary[expression] : null;
                    if (part != null)
                    {
                        itemForAssignment = part.SelectItem;
                        reference = part.FromItem;
                    }
                    if (itemForAssignment == null)
                    {
                        itemForAssignment = SearchInSelectList(columnHost.Statement, expression, clause);
                    }
                    if ((itemForAssignment == null) && (cteStatement != null))
                    {
                        itemForAssignment = SearchInSelectList(cteStatement, expression, cteStatementClause);
                    }
                    // When both a FROM item and a select item match, the one whose statement is
                    // nearer to the current one wins.
                    if (reference != null)
                    {
                        if (itemForAssignment != null)
                        {
                            // Depth counts statement hops from the current statement to each
                            // match's statement. Example: select item in the same statement (0)
                            // and FROM item in an outer query (1): 0 < 1, so the cache keeps only
                            // the select item, which is applied below.
                            int assignmentDepth = GetTopStatementDepth(columnHost.Statement, cteStatement, itemForAssignment.Statement);
                            int referenceDepth = GetTopStatementDepth(columnHost.Statement, cteStatement, reference.Statement);
                            if (assignmentDepth < referenceDepth)
                            {
                                _statItemPartDictionary[expression] = new _StatItemPart(null, itemForAssignment);
                            }
                            else
                            {
                                // The FROM item is as near or nearer. The column is bound to it
                                // with the options gathered so far, which are then reset so they
                                // are not applied again; if the FROM item is strictly nearer, the
                                // select item is ignored.
                                this.Analyze(reference, expression, clause, part.Options);
                                part.Options = AnalyzeOptions.None;
                                if (assignmentDepth != referenceDepth)
                                {
                                    return;
                                }
                                // At equal depth both matches are cached, and the select item
                                // below also receives the reference and links.
                                _statItemPartDictionary[expression] = new _StatItemPart(reference, itemForAssignment, part.Options | currentOption);
                            }
                        }
                        else if (IsExpressionCollectionContainingSelectListItem(clause))
                        {
                            // With no select item in ORDER BY, GROUP BY or HAVING, the deferred
                            // FROM binding happens here with the gathered options.
                            this.Analyze(reference, expression, clause, part.Options);
                            part.Options = AnalyzeOptions.None;
                            return;
                        }
                    }
                    // The thrown message uses the built text, so an asterisk appears as * or t.*.
                    if (itemForAssignment == null)
                    {
                        bool throwOffsetException = ((expression.Statement == null) && ((clause == SelectClauseType.WhereList) || (clause == SelectClauseType.HavingList)));
                        throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.UnknownIdentifier, new object[] { text }), expression.TextSpan, throwOffsetException);
                    }
                }
                SetReference(itemForAssignment, expression, currentOption);
            }
        }

        /// <summary>
        /// Finds a FROM item whose identifier equals the text. Failing that, for a two-part name,
        /// it matches the second part. Example: s.t is tried whole against every item, then as t.
        /// </summary>
        public FromListItem FindFromListItemByAlias(string itemText, FromItemCollection fromList)
        {
            foreach (FromListItem item in fromList)
            {
                if (_nameConverter.Compare(item.GetIdentifier(IdentifierOptions.SkipWildCards), itemText, false) == 0)
                {
                    return item;
                }
            }
            string[] strArray = _nameConverter.Split(itemText, false);
            if (strArray.Length == 2)
            {
                foreach (FromListItem item in fromList)
                {
                    if (_nameConverter.Compare(item.GetIdentifier(IdentifierOptions.SkipWildCards), strArray[1], false) == 0)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches the select item's text exactly, through the converter's comparison.
        /// </summary>
        private SelectListItem FindSelectItemByText(string text, SelectItemCollection columnHost)
        {
            foreach (SelectListItem item in columnHost)
            {
                if (_nameConverter.Compare(item.Text, text, false) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the statement's own select list first, then those of its enclosing queries.
        /// </summary>
        private SelectListItem SearchInSelectList(SelectStatement currentStatement, Expression expression, SelectClauseType clause)
        {
            SelectListItem item = this.FindEqualColumn(currentStatement, expression, clause);
            if (item == null)
            {
                item = (SelectListItem)SelectStatement.FindItemInSuperQueries(currentStatement, expression, clause, new FindItemHandler(this.FindEqualColumn));
            }
            return item;
        }

        /// <summary>
        /// Finds the select item a column reference names, by how many parts its text splits into.
        /// One part matches a column name, then an alias. Two parts match qualifier and column
        /// through a FROM alias. Three parts match owner, alias and column. Any other count yields
        /// null.
        /// </summary>
        private SelectListItem FindEqualColumn(SelectStatement statement, Expression expression, SelectClauseType clause)
        {
            SelectItemCollection selectList = statement.SelectList;
            string text = expression.Text;
            string[] strArray = _nameConverter.Split(text, false);
            // A select item bound to a column of that name wins over one with that alias, because
            // the column loop runs first.
            if (strArray.Length == 1)
            {
                foreach (SelectListItem item in selectList)
                {
                    if ((item.Reference is IDbColumn) && (_nameConverter.Compare(((IDbColumn)item.Reference).Name, strArray[0], false) == 0))
                    {
                        return item;
                    }
                }
                foreach (SelectListItem item2 in selectList)
                {
                    if (_nameConverter.Compare(item2.Alias, strArray[0], false) == 0)
                    {
                        // Select aliases are rejected in JOIN and WHERE clauses instead of being
                        // returned.
                        if ((clause == SelectClauseType.JoinList) || (clause == SelectClauseType.WhereList))
                        {
                            throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.ColumnAliasCannotBeUsedHere, new object[] { strArray[0] }));
                        }
                        return item2;
                    }
                }
            }
            else if (strArray.Length == 2)
            {
                // The qualifier must be a FROM alias. Then an item whose column belongs to that
                // FROM item's object, and whose alias-qualified name equals the whole text, is
                // returned.
                FromListItem item3 = this.FindFromListItemByAlias(strArray[0], statement.FromList);
                if (item3 != null)
                {
                    foreach (SelectListItem item in selectList)
                    {
                        IDbColumn reference = item.Reference as IDbColumn;
                        if ((reference != null) && (item3.Reference == ((IDbObject)reference).OwnerObject))
                        {
                            string qualifiedName = _nameConverter.Build(SchemaObjectNameFormat.Full, new string[] { item3.Alias, reference.Name });
                            if (_nameConverter.Compare(qualifiedName, text) == 0)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            else if (strArray.Length == 3)
            {
                // The middle part names the FROM item and the first part must equal its table's
                // owner; the Reference is read as IDbTable.
                FromListItem item5 = this.FindFromListItemByAlias(strArray[1], selectList.Statement.FromList);
                if (((item5 != null) && (item5.Reference != null)) && (_nameConverter.Compare(((IDbTable)item5.Reference).Owner, strArray[0], false) == 0))
                {
                    foreach (SelectListItem item in selectList)
                    {
                        IDbColumn reference = item.Reference as IDbColumn;
                        if (reference != null)
                        {
                            // The column name is validated, with quoting and keyword handling,
                            // before comparison, so it matches the third part in the form it takes
                            // in the text.
                            string columnName = _nameConverter.Validate(((IDbObject)reference).Name, ValidateOptions.IdentifierQuote | ValidateOptions.Keyword);
                            if (_nameConverter.Compare(columnName, strArray[2], false) == 0)
                            {
                                return item;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the FROM item that owns a column reference in this statement, falling back to
        /// enclosing queries.
        /// </summary>
        private FromListItem FindFromListItem(SelectStatement statement, Expression expression, SelectClauseType clause)
        {
            FromListItem item = this.FindEqualFromListItem(statement, expression, clause);
            // The search goes up when nothing matched, or when the match is a FROM item whose
            // inner expression belongs to the same statement as the column itself.
            if ((item == null) || ((item.Expression != null) && (item.Expression.Statement == expression.Statement)))
            {
                item = (FromListItem)SelectStatement.FindItemInSuperQueries(statement, expression, clause, new FindItemHandler(this.FindEqualFromListItem));
            }
            return item;
        }

        /// <summary>
        /// Finds the FROM item in one statement for a column reference. Names with more than three
        /// parts match nothing.
        /// </summary>
        private FromListItem FindEqualFromListItem(SelectStatement statement, Expression expression, SelectClauseType clause)
        {
            FromItemCollection fromList = statement.FromList;
            string[] strArray = _nameConverter.Split(expression.Text, false);
            if (strArray.Length > 3)
            {
                return null;
            }
            // An unqualified name is searched in every FROM item; exactly one owner is the answer,
            // none gives null, and several are ambiguous unless the JOIN rule below narrows them.
            if (strArray.Length == 1)
            {
                string identifierForFind = strArray[0];
                List<FromListItem> list = new List<FromListItem>();
                foreach (FromListItem item in fromList)
                {
                    object obj2 = this.FindColumn(item, identifierForFind);
                    if (obj2 != null)
                    {
                        list.Add(item);
                    }
                }
                // Example: id present in both t1 and t2 gives count 2; outside a JOIN clause this
                // ends in the ambiguity error.
                int count = list.Count;
                switch (count)
                {
                    case 0:
                        {
                            return null;
                        }
                    case 1:
                        {
                            return list[0];
                        }
                }
                // In a JOIN condition, the name is validated before the search, and only the items
                // of the joins in the same group up to and including this one are candidates.
                if (clause == SelectClauseType.JoinList)
                {
                    identifierForFind = _nameConverter.Validate(identifierForFind, ValidateOptions.IdentifierQuote | ValidateOptions.Keyword);
                    JoinItem item2 = SelectStatement.FindJoinByCondition(expression);
                    if (item2 != null)
                    {
                        JoinGroup group = statement.FindFirstJoinGroup(item2);
                        int num2 = group.IndexOf(item2);
                        List<FromListItem> list2 = new List<FromListItem>();
                        // Joins after this one in the group are excluded, so tables joined later
                        // are not candidates.
                        for (int i = 0; i <= num2; i++)
                        {
                            JoinItem item3 = group[i];
                            if (this.FindColumn(item3.LeftJoinItem, identifierForFind) != null)
                            {
                                list2.Add(item3.LeftJoinItem);
                            }
                            if (this.FindColumn(item3.RightJoinItem, identifierForFind) != null)
                            {
                                list2.Add(item3.RightJoinItem);
                            }
                        }
                        // One candidate wins; none means the condition names a column of neither
                        // side and is reported as an invalid join condition; several fall through
                        // to the ambiguity error.
                        if (list2.Count == 1)
                        {
                            return list2[0];
                        }
                        if (list2.Count == 0)
                        {
                            throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, DbErrorsRes.InvalidJoinCondition, new object[] { expression.Text }), expression.TextSpan);
                        }
                    }
                }
                throw new AnalyzerException(string.Format(CultureInfo.CurrentCulture, QueryBuilderSR.ColumnIsAmbiguous, new object[] { expression.Text }), expression.TextSpan);
            }
            // A two-part name resolves through its qualifier as a FROM alias.
            if (strArray.Length == 2)
            {
                return this.FindFromListItemByAlias(strArray[0], fromList);
            }
            // A three-part name needs both the table owner and the FROM alias to match.
            if (strArray.Length == 3)
            {
                foreach (FromListItem item4 in fromList)
                {
                    IDbTable reference = item4.Reference as IDbTable;
                    if (((reference != null) && (_nameConverter.Compare(reference.Owner, strArray[0], false) == 0)) && (_nameConverter.Compare(strArray[1], item4.Alias, false) == 0))
                    {
                        return item4;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the join condition when it is a plain expression collection; a MultiOperation is
        /// an ordinary condition and yields null.
        /// </summary>
        private static IExpressionCollection GetExpressionCollection(JoinItem item)
        {
            if ((item.Condition is IExpressionCollection) && !(item.Condition is MultiOperation))
            {
                return (IExpressionCollection)item.Condition;
            }
            return null;
        }

        /// <summary>
        /// Looks up a column by name in one FROM item. The result is an IDbColumn for a table item
        /// or a SelectListItem for a derived table, or null if absent.
        /// </summary>
        private object FindColumn(FromListItem item, string itemText)
        {
            // For an item typed as a column reference, the schema object stored in Reference
            // during Describe is read as IDbTable and its columns are searched.
            if (item.ExpressionType == ExpressionType.ColumnReference)
            {
                foreach (IDbColumn column in ((IDbTable)item.Reference).Columns)
                {
                    if (_nameConverter.Compare(column.Name, itemText, false) == 0)
                    {
                        return column;
                    }
                }
            }
            else
            {
                // Only general-complex items, derived tables, are searched otherwise; other item
                // types throw.
                if (item.ExpressionType != ExpressionType.GeneralComplex)
                {
                    throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "fli", "FindColumn" }));
                }
                foreach (SelectListItem item2 in ((SelectStatement)item.Expression).SelectList)
                {
                    // Select items are compared by the output name the item's statement gives
                    // them.
                    if (_nameConverter.Compare(item.Statement.GetName(item2, false), itemText, false) == 0)
                    {
                        return item2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Finds an aliased complex select item whose expression equals the ORDER BY item's
        /// expression, so the sort can refer to it.
        /// </summary>
        private static SelectListItem FindComplexSliForSort(SelectItemCollection columnHost, GroupListItem gli)
        {
            if (gli.Expression == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, "Invalid argument \"{0}\" in method \"{1}\".", new object[] { "gli", "FindComplexSliForSort" }));
            }
            Expression expression = gli.Expression;
            int transitionOffset = 0;

            // The delegate is created once and kept in the static field.
            if (_gliValidator == null)
            {
                _gliValidator = new SubQueryEnumerator(GliValidator);
            }

            // A positive count from FindSubQueries means no select item is matched.
            if (SelectStatement.FindSubQueries(expression, transitionOffset, _gliValidator) > 0)
            {
                return null;
            }
            // Candidates must be complex in ORDER BY terms, must have an alias, and must have an
            // expression equal to the sort item's expression.
            foreach (SelectListItem item in columnHost)
            {
                if ((columnHost.Statement.IsComplex(item, SelectClauseType.OrderList, false, false) && !string.IsNullOrEmpty(item.Alias)) && (item.Expression.IsEqual(gli.Expression)))
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Replaces a complex ORDER BY item with a column reference item that keeps its sort order,
        /// and links the select item to that replacement.
        /// </summary>
        private static void SetIndexForInternalExpression(SelectListItem sli, GroupListItem gli)
        {
            GroupListItem newGliForClauses = new GroupListItem {
                Order = gli.Order,
                ExpressionType = ExpressionType.ColumnReference
            };
            // The swap puts the new item at the old item's position in its parent collection.
            SelectStatement.SwapExpressions(gli.ParentExpression, gli, newGliForClauses);
            // Links to expressions no longer in any statement are removed; the loop runs backwards
            // so RemoveAt does not skip entries.
            for (int i = sli.Links.Count - 1; i >= 0; i--)
            {
                if (sli.Links[i].Statement == null)
                {
                    sli.Links.RemoveAt(i);
                }
            }
            sli.Links.Add(newGliForClauses);
        }

        /// <summary>
        /// Counts statement hops from testStatement up to topStatement. At the first root without a
        /// parent, the walk jumps once to the CTE statement; at a second root it returns -1.
        /// Example: a subquery directly inside topStatement gives 1, and topStatement itself gives
        /// 0.
        /// </summary>
        private static int GetTopStatementDepth(SelectStatement testStatement, SelectStatement cteStatement, SelectStatement topStatement)
        {
            int num = 0;
            bool jumpedToCte = false;
            while (testStatement != topStatement)
            {
                // The jump to the CTE statement also counts as one hop.
                if (testStatement.ParentExpression == null)
                {
                    if (jumpedToCte)
                    {
                        return -1;
                    }
                    testStatement = cteStatement;
                    jumpedToCte = true;
                }
                else
                {
                    testStatement = testStatement.ParentExpression.Statement;
                }
                num++;
            }
            return num;
        }

        /// <summary>
        /// Returns false for every subquery it is given.
        /// </summary>
        private static bool GliValidator(SelectStatement currentStatement, int transitionOffset)
        {
            return false;
        }

        /// <summary>
        /// Cache entry for one expression: the FROM item and select item it matched, which are
        /// read-only, and the options still to apply, which callers reset or extend.
        /// </summary>
        private sealed class _StatItemPart
        {
            private FromListItem _fromItem;
            private AnalyzeOptions _options;
            private SelectListItem _selectItem;

            /// <summary>
            /// Leaves Options at the enum's default value.
            /// </summary>
            public _StatItemPart(FromListItem fromItem, SelectListItem selectItem)
            {
                this._fromItem = fromItem;
                this._selectItem = selectItem;
            }

            public _StatItemPart(FromListItem fromItem, SelectListItem selectItem, AnalyzeOptions options)
            {
                this._fromItem = fromItem;
                this._selectItem = selectItem;
                this._options = options;
            }

            public FromListItem FromItem
            {
                get
                {
                    return this._fromItem;
                }
            }

            public AnalyzeOptions Options
            {
                get
                {
                    return this._options;
                }
                set
                {
                    this._options = value;
                }
            }

            public SelectListItem SelectItem
            {
                get
                {
                    return this._selectItem;
                }
            }
        }
    }

    
}
