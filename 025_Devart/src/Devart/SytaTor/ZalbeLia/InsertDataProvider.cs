/*
 * Locates the INSERT statement around the editor caret and extracts column-to-value information
 * from it. GetInsertTokenSource parses the host's code source, climbs from the syntax node at the
 * caret to the nearest node whose first token is INSERT, and returns that node's token range.
 * GetInsertSpans hands that range to the language service and wraps the resulting InsertStatement
 * in an InsertExpression, whose Update pairs the column under the caret with its values or the
 * reverse. GetIncompleteExpression scans the raw tokens itself, so it also handles statements
 * still being typed. Dispose only raises a flag that makes a parse finishing afterwards yield
 * null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.LanguageService.Lexer;
using Devart.SytaTor.LanguageService.StatementExpressions;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.LanguageService;
namespace Devart.SytaTor.ZalbeLia
{
	public class InsertDataProvider : IDisposable
	{
		/// <summary>
		/// Open and Close are positions of a VALUES tuple's parentheses; an empty Point, meaning
		/// (0,0), marks an unset end.
		/// </summary>
		public struct ParenthesisPair
		{
			private Point open;

			private Point close;

			public Point Open
			{
				get
				{
					return open;
				}
				set
				{
					open = value;
				}
			}

			public Point Close
			{
				get
				{
					return close;
				}
				set
				{
					close = value;
				}
			}

			/// <summary>
			/// True once Open is set but Close is not, i.e. the tuple has no closing parenthesis
			/// yet.
			/// </summary>
			public bool IsNotClosed
			{
				get
				{
					if (!Open.IsEmpty)
					{
						return Close.IsEmpty;
					}
					return false;
				}
			}
		}

		/// <summary>
		/// Result of a caret lookup: CurrentSpan is the element under the caret, Spans the elements
		/// matched to it.
		/// </summary>
		public class InsertColumnsResult
		{
			private readonly List<TextSpan> spans = new List<TextSpan>();

			private TextSpan _currentSpan;

			public TextSpan CurrentSpan
			{
				get
				{
					return _currentSpan;
				}
				set
				{
					_currentSpan = value;
				}
			}

			public List<TextSpan> Spans => spans;
		}

		public class InsertExpression
		{
			private readonly InsertStatement _insert;

			private InsertColumnsResult _current;

			public InsertColumnsResult Current
			{
				get
				{
					return _current;
				}
				private set
				{
					_current = value;
				}
			}

			public InsertExpression(InsertStatement exp)
			{
				_insert = exp;
			}

			/// <summary>
			/// TextSpan.Contains returns an int here, and zero is treated as the point lying inside
			/// the span, the same test used throughout this class.
			/// </summary>
			public bool Contains(Point caret)
			{
				return _insert.TextSpan.Contains(caret) == 0;
			}

			/// <summary>
			/// The subquery lookup returns null only when the statement has no subquery, so the
			/// VALUES-based lookup runs only in that case.
			/// </summary>
			public void Update(Point caret)
			{
				Current = GetColumnResultForInsteadStatement(caret);
				if (Current == null)
				{
					Current = GetColumnResultForAnsiStatement(caret);
				}
			}

			/// <summary>
			/// For INSERT ... SELECT, matches by position: the i-th column in ValuesList pairs with
			/// the i-th select item. It first looks for a column under the caret and highlights the
			/// select item at the same index; failing that it looks for a select item under the
			/// caret and highlights the column at that index. If neither matches, an empty result
			/// is returned rather than null.
			/// </summary>
			private InsertColumnsResult GetColumnResultForInsteadStatement(Point cPosition)
			{
				if (_insert.SubQuery == null)
				{
					return null;
				}
				InsertColumnsResult insertColumnsResult = new InsertColumnsResult();
				int i;
				for (i = 0; i < _insert.ValuesList.Count && _insert.ValuesList[i].Column?.TextSpan?.Contains(cPosition) != 0; i++)
				{
				}
				if (i < _insert.ValuesList.Count && _insert.SubQuery.SelectList != null && i < _insert.SubQuery.SelectList.Count)
				{
					insertColumnsResult.Spans.Add(_insert.SubQuery.SelectList[i].TextSpan);
					insertColumnsResult.CurrentSpan = _insert.ValuesList[i].Column.TextSpan;
				}
				else
				{
					SelectItemCollection selectList = _insert.SubQuery.SelectList;
					for (i = 0; selectList != null && i < selectList.Count && selectList[i]?.TextSpan?.Contains(cPosition) != 0; i++)
					{
					}
					if (selectList != null && i < selectList.Count && i < _insert.ValuesList.Count && _insert.ValuesList[i].Column?.TextSpan != null)
					{
						insertColumnsResult.Spans.Add(_insert.ValuesList[i].Column.TextSpan);
						insertColumnsResult.CurrentSpan = selectList[i].TextSpan;
					}
				}
				return insertColumnsResult;
			}

			/// <summary>
			/// If the caret is on a value expression, its column is highlighted. Otherwise, if it
			/// is on a column, every value expression paired with that column in ValuesList is
			/// highlighted; if any of those pairs lacks an expression, the whole result becomes
			/// null.
			/// </summary>
			private InsertColumnsResult GetColumnResultForAnsiStatement(Point cPosition)
			{
				InsertColumnsResult result = new InsertColumnsResult();
				ValuesPairExpression valuesPairExpression = _insert.ValuesList.FirstOrDefault((ValuesPairExpression f) => f.Expression?.TextSpan?.Contains(cPosition) == 0);
				if (valuesPairExpression != null && valuesPairExpression.Column != null)
				{
					result.CurrentSpan = valuesPairExpression.Expression.TextSpan;
					result.Spans.Add(valuesPairExpression.Column.TextSpan);
				}
				else
				{
					IGrouping<Expression, ValuesPairExpression> grouping = _insert.ValuesList.GroupBy((ValuesPairExpression f) => f.Column).FirstOrDefault((IGrouping<Expression, ValuesPairExpression> f) => f.Key != null && f.Key.TextSpan.Contains(cPosition) == 0);
					if (grouping != null)
					{
						result.CurrentSpan = grouping.Key.TextSpan;
						if (grouping.All((ValuesPairExpression f) => f.Expression != null))
						{
							result.Spans.AddRange(grouping.Select((ValuesPairExpression f) => f.Expression.TextSpan));
						}
						else
						{
							result = null;
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Describes an INSERT that may not parse yet, built from tokens: the table name token,
		/// column tokens, VALUES tuple positions and the index of the value the caret is on.
		/// </summary>
		public class InsertExpressionIncomplete
		{
			private IToken tableName;

			private List<IToken> columns;

			private IDeclaration declaration;

			private List<ParenthesisPair> valueBlocks;

			private int paramIndex;

			/// <summary>
			/// Without an assigned declaration, a table declaration is built from the table name
			/// and column tokens on each read; it is not stored.
			/// </summary>
			public IDeclaration Declaration
			{
				get
				{
					if (declaration == null)
					{
						return CreateComposit();
					}
					return declaration;
				}
				set
				{
					declaration = value;
				}
			}

			public int ColumnsCount => columns.Count();

			public Point DeclarationPosition => tableName.TextSpan.Start;

			public List<ParenthesisPair> ValuesBlocks
			{
				get
				{
					return valueBlocks;
				}
				set
				{
					valueBlocks = value;
				}
			}

			public int ParameterIndex
			{
				get
				{
					return paramIndex;
				}
				set
				{
					paramIndex = value;
				}
			}

			public InsertExpressionIncomplete(IDeclaration declaration)
			{
				Declaration = declaration;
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
				ValuesBlocks = valuesBlocks;
				ParameterIndex = paramIndex;
			}

			/// <summary>
			/// A tuple matches when its opening point is at or before the caret and it is either
			/// unclosed or closes at or after the caret, comparing line first, then column.
			/// </summary>
			public bool Contains(Point caret)
			{
				foreach (ParenthesisPair valuesBlock in ValuesBlocks)
				{
					if ((valuesBlock.Open.X > caret.X || valuesBlock.Open.Y != caret.Y) && valuesBlock.Open.Y >= caret.Y)
					{
						continue;
					}
					if (valuesBlock.IsNotClosed)
					{
						return true;
					}
					if ((valuesBlock.Close.X >= caret.X && valuesBlock.Close.Y == caret.Y) || valuesBlock.Close.Y > caret.Y)
					{
						return true;
					}
				}
				return false;
			}

			/// <summary>
			/// Returns null when no column tokens were collected; a SourceChangedException while
			/// reading token text also gives null.
			/// </summary>
			private IDeclaration CreateComposit()
			{
				if (columns.Count == 0)
				{
					return null;
				}
				try
				{
					CompositeDeclaration compositeDeclaration = new CompositeDeclaration(tableName.Text, DeclarationType.Table);
					foreach (IToken column in columns)
					{
						compositeDeclaration.Members.Add(new TypedDeclaration(column.Text));
					}
					return compositeDeclaration;
				}
				catch (SourceChangedException)
				{
				}
				return null;
			}
		}

		private readonly int insertId;

		private readonly int valuesId;

		private readonly int selectId;

		private bool disposed;

		private ILanguageService service;

		private readonly IZalbeLiaWindowHost host;

		protected IZalbeLiaWindowHost Host => host;

		private SqlSyntaxSchema schema
		{
			get
			{
				return (SqlSyntaxSchema)service.SyntaxSchema;
			}
		}

		/// <summary>
		/// Keyword token numbers are looked up once here and later compared against token types and
		/// node first tokens.
		/// </summary>
		public InsertDataProvider(IZalbeLiaWindowHost host, ILanguageService service)
		{
			this.host = host;
			this.service = service;
			insertId = service.SyntaxSchema.GetTokenNumber("insert");
			valuesId = service.SyntaxSchema.GetTokenNumber("values");
			selectId = service.SyntaxSchema.GetTokenNumber("select");
		}

		public async Task<InsertExpression> GetInsertSpans()
		{
			InsertStatement insertExpression = await GetInsertExpression();
			if (insertExpression == null)
			{
				return null;
			}
			return new InsertExpression(insertExpression);
		}

		/// <summary>
		/// Returns null if the source changed during parsing or the provider was disposed
		/// meanwhile.
		/// </summary>
		private async Task<ISqlTokenSource> GetInsertTokenSource()
		{
			Source source = (Source)Host.CodeSource;
			try
			{
				await source.ParseAsync().ConfigureAwait(continueOnCapturedContext: false);
			}
			catch (SourceChangedException)
			{
				return null;
			}
			if (disposed)
			{
				return null;
			}
			SqlSyntaxNode sqlSyntaxNode = (SqlSyntaxNode)source.Tree.GetNode(Host.CaretPosition);
			// Walks toward the root until a node starts with INSERT; reaching the root without one
			// yields null.
			for (; sqlSyntaxNode != null && sqlSyntaxNode.FirstToken != insertId; sqlSyntaxNode = (SqlSyntaxNode)sqlSyntaxNode.Parent)
			{
			}
			if (sqlSyntaxNode == null)
			{
				return null;
			}
			return source.GetTokenSource(sqlSyntaxNode.StartPoint, sqlSyntaxNode.EndPoint);
		}

		/// <summary>
		/// Single pass over the statement's tokens. The first parenthesis before VALUES is the
		/// column list; its non-hidden, non-comma tokens become columns. Each top-level parenthesis
		/// after VALUES becomes a ParenthesisPair. Commas at depth zero inside a parenthesis and
		/// before the caret raise paramIndex, and a tuple closing before the caret resets it to 0,
		/// so it ends as the caret's position within its own tuple. Example: INSERT INTO t (a, b)
		/// VALUES (1, | gives table t, columns a and b, one unclosed pair and paramIndex 1.
		/// </summary>
		public async Task<InsertExpressionIncomplete> GetIncompleteExpression(Point caretPosition)
		{
			ISqlTokenSource tokenSource = await GetInsertTokenSource().ConfigureAwait(continueOnCapturedContext: false);
			IToken[] tokens = tokenSource?.AsEnumerable().ToArray();
			if (tokens != null)
			{
				int paramIndex = 0;
				int nestedLevel = 0;
				IToken tableName = null;
				ParenthesisPair pair = default(ParenthesisPair);
				List<IToken> columns = new List<IToken>();
				List<ParenthesisPair> valueBlocks = new List<ParenthesisPair>();
				bool isValue = false;
				bool isInsideParenthesis = false;
				bool beforeValues = true;
				for (int i = 0; i < tokens.Count(); i++)
				{
					int tokenType = tokens[i].RealType;
					bool isBeforeCaret = (tokens[i].Start.X < caretPosition.X && tokens[i].Start.Y == caretPosition.Y) || tokens[i].Start.Y < caretPosition.Y;
					// INSERT ... SELECT is not handled here, so no incomplete expression is
					// returned for it.
					if (tokenType == selectId)
					{
						return null;
					}
					// Closing parentheses are handled before the column-collection check so the
					// ")" ending the column list is not taken as a column.
					if (schema.IsCloseParenthesis(tokenType))
					{
						if (nestedLevel == 0)
						{
							isInsideParenthesis = false;
							isValue = false;
							if (!beforeValues)
							{
								pair.Close = tokens[i].Start;
								valueBlocks.Add(pair);
								if (isBeforeCaret)
								{
									paramIndex = 0;
								}
							}
						}
						else
						{
							nestedLevel--;
						}
					}
					if (isValue)
					{
						if (!tokens[i].IsHidden && !schema.IsComma(tokenType))
						{
							columns.Add(tokens[i]);
						}
						continue;
					}
					if (schema.IsComma(tokenType) && isBeforeCaret && isInsideParenthesis && nestedLevel == 0)
					{
						paramIndex++;
					}
					if (tokenType == valuesId)
					{
						beforeValues = false;
					}
					if (schema.IsOpenParenthesis(tokenType))
					{
						if (!isInsideParenthesis)
						{
							isInsideParenthesis = true;
							// Only the parenthesis opened before VALUES switches into column
							// collection.
							isValue = beforeValues;
							if (!beforeValues)
							{
								// Open is taken at the end of the "(" token, so a caret placed
								// right after it is not before the pair's opening point in
								// Contains.
								pair = default(ParenthesisPair);
								pair.Open = tokens[i].End;
							}
							continue;
						}
						// A nested parenthesis raises the depth; commas and closings inside it do
						// not affect paramIndex or pairs until depth returns to zero.
						nestedLevel++;
					}
					// The last identifier before VALUES and outside the column list ends up as the
					// table name.
					if (schema.IsIdentifier(tokenType, block: false) && beforeValues)
					{
						tableName = tokens[i];
					}
				}
				// A tuple still open at the end of the tokens is kept as an unclosed pair.
				if (pair.IsNotClosed)
				{
					valueBlocks.Add(pair);
				}
				if (tableName != null)
				{
					return new InsertExpressionIncomplete(tableName, columns, valueBlocks, paramIndex);
				}
			}
			return null;
		}

		/// <summary>
		/// Any failure while parsing or building the statement is traced and turns into null.
		/// </summary>
		private async Task<InsertStatement> GetInsertExpression()
		{
			try
			{
				ISqlTokenSource tokenSource = await GetInsertTokenSource();
				if (tokenSource != null)
				{
					return (InsertStatement)service.GetExpression(tokenSource, StartParseRule.Default, SqlScriptState.Default);
				}
			}
			catch (Exception exception)
			{
				Tracer.WriteException(exception);
			}
			return null;
		}

		/// <summary>
		/// Pending parses check this flag after they resume and then return null.
		/// </summary>
		public void Dispose()
		{
			disposed = true;
		}
	}
}
