/*
 * Builds the text of a column list for completion from the column declarations the caller picks
 * and the parent declarations those columns belong to. The output is either a select list followed
 * by a from clause or an insert target with a column list and an empty values clause. Each add,
 * and each remove that finds its column, updates Columns and Levels and then regenerates the whole
 * text through the injected generator. A level is created from a column's parent on first use, may
 * be replaced by an alias clone, and is dropped once its last child column is removed.
 */
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
namespace ColumnCompletion
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Devart.SytaTor;
	using Devart.SytaTor.DeclarationRepository;
	using Devart.SytaTor.ZalbeLia;
	using Devart.Shell.Common;

	internal class ColumnListCompletion
	{
		#region ColumnInfo

		/// <summary>
		/// Pairs a declaration with the one used to generate text; Resolved equals Source unless an
		/// alias clone replaced it, Text is set only for levels, and Children holds the columns
		/// grouped under a level.
		/// </summary>
		private class ColumnInfo
		{
			public readonly Declaration Source;
			public readonly Declaration Resolved;
			public readonly string Text;
			public List<ColumnInfo> Children = new List<ColumnInfo>();

			public ColumnInfo(Declaration column, Declaration columnItem, string displayText)
			{
				Source = column;
				Resolved = columnItem;
				Text = displayText;
			}
		}
		#endregion // ColumnInfo

		#region private fields

		Devart.Shell.TextSpan textSpan;
		
		ICompletionTextGenerator generator;
		EntireContext entireContext;
		LocalOwners localOwners;

		/// <summary>
		/// Columns keeps the order in which columns were added and Levels the order in which
		/// parents were first used, and the generated lists follow these orders.
		/// </summary>
		List<ColumnInfo> Columns = new List<ColumnInfo>();
		List<ColumnInfo> Levels = new List<ColumnInfo>();

		bool isInsertStatement;
		#endregion // private fields

		#region ctor
		public ColumnListCompletion(ICompletionTextGenerator generator, EntireContext localContext, LocalOwners localOwners)
		{
			this.generator = generator;
			this.entireContext = localContext;
			// This flag picks the insert or select layout and decides whether levels are given
			// aliases.
			this.isInsertStatement = ZalbeLiaExtensionUtils.GetFlag(localContext.CodeContext, "IsInsertStatement");
			this.localOwners = localOwners;
			
			// The span starts out covering the syntax context's range and can be replaced through
			// TextSpan.
			this.textSpan = new Devart.Shell.TextSpan(localContext.SyntaxContext.Start, localContext.SyntaxContext.End);
		}
		#endregion ctor

		#region properties
		
		public bool HasSelectedItems()
		{
			return this.Columns.Count > 0;
		}
		
		public bool HasSourceItems()
		{
			return this.Levels.Count > 0;
		}

		public Devart.Shell.TextSpan TextSpan
		{
			get { return this.textSpan; }
			set { this.textSpan = value; }
		}
		#endregion // properties

		#region private methods
		/// <summary>
		/// Works on a clone so the outer owners stay unchanged, and adds each level's resolved
		/// declaration so columns are generated with the current levels counted as owners.
		/// </summary>
		private LocalOwners CreateLocalOwnersForLevels()
		{
			LocalOwners localOwners = null;
			// Returns null when there are no outer owners.
			if (this.localOwners != null)
			{
				localOwners = (LocalOwners)this.localOwners.Clone();
				for (int i = 0; i < this.Levels.Count; i++)
				{
					localOwners.Add(this.Levels[i].Resolved, 0);
				}
			}
			return localOwners;
		}

		private GenerationSettings CreateGenerationSettings(bool generateAlias)
		{
			IMemberListContext mlContext = this.entireContext.SyntaxContext as IMemberListContext;
			GenerationSettings generationSettings = new GenerationSettings();
			generationSettings["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(mlContext);
			generationSettings["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(mlContext);
			generationSettings["FullName"] = true;
			generationSettings["GenerateAsClause"] = true;
			generationSettings["GenerateAlias"] = generateAlias;
			generationSettings["AvaliableTypes"] = entireContext.CodeContext.TypeFilter | DeclarationType.Column | DeclarationType.ColumnKeyword;
			generationSettings["DefaultOwners"] = entireContext.Environment.GetDefaultOwners(entireContext.Position);
			generationSettings["LocalOwners"] = CreateLocalOwnersForLevels();
			generationSettings["SyntaxContext"] = entireContext.SyntaxContext;
			generationSettings["CodeContext"] = entireContext.CodeContext;
			generationSettings["Environment"] = this.entireContext.Environment;
			return generationSettings;
		}
		
		/// <summary>
		/// Builds an alias declaration that refers to decl and carries clones of decl's members, so
		/// columns can later be matched by name under the alias; a null or empty alias yields null
		/// and the caller keeps the original parent.
		/// </summary>
		private Declaration CloneAliasDeclaration(string alias, IDeclaration decl)
		{
			if (string.IsNullOrEmpty(alias))
			{
				return null;
			}

			ResolvedReferenceDeclaration result = new ResolvedReferenceDeclaration(alias, DeclarationType.Alias, -1, decl.Location, decl, true);
			
			CompositeDeclaration cDecl = decl as CompositeDeclaration;
			if (cDecl != null)
			{
				foreach (KeyValuePair<BitSet, IList<IDeclaration>> kvp in cDecl.Members)
				{
					foreach (IDeclaration member in kvp.Value)
					{
						result.Members.Add((IDeclaration)((ICloneable)member).Clone());
					}
				}
			}

			return result;
		}

		private ColumnInfo AddLevelInfo(IDeclaration decl)
		{
			Declaration parent = (Declaration)decl.Parent;
			ColumnInfo parentInfo = null;
			// Parents already among the outer owners get no level, so such a column adds no from
			// entry and belongs to no level's Children.
			if (parent != null && (this.localOwners == null || !this.localOwners.Contains(parent)))
			{
				System.Predicate<ColumnInfo> predicate = delegate(ColumnInfo info)
				{
					return object.ReferenceEquals(info.Source, parent);
				};
				parentInfo = this.Levels.Find(predicate);
				if (parentInfo == null)
				{
					// Aliases are requested only for select; the level text is generated once here
					// and reused by every later render.
					GenerationSettings settings = CreateGenerationSettings(this.isInsertStatement == false);
					CompletionResult result = this.generator.Generate(parent, settings);
					string alias = (result as AliasedResult)?.Alias;
					Declaration columnItem = CloneAliasDeclaration(alias, parent);
					parentInfo = new ColumnInfo(parent, columnItem ?? parent, result.Text);
					this.Levels.Add(parentInfo);
				}
			}
			return parentInfo;
		}

		private ColumnInfo NewColumnInfo(Declaration column, ColumnInfo parentInfo)
		{
			Declaration columnItem = column;
			if (parentInfo != null)
			{
				// When the level was replaced by an alias clone, the column is swapped for the
				// clone's member of the same type and name so its text refers to the alias; if no
				// member matches, the original column is kept.
				if (!object.ReferenceEquals(parentInfo.Resolved, parentInfo.Source))
				{
					IList<IDeclaration> alternateList = ((ICompositeDeclaration)parentInfo.Resolved).Members.GetMembersOfType(column.Type);
					foreach (IDeclaration member in alternateList)
					{
						if (member.Name == column.Name)
						{
							columnItem = (Declaration)member;
							break;
						}
					}
				}
			}
			ColumnInfo result = new ColumnInfo(column, columnItem, null);
			this.Columns.Add(result);
			if (parentInfo != null)
			{
				parentInfo.Children.Add(result);
			}
			return result;
		}

		private void AddColumn(Declaration column)
		{
			ColumnInfo parentInfo = this.AddLevelInfo(column);
			this.NewColumnInfo(column, parentInfo);
		}

		private bool RemoveColumn(Declaration column)
		{
			bool result = false;
			// Columns are matched by reference, and only the first match is removed.
			int index = this.Columns.FindIndex(delegate(ColumnInfo info) { return object.ReferenceEquals(info.Source, column); });
			if (index >= 0)
			{
				ColumnInfo info = this.Columns[index];
				this.Columns.RemoveAt(index);
				for (int i = 0; i < this.Levels.Count; i++)
				{
					List<ColumnInfo> membersFrom = this.Levels[i].Children;
					int indexInMembersFrom = membersFrom.IndexOf(info);
					if (indexInMembersFrom >= 0)
					{
						membersFrom.RemoveAt(indexInMembersFrom);
						// An emptied level is dropped so its parent leaves the from list or insert
						// target; the break that follows makes the index shift harmless.
						if (membersFrom.Count == 0)
						{
							this.Levels.RemoveAt(i);
						}
						break;
					}
				}

				result = true;
			}
			return result;
		}

		private void AppendColumnsToBuf(StringBuilder buf)
		{
			// Settings are built once per render and without aliases, and their local owners
			// include the levels that exist at this moment.
			GenerationSettings settings = CreateGenerationSettings(false);
			for (int i = 0; i < this.Columns.Count; i++)
			{
				CompletionResult result = this.generator.Generate(this.Columns[i].Resolved, settings);
				if (i > 0)
				{
					buf.Append(", ");
				}
				buf.Append(result.Text);
			}
		}

		private void AppendLevelsToBuf(StringBuilder buf)
		{
			for (int i = 0; i < this.Levels.Count; i++)
			{
				if (i > 0)
				{
					buf.Append(", ");
				}
				buf.Append(this.Levels[i].Text);
			}
		}
		
		private string GenerateKeyword(string keyword)
		{
			KeywordItem item = new KeywordItem(-1, keyword, default(TokenCategory));
			return this.generator.Generate(item, null).Text;
		}
		
		private CompletionResult GenerateTextForSelect()
		{
			StringBuilder buf = new StringBuilder();
			this.AppendColumnsToBuf(buf);
			if (this.Levels.Count > 0)
			{
				// The from keyword goes through the generator like other keywords and is added
				// only when at least one level exists.
				buf.Append(this.GenerateKeyword(" from "));
				this.AppendLevelsToBuf(buf);
			}
			return new CompletionResult(buf.ToString(), buf.Length);
		}
		
		private CompletionResult GenerateTextForInsert()
		{
			StringBuilder buf = new StringBuilder();
			int resultCaretOffset = 0;
			if (this.Levels.Count > 0)
			{
				this.AppendLevelsToBuf(buf);
				buf.Append(" (");
				this.AppendColumnsToBuf(buf);
				buf.Append(this.GenerateKeyword(") values ()"));
				// The caret goes just before the closing parenthesis of values (); for "T (A, B)
				// values ()" the length is 18, so the caret is 17, between the two parentheses.
				resultCaretOffset = buf.Length - 1;
			}
			else
			{
				this.AppendColumnsToBuf(buf);
				// Without levels only the column list is written, and the caret goes at its end.
				resultCaretOffset = buf.Length;
			}
			return new CompletionResult(buf.ToString(), resultCaretOffset);
		}
		
		private CompletionResult GenerateText()
		{
			if (this.isInsertStatement == false)
			{
				return this.GenerateTextForSelect();
			}
			return this.GenerateTextForInsert();
		}
		#endregion // private methods

		#region public methods
		public CompletionResult AddColumnAndGetResult(Declaration column)
		{
			this.AddColumn(column);
			return this.GenerateText();
		}

		/// <summary>
		/// Returns null and leaves the text as it was when the column is not in the list.
		/// </summary>
		public CompletionResult RemoveColumnAndGetResult(Declaration column)
		{
			if (this.RemoveColumn(column) == false)
			{
				return null;
			}
			return this.GenerateText();
		}
		
		/// <summary>
		/// A null or empty list returns null without changing any state.
		/// </summary>
		public CompletionResult AddColumns(IList<Declaration> columns)
		{
			CompletionResult result = null;
			if (columns != null && columns.Count > 0)
			{
				for (int i = 0; i < columns.Count; i++)
				{
					this.AddColumn(columns[i]);
				}
				result = this.GenerateText();
			}
			return result;
		}

		/// <summary>
		/// The text is regenerated even if none of the given columns were present; a null or empty
		/// list returns null.
		/// </summary>
		public CompletionResult RemoveColumns(IList<Declaration> columns)
		{
			CompletionResult result = null;
			if (columns != null && columns.Count > 0)
			{
				for (int i = 0; i < columns.Count; i++)
				{
					this.RemoveColumn(columns[i]);
				}
				result = this.GenerateText();
			}
			return result;
		}
		#endregion
	}
}
