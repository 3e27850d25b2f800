/*
 * Finds the INSERT or MERGE statement around the caret and pairs its column references with the
 * spans of the values they receive. GetInsertSpans parses that statement through the language
 * service. It then either groups VALUES expressions by column or, for an INSERT with a subquery,
 * matches columns to select-list items by position. GetIncompleteExpression scans the raw tokens
 * without a full parse and returns the table name, column tokens, VALUES parenthesis blocks and
 * the caret's parameter index. Both go through GetSource, which reparses the editor source and
 * yields null after Dispose.
 */
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.SytaTor.ZalbeLia.Core.Features.ParameterInfo;
using Devart.Shell;
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight;

public class InsertDataProvider : IDisposable
{
    /// <summary>
    /// One column span plus the value expression spans paired with it; the query path always gives
    /// exactly one value.
    /// </summary>
    public class InsertColumns
    {
        public TextSpan Column { get; }
        public List<TextSpan> Values { get; }

        public InsertColumns(TextSpan column, List<TextSpan> values)
        {
            Column = column;
            Values = values;
        }
    }

    public class InsertColumnsResult
    {
        public TextSpan CurrentSpan { get; set; }
        public List<TextSpan> Spans { get; } = new ();
    }

    /// <summary>
    /// Holds the position just after an opening parenthesis following VALUES and the start of its
    /// closing parenthesis; Close stays the default empty Point until that closing parenthesis is
    /// seen.
    /// </summary>
    public struct ParenthesisPair
    {
        public Point Open { get; set; }
        public Point Close { get; set; }
        public bool IsClosed => !Close.IsEmpty;
    }

    /// <summary>
    /// Token-based description of an INSERT being typed, from which a table declaration and a
    /// parameter-style view model of its columns are built.
    /// </summary>
    public class InsertExpressionIncomplete
    {
        private readonly IToken tableName;
        private readonly List<IToken> columns;

        private IDeclaration declaration;
        private List<ParenthesisPair> valuesBlocks;
        private int paramIndex;

        /// <summary>
        /// Takes a ready declaration; the token fields stay unset here.
        /// </summary>
        public InsertExpressionIncomplete(IDeclaration declaration)
        {
            this.Declaration = declaration;
        }

        public InsertExpressionIncomplete(IToken tableName, List<IToken> columns)
        {
            this.tableName = tableName;
            this.columns = columns;
        }

        public InsertExpressionIncomplete(IToken tableName, List<IToken> columns, List<ParenthesisPair> valuesBlocks, int paramIndex)
        {
            this.tableName = tableName;
            this.columns = columns;

            this.ValuesBlocks = valuesBlocks;
            this.ParameterIndex = paramIndex;
        }

        public IDeclaration Declaration
        {
            // An assigned declaration wins; otherwise a new one is built from the tokens on every
            // read and is not stored back.
            get => declaration ?? this.CreateDeclaration();
            set => declaration = value;
        }

        /// <summary>
        /// Rebuilt on each read; null whenever Declaration is not a CompositeDeclaration, including
        /// when there are no column tokens.
        /// </summary>
        public FunctionViewModel ViewModel => CreateViewModel(Declaration);
        public int ColumnsCount => columns.Count();
        public Point DeclarationPosition => tableName.TextSpan.Start;

        public List<ParenthesisPair> ValuesBlocks
        {
            get { return valuesBlocks; }
            set { valuesBlocks = value; }
        }

        public int ParameterIndex
        {
            get { return paramIndex; }
            set { paramIndex = value; }
        }

        /// <summary>
        /// True when the caret lies in some values block: the block must open at or before the
        /// caret and be either unclosed or closed at or after it. With Y as line and X as column, a
        /// block opened at (10,2) and closed at (20,2) contains a caret at (12,2) but not one at
        /// (25,2).
        /// </summary>
        public bool Contains(Point caret)
        {
            foreach (var insertValue in ValuesBlocks)
            {
                // Skips blocks that open on a later line, or further right on the caret's line.
                if ((insertValue.Open.X > caret.X || insertValue.Open.Y != caret.Y) && insertValue.Open.Y >= caret.Y)
                    continue;

                if (!insertValue.IsClosed)
                    return true;

                // && binds before ||, so this reads: closes at or right of the caret on its line,
                // or on a later line.
                if (insertValue.Close.X >= caret.X && insertValue.Close.Y == caret.Y || insertValue.Close.Y > caret.Y)
                    return true;
            }

            return false;
        }

        private IDeclaration CreateDeclaration()
        {
            // No column tokens means no declaration and, in turn, a null ViewModel.
            if (columns.Count == 0)
                return null;

            try
            {
                // The table is named by the table token text and gets one typed member per column
                // token text.
                var tab = new CompositeDeclaration(tableName.Text, DeclarationType.Table, 0, null);
                foreach (var column in columns)
                    tab.Members.Add(new TypedDeclaration(column.Text, 0, null, 0, null));

                return tab;
            }
            //in case of source changed, return null
            catch (SourceChangedException)
            {
                return null;
            }
        }

        private FunctionViewModel CreateViewModel(IDeclaration declaration)
        {
            // Only composite declarations, such as the one CreateDeclaration builds, can be shown;
            // other kinds give null.
            if (!(declaration is CompositeDeclaration table))
                return null;

            var model = new FunctionViewModel();
            // Presents the table like a function whose parameters are its members.
            model.TypeString = "Table";
            model.Name = table.Name;
            model.Parameters = table.Members.GetAllMembers().Select(p => new ParameterViewModel() { Name = p.Name }).ToList();

            return model;
        }
    }


    /// <summary>
    /// Result of GetInsertSpans: column/value pairs plus the span of the whole statement they came
    /// from.
    /// </summary>
    public class InsertDataProviderResult
    {
        private readonly List<InsertColumns> columns;
        private readonly TextSpan insertSpan;

        public List<InsertColumns> Columns => columns;
        public TextSpan InsertSpan => insertSpan;

        public InsertDataProviderResult(List<InsertColumns> columns, TextSpan insertSpan)
        {
            this.columns = columns;
            this.insertSpan = insertSpan;
        }
    }

    protected readonly IDbEditorSource source;
    private readonly ILanguageService service;
    /// <summary>
    /// Token numbers resolved once from the syntax schema: SELECT ends an incomplete-insert scan,
    /// and MERGE is accepted alongside INSERT when locating the statement.
    /// </summary>
    private readonly int selectToken;
    private readonly int mergeToken;

    /// <summary>
    /// Set by Dispose; GetSource checks it after parsing and returns null once it is set.
    /// </summary>
    private bool dispose;


    public InsertDataProvider(IDbEditorSource editorSource)
    {
        source = editorSource;
        service = ServiceManager.GetService<ILanguageService>();
        selectToken = service.SyntaxSchema.GetTokenNumber("select");
        mergeToken = service.SyntaxSchema.GetTokenNumber("merge");
    }

    /// <summary>
    /// Cast on each use; a syntax schema of another type throws InvalidCastException.
    /// </summary>
    private SqlSyntaxSchema Schema => (SqlSyntaxSchema) service.SyntaxSchema;

    /// <summary>
    /// Returns null when no INSERT or MERGE encloses the caret, parsing fails, or no column list
    /// can be built.
    /// </summary>
    public InsertDataProviderResult GetInsertSpans(Point caretPosition)
    {
        var statement = this.GetInsert(caretPosition);
        if (statement == null)
            return null;

        // An INSERT with a subquery takes the positional query path; every other DmlStatement,
        // such as INSERT ... VALUES or MERGE, is grouped by column.
        List<InsertColumns> columns = statement is InsertStatement insertStatement && insertStatement.SubQuery != null ? GetColumnsForQuery(insertStatement) : GetColumnsForValues(statement);

        if (columns == null)
            return null;

        return new InsertDataProviderResult(columns, statement.TextSpan);
    }

    private List<InsertColumns> GetColumnsForValues(DmlStatement statement)
    {
        if (statement?.ValuesList == null)
            return null;

        List<InsertColumns> columns = new ();

        // Entries without a column are dropped and the rest grouped by their Column object in
        // first-appearance order; if entries 1 and 3 share column a, a gets both of their
        // expression spans.
        var groups = statement.ValuesList.Where(f => f.Column != null).GroupBy(f => f.Column);

        foreach (var group in groups)
        {
            // Entries with a null expression add no span, so a column can end up with an empty
            // list.
            columns.Add(new InsertColumns(group.Key.TextSpan, group.Where(f => f?.Expression != null)
                .Select(f => f.Expression.TextSpan).ToList()));
        }

        return columns;
    }

    private List<InsertColumns> GetColumnsForQuery(InsertStatement statement)
    {
        var columns = new List<InsertColumns>();

        for (var i = 0; i < statement.ValuesList.Count; i++)
        {
            var column = statement.ValuesList[i].Column?.TextSpan;
            // Pairs the i-th column with the i-th select-list item: for columns a, b, c and SELECT
            // x, y, a gets x, b gets y and c is dropped, as is any null column or item.
            var value = i < (statement.SubQuery.SelectList?.Count ?? 0) ? statement.SubQuery.SelectList[i]?.TextSpan : null;

            if (column != null && value != null)
                columns.Add(new InsertColumns(column, new List<TextSpan>() { value }));
        }

        return columns;
    }

    private DmlStatement GetInsert(Point caretPosition)
    {
        // The static ValidateValuesCount flag is off only during this parse; finally sets it back
        // to true even when parsing throws.
        InsertStatement.ValidateValuesCount = false;

        try
        {
            // The result is cast to DmlStatement; anything else throws and, like any parse
            // exception, is traced and turned into null below.
            return GetSource(caretPosition) is ISqlTokenSource tokenSource ? (DmlStatement)service.GetExpression(tokenSource, StartParseRule.Statement, SqlScriptState.Default) : null;
        }
        catch (Exception ex)
        {
            Tracer.WriteException(ex);
            return null;
        }
        finally
        {
            InsertStatement.ValidateValuesCount = true;
        }
    }

    /// <summary>
    /// Null when the source changed during parsing, after Dispose, or when no enclosing INSERT or
    /// MERGE node exists; otherwise a token source spanning that node.
    /// </summary>
    private ISqlTokenSource GetSource(Point caretPosition)
    {
        try
        {
            source.Parse();
        }
        catch (SourceChangedException)
        {
            return null;
        }

        // Checked only after parsing, so Parse still runs after Dispose.
        if (dispose)
            return null;

        var parent = (SqlSyntaxNode)source.Tree.GetNode(caretPosition);
        // Walks up from the node at the caret; the innermost node starting with INSERT or MERGE
        // wins.
        while (parent != null && parent.FirstToken != Schema.InsertToken && parent.FirstToken != mergeToken)
            parent = (SqlSyntaxNode) parent.Parent;

        return parent == null ? null : source.GetTokenSource(parent.StartPoint, parent.EndPoint);
    }

    /// <summary>
    /// Single pass over the statement's tokens. Identifiers outside parentheses before VALUES give
    /// the table name, tokens in parentheses before VALUES give the columns, each top-level
    /// parenthesis pair after VALUES becomes a block, and commas before the caret give the
    /// parameter index.
    /// </summary>
    public InsertExpressionIncomplete GetIncompleteExpression(Point caretPosition)
    {
        var tokens = this.GetSource(caretPosition)?.AsEnumerable().ToArray();
        if (tokens == null)
            return null;

        var paramIndex = 0;
        var bracketLevel = 0;
        IToken possibleTableName = null;
        var valuesBlock = new ParenthesisPair();

        var buffer = new List<IToken>();

        var valuesList = new List<ParenthesisPair>();

        // inParenthesis marks being inside a top-level parenthesis, validInParenthesis that this
        // parenthesis lies before VALUES, and inValuesBlock stays true until the VALUES token is
        // met.
        var inParenthesis = false;
        var validInParenthesis = false;
        var inValuesBlock = true;

        for (var i = 0; i < tokens.Count(); i++)
        {
            var token = tokens[i].RealType;
            // Whether the token starts before the caret: on an earlier line, or left of it on the
            // same line.
            var isInLineRange = tokens[i].Start.X < caretPosition.X && tokens[i].Start.Y == caretPosition.Y ||
                                tokens[i].Start.Y < caretPosition.Y;

            // Any SELECT token anywhere in the statement ends the scan with null.
            if (token == selectToken)
                return null;

            if (this.Schema.IsCloseParenthesis(token))
            {
                if (bracketLevel == 0)
                {
                    inParenthesis = false;
                    validInParenthesis = false;

                    if (!inValuesBlock)
                    {
                        valuesBlock.Close = tokens[i].Start;
                        valuesList.Add(valuesBlock);

                        // A block closing before the caret resets the index, so commas of earlier
                        // rows are not counted: for VALUES (1, 2), (3, |4) the first row gives 1,
                        // its close resets to 0, and the second row's comma gives 1 again.
                        if (isInLineRange)
                            paramIndex = 0;
                    }
                }
                else
                    bracketLevel--;
            }

            // Every visible non-comma token inside a parenthesis before VALUES is taken as a
            // column; continue skips the checks below, so these tokens never become the table name
            // or count as separators.
            if (validInParenthesis)
            {
                if (!tokens[i].IsHidden && !this.Schema.IsComma(token))
                    buffer.Add(tokens[i]);

                continue;
            }

            // Only commas at the top level of a block after VALUES reach this test while
            // inParenthesis is set; commas between rows are outside any parenthesis.
            if (this.Schema.IsComma(token) && isInLineRange && inParenthesis && bracketLevel == 0)
                paramIndex++;

            if (token == this.Schema.ValuesToken)
                inValuesBlock = false;

            if (this.Schema.IsOpenParenthesis(token))
            {
                if (!inParenthesis)
                {
                    inParenthesis = true;
                    // A parenthesis before VALUES starts the column list; one after it starts a
                    // new values block whose Open is the end of the parenthesis token.
                    validInParenthesis = inValuesBlock;

                    if (!inValuesBlock)
                    {
                        valuesBlock = new ParenthesisPair
                        {
                            Open = tokens[i].End,
                        };
                    }
                }
                else
                    bracketLevel++;
            }
            // Each such identifier outside parentheses before VALUES replaces the previous one, so
            // the last one wins.
            if (this.Schema.IsIdentifier(token, false) && inValuesBlock)
                possibleTableName = tokens[i];
        }

        // A block still unclosed when the tokens run out is added here, covering a row still being
        // typed.
        if (!valuesBlock.IsClosed)
            valuesList.Add(valuesBlock);

        // Without a table name there is nothing to describe, even if columns were found.
        if (possibleTableName == null)
            return null;

        return new InsertExpressionIncomplete(possibleTableName, buffer, valuesList, paramIndex);
    }

    public void Dispose()
    {
        // Only raises the flag; nothing is released, and later GetSource calls return null.
        dispose = true;
    }
}
