/*
 * Builds the text inserted for a set of column declarations, keeping two linked lists. columnInfos
 * holds one entry per parent table, with that table's generated and possibly aliased text.
 * tableInfos holds one entry per added column, and each column entry is also registered as a child
 * of its table entry. Every add or remove call changes these lists and then regenerates the full
 * text through CreateResult. For an insert statement the layout is "table (columns) values ()";
 * otherwise it is "columns from tables". Generation goes through the injected
 * ICompletionTextGenerator, with settings rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using MemberListSupport;

namespace ColumnCompletion
{
	/// <summary>
	/// Accumulates columns across calls; state lives in the two ColumnInfo lists and is regenerated
	/// into text after each change.
	/// </summary>
	class ColumnCompletionBuilder
	{
		#region Nested types

		/// <summary>
		/// Shared record for both lists. In columnInfos, Column is a parent table, Target is its
		/// alias reference or the table itself, and Text is the generated table text. In
		/// tableInfos, Column is an added column, Target is the matching member of the alias
		/// reference when one exists, and Text is null.
		/// </summary>
		class ColumnInfo
		{
			public readonly Declaration Column;
			public readonly Declaration Target; 
			public readonly string Text;

			/// <summary>
			/// Filled only on columnInfos entries; holds that table's tableInfos entries so
			/// RemoveDeclaration can drop the table once its last column is gone.
			/// </summary>
			public List<ColumnInfo> Children = new List<ColumnInfo>();

			public ColumnInfo(Declaration column, Declaration table, string tableText)
			{
				this.Column = column;
				this.Target = table;
				this.Text = tableText;
			}
		}

		#endregion

		#region Fields

		private TextSpan textSpan;
        private readonly ICompletionTextGenerator textGenerator;
		private readonly EntireContext entireContext;
		private LocalOwners localOwners;
        private readonly bool insertStatement;
		/// <summary>
		/// One entry per added column, in add order; this order is the column order in the
		/// generated text.
		/// </summary>
		private List<ColumnInfo> tableInfos = new List<ColumnInfo>(2);
		/// <summary>
		/// One entry per distinct parent table that is not among localOwners, in first-seen order.
		/// </summary>
		private List<ColumnInfo> columnInfos = new List<ColumnInfo>(2);

		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ColumnCompletionBuilder(ICompletionTextGenerator textGenerator, EntireContext entireContext, LocalOwners localOwners)
		{
			this.textGenerator = textGenerator;
			this.entireContext = entireContext;
			this.localOwners = localOwners;
            // Read once; it selects the insert or the update layout and turns off table aliases
            // for inserts.
            this.insertStatement = entireContext.CodeContext.GetFlag("IsInsertStatement");

			// The initial span covers the syntax context from start to end; callers may replace it
			// through TextSpan.
			this.textSpan = new TextSpan(entireContext.SyntaxContext.Start, entireContext.SyntaxContext.End);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasColumns()
		{
			return tableInfos.Count > 0;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool HasSources()
		{
			return columnInfos.Count > 0;
		}

		public TextSpan TextSpan
		{
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return textSpan; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { textSpan = value; }
		}

		#region private methods

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private LocalOwners AddColumnInfosToLocalOwners()
		{
			LocalOwners owners = null;
			if (this.localOwners != null || columnInfos.Count > 0)
			{
				owners = this.localOwners.Clone() as LocalOwners;
				for (int i = 0; i < columnInfos.Count; i++)
				{
					owners.Add(columnInfos[i].Target, 0);
				}
			}
			return owners;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private GenerationSettings CreateGenerationSettings(bool generationAlias)
		{
			IMemberListContext memberListContext = this.entireContext.SyntaxContext as IMemberListContext;
			return new GenerationSettings
			{
                ["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(memberListContext),
                ["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(memberListContext),
				["FullName"] = true,
				["GenerateAsClause"] = true,
				["GenerateAlias"] = generationAlias,
                ["AvaliableTypes"] = entireContext.CodeContext.GetAvaliableTypes() | DeclarationType.Column | DeclarationType.ColumnKeyword,
				["DefaultOwners"] = entireContext.Environment.GetDefaultOwners(entireContext.Position),
				["LocalOwners"] = AddColumnInfosToLocalOwners(),
				["SyntaxContext"] = entireContext.SyntaxContext,
				["CodeContext"] = entireContext.CodeContext,
				["Environment"] = entireContext.Environment
			};
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Declaration CloneCompositeWithAlias(string alias, IDeclaration declaration)
		{
			if (string.IsNullOrEmpty(alias))
				return null;

			ResolvedReferenceDeclaration reference = new ResolvedReferenceDeclaration(alias, DeclarationType.Alias, -1, declaration.Location, declaration, true);
			CompositeDeclaration composite = declaration as CompositeDeclaration;
			if (composite != null)
			{
				foreach (KeyValuePair<BitSet, IList<IDeclaration>> pair in composite.Members)
				{
					foreach (IDeclaration member in pair.Value)
					{
						((CompositeDeclaration)reference).Members.Add((IDeclaration)((ICloneable)member).Clone());
					}
				}
			}
			return reference;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ColumnInfo AddColumnInfo(IDeclaration declaration)
		{
			ColumnInfo info = null;
			Declaration table = (Declaration)declaration.Parent;
			if (table != null && !localOwners.Contains(table))
			{
				info = columnInfos.Find(itemInfo=> itemInfo.Column == table);
				if (info == null)
				{
					GenerationSettings settings = CreateGenerationSettings(!insertStatement);
					CompletionResult result = textGenerator.Generate(table, settings);
					// The alias is taken only when the generator returns an AliasedResult;
					// otherwise alias is null and the plain table is used.
					string alias = (result as AliasedResult)?.Alias;
					Declaration declarationWithAlias = CloneCompositeWithAlias(alias, table);
					info = new ColumnInfo(table, declarationWithAlias ?? table, result.Text);
					columnInfos.Add(info);
				}
			}
			return info;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private ColumnInfo AddTableColumns(Declaration declaration, ColumnInfo info)
		{
			Declaration resultDeclaration = declaration;
			if (info != null && info.Target != info.Column)
			{
				foreach (IDeclaration child in ((ICompositeDeclaration)info.Target).Members.GetMembersOfType(declaration.Type))
				{
					if (child.Name == declaration.Name)
					{
						resultDeclaration = (Declaration)child;
						break;
					}
				}
			}
			ColumnInfo tableColumnInfo = new ColumnInfo(declaration, resultDeclaration, null);
			tableInfos.Add(tableColumnInfo);
			if (info != null)
			{
				info.Children.Add(tableColumnInfo);
			}
			return tableColumnInfo;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddDeclaration(Declaration declaration)
		{
			ColumnInfo info = this.AddColumnInfo(declaration);
			this.AddTableColumns(declaration, info);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendGeneratedColumns(StringBuilder sb)
		{
			// Column settings never request aliases; one settings object serves every column, and
			// its LocalOwners include all tables collected so far.
			GenerationSettings settings = CreateGenerationSettings(false);
			for (int i = 0; i < tableInfos.Count; i++)
			{
				CompletionResult result = textGenerator.Generate(tableInfos[i].Target, settings);
				if (i > 0)
					sb.Append(", ");
				sb.Append(result.Text);
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetColumnsText(StringBuilder sb)
		{
			// Writes the stored table texts in first-seen order, separated by ", ".
			for (int i = 0; i < columnInfos.Count; i++)
			{
				if (i > 0)
					sb.Append(", ");
				sb.Append(columnInfos[i].Text);
			}
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetTextForKeyword(string keyword)
		{
			KeywordItem keywordItem = new KeywordItem(-1, keyword);
			return this.textGenerator.Generate(keywordItem).Text;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CompletionResult GetUpdateGenerationResult()
		{
			StringBuilder sb = new StringBuilder();
			AppendGeneratedColumns(sb);
			if (columnInfos.Count > 0)
			{
				sb.Append(GetTextForKeyword(" from "));
				this.SetColumnsText(sb);
			}
			return new CompletionResult(sb.ToString(), sb.Length);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CompletionResult GetInsertGenerationResult()
		{
			StringBuilder sb = new StringBuilder();
			int resultLength = 0;
			if (columnInfos.Count > 0)
			{
				SetColumnsText(sb);
				sb.Append(" (");
				AppendGeneratedColumns(sb);
				sb.Append(GetTextForKeyword(") values ()"));
				resultLength = sb.Length - 1;
			}
			else
			{
				AppendGeneratedColumns(sb);
				resultLength = sb.Length;
			}
			return new CompletionResult(sb.ToString(), resultLength);
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private CompletionResult CreateResult()
		{
            if (!HasColumns())
            {
                MemberListContext syntaxContext = entireContext.SyntaxContext as MemberListContext;
                if (syntaxContext != null)
                {
                    return new CompletionResult(syntaxContext.Filter, syntaxContext.Filter.Length);
                }
            }

			if (!this.insertStatement)
			{
				return this.GetUpdateGenerationResult();
			}
			else
			{
				return this.GetInsertGenerationResult();
			}
		}
		#endregion

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CompletionResult AddColumnAndGetResult(Declaration declaration)
		{
			AddDeclaration(declaration);
			return CreateResult();
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CompletionResult RemoveColumnAndGetResult(Declaration declaration)
		{
			if (this.RemoveDeclaration(declaration) == false)
			{
				return null;
			}
			return CreateResult();
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool RemoveDeclaration(Declaration declaration)
		{
			bool removed = false;
			int index = tableInfos.FindIndex(itemInfo => itemInfo.Column == declaration);
			if (index >= 0)
			{
				ColumnInfo info = tableInfos[index];
				tableInfos.RemoveAt(index);
				for (int i = 0; i < columnInfos.Count; i++)
				{
					List<ColumnInfo> infos = columnInfos[i].Children;
					int indexOfInfo = infos.IndexOf(info);
					if (indexOfInfo >= 0)
					{
						infos.RemoveAt(indexOfInfo);
						if (infos.Count == 0)
							columnInfos.RemoveAt(i);
						break;
					}
				}
				removed = true;
			}
			return removed;
		}

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CompletionResult AddColumns(IList<Declaration> columns)
		{
			CompletionResult result = null;
			if (columns != null && columns.Count > 0)
			{
				for (int i = 0; i < columns.Count; i++)
				{
					this.AddDeclaration(columns[i]);
				}
				result = CreateResult();
			}
			return result;
		}

		/// <summary>
		/// Columns that were never added are skipped silently; the text is regenerated even if
		/// nothing was removed.
		/// </summary>
		public CompletionResult RemoveColumns(IList<Declaration> columns)
		{
			CompletionResult result = null;
			if (columns != null && columns.Count > 0)
			{
				for (int i = 0; i < columns.Count; i++)
				{
					this.RemoveDeclaration(columns[i]);
				}
				result = CreateResult();
			}
			return result;
		}
	}
}
