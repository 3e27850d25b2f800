/*
 * Collects columns picked from a member list and turns them into statement text: a SELECT column
 * list, optionally followed by a generated FROM list, or an INSERT column list, optionally wrapped
 * with the target and a values clause. Each AddColumn first registers the column's parent as a new
 * owner when it is not already a local owner, then records the column, matched by name to the
 * owner's alias members when an alias was generated. Owner text is generated once, at
 * registration. Column text is generated only in GetStatementText, against local owners extended
 * by every registered owner's reference.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Utils;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Core.SyntaxContexts;
using Devart.SytaTor.Utils;
using Devart.Shell.Common;
using Devart.Shell.Common.Extensions;
using Devart.SytaTor;

namespace Devart.SytaTor.ZalbeLia.Core.Features.MemberList
{
	public class ColumnPickerModel
	{
		/// <summary>
		/// Pairs a picked declaration with what text is generated from. For an owner, Parent is the
		/// source declaration, Reference its alias (or the source itself when no alias was
		/// produced) and Text its generated name. For a column, Reference is the matching alias
		/// member or the column, and Text stays null. ReferenceList gathers the columns recorded
		/// under an owner.
		/// </summary>
		internal class ColumnDeclarationInfo
		{
			private IDeclaration parent;
			private IDeclaration reference;
			private string text;

			private readonly List<ColumnDeclarationInfo> referenceList = new List<ColumnDeclarationInfo>();

			public ColumnDeclarationInfo(IDeclaration parent, IDeclaration reference, string text)
			{
				Parent = parent;
				Reference = reference;
				Text = text;
			}

			public IDeclaration Parent
			{
				get { return parent; }
				private set { parent = value; }
			}

			public IDeclaration Reference
			{
				get { return reference; }
				private set { reference = value; }
			}

			public string Text
			{
				get { return text; }
				private set { text = value; }
			}

			public List<ColumnDeclarationInfo> ReferenceList
			{
				get { return referenceList; }
			}
		}

		private readonly ICompletionTextGenerator textGenerator;

		private readonly LocalOwners localOwners;

		private readonly IDefaultNameMap defaultOwners;
		/// <summary>
		/// Columns and owners keep the order they were picked in, which is the order they are
		/// written out.
		/// </summary>
		private readonly List<ColumnDeclarationInfo> addedColumns = new List<ColumnDeclarationInfo>();
		private readonly List<ColumnDeclarationInfo> addedOwners = new List<ColumnDeclarationInfo>();
		private readonly BitSet avaliableType;
		private readonly bool isInsert;
		private readonly bool isGeneratingFromEnabled;
		private readonly bool isValuesEnabled;
		private readonly IZalbeLiaEnvironmentDescriptor environment;
		public ColumnPickerModel(LocalOwners localOwners, ICompletionTextGenerator textGenerator,
			IDefaultNameMap defaultOwners, IZalbeLiaEnvironmentDescriptor environment, MemberListContextModel context)
		{
			this.defaultOwners = defaultOwners;
			this.textGenerator = textGenerator;

			isInsert = context.ContextProperties.GetFlag("IsInsertStatement");
			isGeneratingFromEnabled = context.ContextProperties.GetFlag("AllowGeneratingFromItems");
			// Values clause generation needs the AllowedSmartTag property to equal exactly 2.
			isValuesEnabled = context.ContextProperties.GetProperty<int>("AllowedSmartTag") == 2;

			this.localOwners = localOwners;
			avaliableType = context.AvailableContextTypes;
			this.environment = environment;
		}

		public bool IsItemsPicked
		{
			get { return addedColumns.Count > 0; }
		}

		public bool IsOwnersAppended
		{
			get { return addedOwners.Count > 0; }
		}

		/// <summary>
		/// The owner must be resolved before the column is recorded, because AddToList looks the
		/// column up among the owner's alias members.
		/// </summary>
		public void AddColumn(IDeclaration column)
		{
			AddToList(column, TryAddOwner(column, textGenerator));
		}

		public CompletionResult GetStatementText()
		{
			return isInsert ? FormatInsert() : FormatSelect();
		}

		private CompletionResult FormatSelect()
		{
			StringBuilder result = new StringBuilder();
			GenerateColumnList(result);
			if (isGeneratingFromEnabled && addedOwners.Count > 0)
			{
				// The keyword text comes from the text generator rather than being appended as the
				// literal.
				result.Append(GetText(" from "));
				GenerateOwnersList(result);
			}
			// The caret is placed at the end of the generated text.
			return new CompletionResult(result.ToString(), result.Length);
		}

		private CompletionResult FormatInsert()
		{
			StringBuilder result = new StringBuilder();
			int caretPosition;
			// Example with owner text "t" and columns a and b: the text is "t (a, b) values ()"
			// and the caret sits at Length - 1, inside the empty values parentheses. Without
			// owners or without the flag only "a, b" is produced, with the caret at its end.
			if (isValuesEnabled && addedOwners.Count > 0)
			{
				GenerateOwnersList(result);
				result.Append(" (");
				GenerateColumnList(result);
				result.Append(GetText(") values ()"));
				caretPosition = result.Length - 1;
			}
			else
			{
				GenerateColumnList(result);
				caretPosition = result.Length;
			}
			return new CompletionResult(result.ToString(), caretPosition);
		}

		/// <summary>
		/// Returns null when no local owners were supplied; otherwise clones them, so the caller's
		/// set is not changed, and adds each registered owner's reference at level 0, letting
		/// generated column names resolve against newly introduced aliases.
		/// </summary>
		private LocalOwners GetLocalOwners()
		{
			LocalOwners result = null;
			if (localOwners != null)
			{
				result = localOwners.Clone() as LocalOwners;
				for (int i = 0; (i < addedOwners.Count); i++)
				{
					result.Add(addedOwners[i].Reference, 0);
				}
			}
			return result;
		}

		/// <summary>
		/// A fresh snapshot of local owners is taken on each call, so the settings reflect the
		/// owners registered up to that moment.
		/// </summary>
		private GenerationSettings CreateSettings(bool alias)
		{
			return new GenerationSettings
			{
				["Environment"] = environment,
				["DefaultOwners"] = defaultOwners,
				["FullName"] = true,
				["GenerateAsClause"] = true,
				["GenerateAlias"] = alias,
				["LocalOwners"] = GetLocalOwners(),
				["AvaliableTypes"] = avaliableType | DeclarationType.Column | DeclarationType.ColumnKeyword
			};
		}

		/// <summary>
		/// A null or empty alias yields null, and the caller then uses the source declaration.
		/// Otherwise an Alias declaration referring to the source is built, and a composite source
		/// has its members cloned into it, grouped by type, so columns can be found under the
		/// alias.
		/// </summary>
		private Declaration GetAlias(string alias, IDeclaration reference)
		{
			if (string.IsNullOrEmpty(alias))
			{
				return null;
			}
			ReferenceDeclaration result = new ReferenceDeclaration(reference, alias, DeclarationType.Alias, null,
				reference.Location, true);

			CompositeDeclaration compositeReference = reference as CompositeDeclaration;
			if (compositeReference != null)
			{
				foreach (var pair in compositeReference.Members.GroupByType())
				{
					result.Members.Add(pair.Item1, pair.Item2.Select(d => (IDeclaration)d.Clone()));
				}
			}
			return result;
		}

		private ColumnDeclarationInfo TryAddOwner(IDeclaration column, ICompletionTextGenerator generator)
		{
			// Owners are tracked only for INSERT or when FROM generation is allowed; otherwise
			// columns are recorded without an owner.
			if (!isInsert && !isGeneratingFromEnabled)
			{
				return null;
			}
			IDeclaration parent = column.Parent;
			ColumnDeclarationInfo result = null;
			// A parent already among the local owners is not added, and picked owners are matched
			// by reference equality on Parent, so picking two columns of one table yields one
			// owner.
			if ((parent != null) && (localOwners == null || !localOwners.Contains(parent)))
			{
				result = addedOwners.Find(info => info.Parent == parent);
				if (result == null)
				{
					// Aliases are requested only for SELECT; for INSERT the owner is generated
					// without one.
					CompletionResult str = generator.Generate(parent as ICompletionItem, CreateSettings(!isInsert));
					IDeclaration alias = GetAlias((str as AliasedResult)?.Alias, parent);
					result = new ColumnDeclarationInfo(parent, alias ?? parent, str.Text);
					addedOwners.Add(result);
				}
			}
			return result;
		}

		private ColumnDeclarationInfo AddToList(IDeclaration column, ColumnDeclarationInfo owner)
		{
			IDeclaration real = column;
			// When the owner carries an alias, the column is swapped for the alias member of the
			// same type and exactly equal name; if none matches, the original column is kept.
			if (owner != null && owner.Reference != owner.Parent)
			{
				foreach (var member in ((ICompositeDeclaration)owner.Reference).Members
				                       .GetMembersOfType(column.Type)
					)
				{
					if (member.Name == column.Name)
					{
						real = member;
						break;
					}
				}
			}
			var result = new ColumnDeclarationInfo(column, real, null);
			addedColumns.Add(result);
			owner?.ReferenceList.Add(result);
			return result;
		}

		private void GenerateColumnList(StringBuilder result)
		{
			GenerationSettings settings = CreateSettings(false);
			for (int i = 0; i < addedColumns.Count; i++)
			{
				// Columns whose reference parent is an unnamed reference declaration are generated
				// without a full name; all others get one.
				settings["FullName"] = !(addedColumns[i].Reference.Parent is ReferenceDeclaration
				                         && ((ReferenceDeclaration)addedColumns[i].Reference.Parent).IsUnnamed
					);
				var col = textGenerator.Generate(addedColumns[i].Reference as ICompletionItem, settings);
				if (i > 0)
				{
					result.Append(", ");
				}
				result.Append(col.Text);
			}
		}

		private void GenerateOwnersList(StringBuilder result)
		{
			for (int i = 0; i < addedOwners.Count; i++)
			{
				if (i > 0)
				{
					result.Append(", ");
				}
				result.Append(addedOwners[i].Text);
			}
		}

		/// <summary>
		/// Wraps the text in a keyword item, generates it with no settings and returns only the
		/// resulting text.
		/// </summary>
		private string GetText(string team)
		{
			return textGenerator.Generate(new KeywordItem(-1, team, TokenCategory.Default), null).Text;
		}
	}
}
