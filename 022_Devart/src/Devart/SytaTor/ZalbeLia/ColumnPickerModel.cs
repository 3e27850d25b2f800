/*
 * Keeps track of the columns picked from a completion list and rebuilds the replacement text for a
 * span after every pick or unpick. Picking a column also registers its parent declaration as an
 * owner, unless the caller already passed that parent in as a local owner. Each registered owner's
 * text is generated once, possibly with an alias, and the column is recorded as one of its
 * children. Unpicking removes the column and drops its owner once the owner has no children left.
 * The whole text is rebuilt from the two shared lists each time: the columns, then a from clause
 * with the added owners, or in insert contexts the owners followed by the columns in parentheses
 * and a values clause.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.SytaTor.ZalbeLia.Core;

namespace Devart.SytaTor.ZalbeLia
{
	internal class ColumnPickerModel
	{
		private TextSpan _textSpan;
		private EntireContext _entireContext;
		private LocalOwners _localOwners;
		/// <summary>
		/// Picked columns in the order they were picked; this order is the order they appear in the
		/// generated text. Picking the same column twice adds two entries.
		/// </summary>
		private List<ColumnInfo> _addedColumns = new List<ColumnInfo>();
		/// <summary>
		/// Owners that were not already local, each listing the picked columns that belong to it in
		/// Children.
		/// </summary>
		private List<ColumnInfo> _addedOwners = new List<ColumnInfo>();
		private bool _isInsertStatement;

		public ColumnPickerModel(EntireContext entireContext, LocalOwners localOwners) : base()
		{
			_entireContext = entireContext;
			_localOwners = localOwners;
			// Read once here; it chooses the insert layout over the column-list layout and turns
			// off owner aliases.
			_isInsertStatement = ZalbeLiaExtensionUtils.GetFlag(entireContext.CodeContext, "IsInsertStatement");
			_textSpan = new TextSpan(entireContext.SyntaxContext.Start, entireContext.SyntaxContext.End);
		}

		public bool IsItemsPicked
		{
			get { return _addedColumns.Count > 0; }
		}

		public bool IsOwnersAppended
		{
			get { return _addedOwners.Count > 0; }
		}

		public TextSpan TextSpan
		{
			get { return _textSpan; }
			set { _textSpan = value; }
		}

		/// <summary>
		/// Clones the owners so that adding picked owners does not change the caller's collection.
		/// Each added owner goes in as its LocalDefinition, which is the aliased copy when it has
		/// an alias. Returns null when no local owners were given, even if owners have been added.
		/// </summary>
		private LocalOwners GetLocalOwners()
		{
			LocalOwners localOwners = null;
			if (_localOwners != null)
			{
				localOwners = _localOwners.Clone() as LocalOwners;
				for (int i = 0; i < _addedOwners.Count; i++)
					localOwners.Add(_addedOwners[i].LocalDefinition, 0);
			}
			return localOwners;
		}

		/// <summary>
		/// Rebuilt on every call, so LocalOwners always reflects the owners added so far. Column
		/// and ColumnKeyword are added to the types the code context allows.
		/// </summary>
		private GenerationSettings CreateGenerationSettings(bool useAliases)
		{
			IMemberListContext mlContext = _entireContext.SyntaxContext as IMemberListContext;
			GenerationSettings settings = new GenerationSettings();
			settings["ForceQuote"] = ZalbeLiaExtensionUtils.NeedForceQuote(mlContext);
			settings["QuotesKind"] = ZalbeLiaExtensionUtils.GetQuotesKind(mlContext);
			settings["FullName"] = true;
			settings["GenerateAsClause"] = true;
			settings["GenerateAlias"] = useAliases;
			settings["AvaliableTypes"] = ZalbeLiaExtensionUtils.GetAvaliableTypes(_entireContext.CodeContext)
															| DeclarationType.Column | DeclarationType.ColumnKeyword;
			settings["DefaultOwners"] = _entireContext.Environment.GetDefaultOwners(_entireContext.Position);
			settings["LocalOwners"] = GetLocalOwners();
			settings["SyntaxContext"] = _entireContext.SyntaxContext;
			settings["CodeContext"] = _entireContext.CodeContext;
			settings["Environment"] = _entireContext.Environment;
			return settings;
		}

		/// <summary>
		/// An empty or null alias gives null, and the caller then uses the owner itself. For a
		/// composite owner, every member is cloned into the alias declaration so its columns can be
		/// found under the alias.
		/// </summary>
		private Declaration CreateAliasedOwner(string alias, IDeclaration owner)
		{
			if (string.IsNullOrEmpty(alias))
				return null;
			ResolvedReferenceDeclaration aliasOwner =
				new ResolvedReferenceDeclaration(alias, DeclarationType.Alias, -1, owner.Location, owner, true);
			CompositeDeclaration co = owner as CompositeDeclaration;
			if (co != null)
			{
				foreach (KeyValuePair<Devart.Shell.Common.BitSet, IList<IDeclaration>> me in co.Members)
					foreach (IDeclaration mde in me.Value)
						((CompositeDeclaration)aliasOwner).Members.Add((IDeclaration)((ICloneable)mde).Clone());
			}
			return aliasOwner;
		}

		/// <summary>
		/// Returns null when the column has no parent or the parent is already a local owner, so
		/// the column is attached to no owner. An existing entry is reused, so an owner shared by
		/// two columns is generated only once.
		/// </summary>
		private ColumnInfo AddOwner(IDeclaration column, ICompletionTextGenerator textGenerator)
		{
			Declaration parent = (Declaration)column.Parent;
			ColumnInfo info = null;
			if (parent != null && (_localOwners == null || !_localOwners.Contains(parent)))
			{
				info = _addedOwners.Find(itemInfo => itemInfo.ColumnDefinition == parent);
				if (info == null)
				{
					GenerationSettings opt = CreateGenerationSettings(!_isInsertStatement);
					CompletionResult result = textGenerator.Generate(parent, opt);
					AliasedResult aliased = result as AliasedResult;
					string alias = aliased != null ? aliased.Alias : null;
					Declaration ad = CreateAliasedOwner(alias, parent);
					info = new ColumnInfo(parent, ad ?? parent, result.Text);
					_addedOwners.Add(info);
				}
			}
			return info;
		}

		/// <summary>
		/// When the owner was aliased, LocalDefinition differs from ColumnDefinition, so the code
		/// looks for a member of the same type and name in the aliased copy. Column text can then
		/// refer to the alias. If no match is found, the original column is used.
		/// </summary>
		private ColumnInfo AddColumn(Declaration column, ColumnInfo parentInfo)
		{
			Declaration realColumn = column;
			if (parentInfo != null && parentInfo.LocalDefinition != parentInfo.ColumnDefinition)
			{
				foreach (IDeclaration mb in ((ICompositeDeclaration)parentInfo.LocalDefinition).Members.GetMembersOfType(column.Type))
				{
					if (mb.Name == column.Name)
					{
						realColumn = (Declaration)mb;
						break;
					}
				}
			}
			ColumnInfo info = new ColumnInfo(column, realColumn, null);
			_addedColumns.Add(info);
			if (parentInfo != null)
				parentInfo.Children.Add(info);
			return info;
		}

		private void AddColumnToText(Declaration column, ICompletionTextGenerator textGenerator)
		{
			ColumnInfo parentInfo = AddOwner(column, textGenerator);
			AddColumn(column, parentInfo);
		}

		/// <summary>
		/// Matches the first entry by reference and detaches it from the owner holding it. An owner
		/// left with no children is removed, so it disappears from the owner list. Returns false if
		/// the column was never picked.
		/// </summary>
		private bool RemoveColumnFromText(Declaration column)
		{
			bool removed = false;
			int addedIndex = _addedColumns.FindIndex(itemInfo => itemInfo.ColumnDefinition == column);
			if (addedIndex >= 0)
			{
				ColumnInfo info = _addedColumns[addedIndex];
				_addedColumns.RemoveAt(addedIndex);
				for (int i = 0; i < _addedOwners.Count; i++)
				{
					List<ColumnInfo> children = _addedOwners[i].Children;
					int childIndex = children.IndexOf(info);
					if (childIndex >= 0)
					{
						children.RemoveAt(childIndex);
						if (children.Count == 0)
							_addedOwners.RemoveAt(i);
						break;
					}
				}
				removed = true;
			}
			return removed;
		}

		private void AppendPickedColumns(StringBuilder result, ICompletionTextGenerator textGenerator)
		{
			// Aliases are off for columns; a column's alias, if any, comes from its
			// LocalDefinition.
			GenerationSettings options = CreateGenerationSettings(false);
			for (int i = 0; i < _addedColumns.Count; i++)
			{
				CompletionResult newPart = textGenerator.Generate(_addedColumns[i].LocalDefinition, options);
				if (i > 0)
					result.Append(", ");
				result.Append(newPart.Text);
			}
		}

		private void AppendAddedOwners(StringBuilder result)
		{
			for (int i = 0; i < _addedOwners.Count; i++)
			{
				if (i > 0)
					result.Append(", ");
				result.Append(_addedOwners[i].Text);
			}
		}

		/// <summary>
		/// Passes the literal through the generator as a keyword item so it gets the same
		/// formatting as other keywords.
		/// </summary>
		private string SpecializeKeyword(string keyword, ICompletionTextGenerator textGenerator)
		{
			KeywordItem keywordItem = new KeywordItem(-1, keyword, default(TokenCategory));
			return textGenerator.Generate(keywordItem, null).Text;
		}

		private CompletionResult GenerateText(ICompletionTextGenerator textGenerator)
		{
			StringBuilder result = new StringBuilder();

			AppendPickedColumns(result, textGenerator);

			if (_addedOwners.Count > 0)
			{
				result.Append(SpecializeKeyword(" from ", textGenerator));
				AppendAddedOwners(result);
			}
			// The caret goes at the end of the generated text.
			return new CompletionResult(result.ToString(), result.Length);
		}

		private CompletionResult GenerateInsertStatement(ICompletionTextGenerator textGenerator)
		{
			StringBuilder result = new StringBuilder();
			int offset = 0;

			// With owner text T and columns a, b this builds "T (a, b) values ()" before keyword
			// formatting. Length-1 puts the caret inside the final parentheses.
			if (_addedOwners.Count > 0)
			{
				AppendAddedOwners(result);
				result.Append(" (");
				AppendPickedColumns(result, textGenerator);
				result.Append(SpecializeKeyword(") values ()", textGenerator));
				offset = result.Length - 1;
			}
			else
			{
				AppendPickedColumns(result, textGenerator);
				offset = result.Length;
			}

			return new CompletionResult(result.ToString(), offset);
		}

		private CompletionResult GenerateFinalText(ICompletionTextGenerator textGenerator)
		{
			// With nothing picked, the text the user typed as the filter is put back, with the
			// caret at its end. Outside a MemberListContext the code falls through and generates
			// from the empty lists.
			if (!IsItemsPicked)
			{
				MemberListContext mlContext = _entireContext.SyntaxContext as MemberListContext;
				if (mlContext != null)
					return new CompletionResult(mlContext.Filter, mlContext.Filter.Length);
			}
			if (!_isInsertStatement)
				return GenerateText(textGenerator);
			else
				return GenerateInsertStatement(textGenerator);
		}

		public CompletionResult PickColumn(Declaration column, ICompletionTextGenerator textGenerator)
		{
			AddColumnToText(column, textGenerator);
			return GenerateFinalText(textGenerator);
		}

		public CompletionResult UnpickColumn(Declaration column, ICompletionTextGenerator textGenerator)
		{
			// Returns null when the column was not picked, and no text is regenerated.
			if (!RemoveColumnFromText(column))
				return null;
			return GenerateFinalText(textGenerator);
		}

		public CompletionResult PickColumns(IList<Declaration> columns, ICompletionTextGenerator textGenerator)
		{
			CompletionResult result = null;
			// A null or empty list returns null without regenerating.
			if ((columns != null) && (columns.Count > 0))
			{
				for (int i = 0; i < columns.Count; i++)
					AddColumnToText(columns[i], textGenerator);
				result = GenerateFinalText(textGenerator);
			}
			return result;
		}

		public CompletionResult UnpickColumns(IList<Declaration> columns, ICompletionTextGenerator textGenerator)
		{
			CompletionResult result = null;
			if ((columns != null) && (columns.Count > 0))
			{
				// Columns that were not picked are skipped silently, and the text is still
				// regenerated.
				for (int i = 0; i < columns.Count; i++)
					RemoveColumnFromText(columns[i]);
				result = GenerateFinalText(textGenerator);
			}
			return result;
		}

		/// <summary>
		/// ColumnDefinition identifies the entry for lookups, and LocalDefinition is what gets
		/// generated. Text and Children are used only for owner entries.
		/// </summary>
		private class ColumnInfo
		{
			public readonly Declaration ColumnDefinition;
			public readonly Declaration LocalDefinition;
			public readonly string Text;
			public List<ColumnInfo> Children = new List<ColumnInfo>();

			public ColumnInfo(Declaration columnDefinition, Declaration localDefinition, string text)
				: base()
			{
				ColumnDefinition = columnDefinition;
				LocalDefinition = localDefinition;
				Text = text;
			}
		}
	}
}
