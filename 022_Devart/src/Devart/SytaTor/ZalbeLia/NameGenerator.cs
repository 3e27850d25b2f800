/*
 * Turns completion items into the text inserted into the editor. Declarations get names that are
 * case-formatted, validated and quoted as needed, optionally qualified with parent names, and
 * followed by an alias; keywords get keyword case; other items pass through unchanged. Generate
 * sends declarations to GenerateDeclarationResult, which calls GenerateDeclarationInternal to
 * choose a formatting path by declaration type and then calls the alias generator when
 * GenerateAlias is set. Column qualification walks up the parent chain to a depth set by ambiguity
 * with scope owners and by the qualification options. GenerateSimpleName sets a shared flag for
 * the duration of its call, which turns off forced quoting and extra qualification depth in the
 * helpers it reaches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators;

namespace Devart.SytaTor.ZalbeLia
{
	public class NameGenerator : NameGeneratorBase, ICompletionTextGenerator
	{
		/// <summary>
		/// True only while GenerateSimpleName runs. It makes GetValidateOptions return Default and
		/// keeps column qualification depth at 1.
		/// </summary>
		private bool generatingSimpleName;
		/// <summary>
		/// Read once in the constructor from the IdentifierQuotation feature. When true, a name may
		/// be force-quoted because of the QuoteIdentifiers option or a clash with reserved words.
		/// </summary>
		private bool reservedWordsEnablef;
		private IIocContainer container;

		protected AliasGenerator aliasGenerator;

		internal ICompletionTextGenerator AliasGenerator
		{
			get
			{
				return aliasGenerator;
			}
		}

		public NameGenerator(IIocContainer container) : base(container)
		{
			this.container = container;
			reservedWordsEnablef = ServiceManager.Features.IsAvailable("IdentifierQuotation");
			aliasGenerator = new AliasGenerator(container);
		}

		#region Protected

		/// <summary>
		/// Returns default(T) when the settings carry no CodeContext, so callers get false, null or
		/// zero instead of a property lookup.
		/// </summary>
		protected T GetContextProperty<T>(GenerationSettings settings, string propertyName)
		{
			var codeContext = settings.GetValueOrDefault<ICodeContext>("CodeContext");
			if (codeContext == null)
				return default(T);
			return codeContext.GetProperty<T>(propertyName);
		}

		/// <summary>
		/// A code context flagging MultiPartIdentifierProhibited overrides FullName. Otherwise the
		/// FullName setting decides, and it counts as false when absent.
		/// </summary>
		protected bool NeedFullName(GenerationSettings settings)
		{
			var codeContext = settings.GetValueOrDefault<ICodeContext>("CodeContext");
			if (codeContext != null && codeContext.GetProperty<bool>("MultiPartIdentifierProhibited"))
				return false;
			return settings.GetValueOrDefault<bool>("FullName");
		}

		/// <summary>
		/// Expects DefaultOwners in the settings; it is read with GetValue and used without a null
		/// check, unlike the GetValueOrDefault lookups below.
		/// </summary>
		protected string GetDefaultDatabase(GenerationSettings settings)
		{
			var map = settings.GetValue<IDefaultNameMap>("DefaultOwners");
			return map.GetCurrentOwner(DeclarationType.Database);
		}

		protected List<string> GetFullName(IDeclaration declaration, GenerationSettings settings)
		{
			var map = settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
			return declaration.GetFullName(map);
		}

		/// <summary>
		/// Same owner lookup as GetFullName, but each part keeps its declaration type next to its
		/// name, for type-dependent formatting.
		/// </summary>
		protected List<NamePart> GetFullNameParts(IDeclaration declaration, GenerationSettings settings)
		{
			var map = settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
			return declaration.GetFullName(map, (n, t) => new NamePart() { Name = n, Type = t });
		}

		protected virtual ValidateOptions GetValidateOptionsByDeclaration(IDeclaration declaration)
		{
			return ValidateOptions.ProhibitedForceQuote;
		}

		/// <summary>
		/// Inherit becomes Default, so Inherit is never passed on to the name converter.
		/// </summary>
		protected QuoteKind GetQuotesKind(GenerationSettings settings)
		{
			var quotesKind = settings.GetValueOrDefault<QuoteKind>("QuotesKind");
			if (quotesKind == QuoteKind.Inherit)
				return QuoteKind.Default;
			return quotesKind;
		}

		protected bool IsVariableOrParameter(BitSet type)
		{
			return type == DeclarationType.Variable ||
				   type == DeclarationType.CursorVariable ||
				   type == DeclarationType.Parameter ||
				   type == DeclarationType.CursorParameter ||
				   type == DeclarationType.SystemVariablesModifier ||
				   type == DeclarationType.SystemVariable ||
				   type == DeclarationType.Exception;
		}

		/// <summary>
		/// Overwrites each Name in the caller's array with its validated, formatted form and then
		/// joins the parts with the name converter. Quoting is decided per part from that part's
		/// own name and the shared defaultOptions. A null array gives null.
		/// </summary>
		protected string Generate(GenerationSettings settings, ValidateOptions options, params NamePart[] nameParts)
		{
			if (nameParts == null)
				return null;

			for (var i = 0; i < nameParts.Length; i++)
			{
				nameParts[i].Name = GenerateSinglePart(nameParts[i], GetValidateOptions(nameParts[i].Name, settings, options), GetQuotesKind(settings));
			}

			return nameConverter.Build(nameParts.Select(np => np.Name));
		}

		private string GenerateSinglePart(NamePart part, ValidateOptions validateOptions, QuoteKind quotesKind)
		{
			string validatedName = nameConverter.Validate(part.Name, validateOptions, quotesKind);

			// The check looks at the input name rather than the validated one, so a name that only
			// Validate quoted is still case-formatted, while input that is already quoted keeps
			// its case.
			if (!nameConverter.IsQuoted(part.Name))
				validatedName = formatter.FormatWord(validatedName, GetFormatterWordStyle(part.Type));

			return validatedName;
		}

		/// <summary>
		/// Flags are tested in order, so a type with several bits set takes the first match:
		/// Aliases, UserVariable, system data types, built-in functions. Anything else gets
		/// identifier case.
		/// </summary>
		private string GetFormatterWordStyle(BitSet bitSet)
		{
			if ((bitSet & DeclarationType.Aliases) != 0)
				return "TextCase_Alias";
			else if ((bitSet & DeclarationType.UserVariable) != 0)
				return "TextCase_Variable";
			else if ((bitSet & DeclarationType.SystemDataTypes) != 0)
				return "TextCase_DataType";
			else if ((bitSet & DeclarationType.BuiltInFunction) != 0)
				return "TextCase_Builtin";

			return "TextCase_Identifier";

		}

		protected ValidateOptions GetValidateOptions(string name, GenerationSettings settings, ValidateOptions defaultOptions)
		{
			// Simple-name mode ignores defaultOptions altogether and returns Default.
			if (generatingSimpleName) return ValidateOptions.Default;

			// ForceQuote from the settings wins outright. Otherwise, with the quotation feature
			// on, an Allways quote setting or a reserved-word clash forces quoting; either way
			// ForceQuote is added to defaultOptions.
			var forceQuote = settings.GetValueOrDefault<bool>("ForceQuote");
			if (reservedWordsEnablef && !forceQuote)
			{
				forceQuote |= (options.QuoteIdentifiers == QuoteCondition.Allways) || IntersectsWithReserved(name);
			}

			if (!forceQuote)
				return defaultOptions;

			return defaultOptions | ValidateOptions.ForceQuote;
		}

		/// <summary>
		/// The parent text comes from the full declaration pipeline, so it includes an alias when
		/// GenerateAlias is set. The column name is validated as a Column part and joined after
		/// that text.
		/// </summary>
		public string GenerateConditionColumn(IDeclaration parent, string columnName, GenerationSettings settings)
		{
			var parentResult = GenerateDeclarationResult(parent, settings);
			
			columnName = Generate(settings, ValidateOptions.ProhibitedForceQuote, new NamePart { Name = columnName, Type = DeclarationType.Column });

			return nameConverter.Build(parentResult.Text, columnName);
		}

		private IDeclarationResolver GetDeclarationResolver(IZalbeLiaEnvironmentDescriptor descriptor)
		{
			return container.Resolve<IDeclarationResolver>(descriptor);
		}

		/// <summary>
		/// Gathers table-source members of composite scope owners that are not column prefixes.
		/// Other owners are skipped, and null input gives an empty list.
		/// </summary>
		private IList<IDeclaration> ExtractCompositeTrueMemebers(IList<IDeclaration> scopeOwners)
		{
			var result = new List<IDeclaration>();
			if (scopeOwners == null)
				return result;

			for (int i = 0; i < scopeOwners.Count; i++)
			{
				var composite = scopeOwners[i] as CompositeDeclaration;
				if (composite != null && (composite.Type & DeclarationType.ColumnPrefix) == DeclarationType.None)
				{
					result.AddRange(composite.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
				}
			}
			return result;
		}

		protected virtual bool IsValidColumnParent(IDeclaration declaration)
		{
			return declaration.Type == DeclarationType.Alias;
		}

		/// <summary>
		/// Climbs from the declaration through its parents, collecting at most dividerDepth items.
		/// It stops at a type outside acceptableParents (None accepts any type) and stops after
		/// adding a valid column parent such as an alias. The list is reversed so the outermost
		/// name comes first: depth 2 from column id under table t gives [t, id]. If the declaration
		/// itself fails the mask, the list is empty.
		/// </summary>
		private List<IDeclaration> GetParentsByMask(IDeclaration declaration, BitSet acceptableParents, int dividerDepth)
		{
			var chain = new List<IDeclaration>(dividerDepth);

			var i = 0;
			var current = declaration;
			while (i < dividerDepth && current != null)
			{
				if (acceptableParents != DeclarationType.None && !acceptableParents.Contains(current.Type))
					break;

				chain.Add(current);
				i++;

				if (IsValidColumnParent(current))
					break;

				current = current.Parent;
			}
			chain.Reverse();

			return chain;
		}

		/// <summary>
		/// Chains match only if they have the same length and equal parts under ordinal,
		/// case-sensitive comparison.
		/// </summary>
		private bool IsChainEqual(IList<string> parentLeft, IList<string> parentRight)
		{
			if (parentLeft.Count != parentRight.Count)
				return false;

			for (var i = 0; i < parentLeft.Count; i++)
			{
				if (parentLeft[i] != parentRight[i])
					return false;
			}

			return true;
		}

		/// <summary>
		/// Counts the trailing name parts needed to tell member and column apart. It climbs both
		/// chains while the names match case-insensitively and stops at a shared ancestor. For
		/// t1.id against t2.id, the ids match and the count becomes 2; then t1 and t2 differ and
		/// the loop ends, giving 2. The same reference gives 1.
		/// </summary>
		private int CalculateColumnParentCount(IDeclaration member, IDeclaration column)
		{
			var result = 1;
			if (!ReferenceEquals(member, column))
			{
				while (member != null && column != null && StringComparer.OrdinalIgnoreCase.Equals(member.Name, column.Name))
				{
					member = member.Parent;
					column = column.Parent;
					if (ReferenceEquals(member, column))
						break;
					result++;
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the maximum over scope members whose full names differ from the column's. A member
		/// with an identical chain is treated as the column itself and does not raise the count.
		/// </summary>
		private int CalculateColumnParentCount(IList<IDeclaration> ambiguousMembers, IDeclaration column, GenerationSettings settings)
		{
			var result = 1;
			var columnFullName = GetFullName(column, settings);
			foreach (var member in ambiguousMembers)
			{
				var memberFullName = GetFullName(member, settings);
				var chainEquals = IsChainEqual(columnFullName, memberFullName);
				if (!chainEquals)
				{
					var memberParentCount = CalculateColumnParentCount(member, column);
					result = Math.Max(result, memberParentCount);
				}
			}
			return result;
		}

		/// <summary>
		/// Alias qualification wins when the column's parent is an alias, giving 2 parts. Otherwise
		/// column qualification gives 2 for AppendTable or the database count for other types. With
		/// neither option, 1.
		/// </summary>
		private int CalculateQualificationParentCount(IDeclaration column)
		{
			var result = 1;
			if (options.QualifyColumnNameWithAlias && column.Parent != null && column.Parent.Type == DeclarationType.Alias)
			{
				result = 2;
			}
			else if (options.QualifyColumnName)
			{
				if (options.QualificationType == QualificationType.AppendTable)
					result = 2;
				else
					result = GetDatabasePartsCount(column, options.QualificationType);
			}
			return result;
		}

		/// <summary>
		/// Base rule: 3 parts for AppendDatabase and 1 otherwise. Overrides may count differently.
		/// </summary>
		protected virtual int GetDatabasePartsCount(IDeclaration column, QualificationType qualify)
		{
			if (qualify != QualificationType.AppendDatabase)
				return 1;
			return 3;
		}

		/// <summary>
		/// The depth is the larger of what disambiguation and the qualification options need.
		/// Simple-name mode keeps it at 1, which yields just the column. AvaliableTypes is read
		/// with GetValue, so the settings are expected to contain it.
		/// </summary>
		protected List<IDeclaration> GetColumnRequiredParents(IDeclaration column, GenerationSettings settings)
		{
			var owners = settings.GetValueOrDefault<LocalOwners>("LocalOwners");
			BitSet acceptableParents = settings.GetValue<BitSet>("AvaliableTypes");
			
			var scopeOwners = ExtractCompositeTrueMemebers(owners != null ? owners.ScopeOwners : null);

			var dividerDepth = 1;
			if (!generatingSimpleName)
			{
				var ambiguousParentCount = CalculateColumnParentCount(scopeOwners, column, settings);
				var qualificationParentCount = CalculateQualificationParentCount(column);

				dividerDepth = Math.Max(ambiguousParentCount, qualificationParentCount);
			}

			return GetParentsByMask(column, acceptableParents, dividerDepth);
		}

		/// <summary>
		/// Each chain entry, including the column itself as the last one, is generated as its own
		/// part with that declaration's validation options, and keeps its type.
		/// </summary>
		private NamePart[] GetColumnRequiredNameParts(IDeclaration column, GenerationSettings settings)
		{
			var parents = GetColumnRequiredParents(column, settings);

			var result = new NamePart[parents.Count];
			var endex = 0;
			foreach (var parent in parents)
			{
				result[endex++] = new NamePart()
				{
					Name = Generate(settings, GetValidateOptionsByDeclaration(parent), new NamePart(parent)),
					Type = parent.Type
				};
			}

			return result;
		}

		/// <summary>
		/// Keyword columns always get keyword case. When a full name is wanted, the last part (the
		/// column itself) is dropped and the remaining parents are joined in front; parts [t, col]
		/// give t joined with the keyword-cased name.
		/// </summary>
		private string GenerateKeywordColumn(IDeclaration declaration, GenerationSettings settings)
		{
			string name = formatter.FormatWord(declaration.Name, "TextCase_Keyword");

			if (NeedFullName(settings))
			{
				NamePart[] nameParts = GetColumnRequiredNameParts(declaration, settings);

				if (nameParts.Length > 1)
				{
					var copy = new NamePart[nameParts.Length - 1];
					Array.Copy(nameParts, copy, copy.Length);
					string parentNames = Generate(settings, ValidateOptions.Default, copy);

					name = nameConverter.Build(parentNames, name);
				}
			}
			return name;
		}

		/// <summary>
		/// Chooses the formatting path by exact type. Built-ins use built-in case unless the
		/// function keeps its original case; data types, variables and parameters use their own
		/// case styles; columns are qualified only when a full name is needed. Other items are
		/// validated unless they are flagged as clause-completion items, which keep their raw name.
		/// </summary>
		protected virtual string GenerateDeclarationInternal(IDeclaration declaration, GenerationSettings settings)
		{
			string name = declaration.Name;
			BitSet type = declaration.Type;
			if (type == DeclarationType.BuiltInFunction ||
				type == DeclarationType.BuiltInTableFunction ||
				type == DeclarationType.SpatialReferenceSystem ||
				type == DeclarationType.ChangeSourceFunction)
			{
				var function = declaration as FunctionDeclaration;
				TextCase textCase = function != null && function.OnlyOriginalCase ? TextCase.Leave : formatter.Options.GetValue<TextCase>("TextCase_Builtin");
				name = formatter.FormatWordCase(name, textCase);
			}
			else if ((type & DeclarationType.SystemDataTypes) != 0)
			{
				name = formatter.FormatWord(name, "TextCase_DataType");
			}
			else if (IsVariableOrParameter(type))
			{
				name = formatter.FormatWord(name, "TextCase_Variable");
			}
			else if (type == DeclarationType.ColumnKeyword)
			{
				name = GenerateKeywordColumn(declaration, settings);
			}
			else if (type == DeclarationType.Column && NeedFullName(settings))
			{
				name = Generate(settings, ValidateOptions.Default, GetColumnRequiredNameParts(declaration, settings));
			}
			else if ((type & DeclarationType.ClauseCompleteItem) == DeclarationType.None)
			{
				name = Generate(settings, GetValidateOptionsByDeclaration(declaration), new NamePart(declaration));
			}
			return name;
		}

		/// <summary>
		/// The dotted full name is built only for trace output. The returned text is the generated
		/// name, plus a space and the alias text when there is one, and the caret is placed at its
		/// end.
		/// </summary>
		private AliasedResult GenerateDeclarationResult(IDeclaration declaration, GenerationSettings settings)
		{
			var completeFullName = new StringBuilder();
			var fullname = GetFullName(declaration, settings);
			for (var i = 0; i < fullname.Count; i++)
			{
				if (i > 0)
					completeFullName.Append('.');
				completeFullName.Append(fullname[i]);
			}

			Tracer.WriteLine("Generating declaration name");
			Tracer.WriteInfoLine(
				"Declaration Name = '{0}', Full name = '{1}', Type = '{2}'",
				declaration.Name, completeFullName.ToString(),
				DeclarationType.ToDbObjectConstant(declaration.Type)
				);
			Tracer.WriteInfoLine("Formatter is {0} Options {1}", formatter == null ? "null" : "not null", formatter == null || formatter.Options == null ? "null" : "not null");
			Tracer.WriteInfoLine("Name Converter is {0}", nameConverter == null ? "null" : "not null");
			Tracer.WriteInfoLine("Settings:\r\n {0}", settings);

			// Generate name
			string name = GenerateDeclarationInternal(declaration, settings);

			//Generate alias
			string alias = string.Empty;
			string aliasName = string.Empty;
			// The alias generator receives the same settings. Its Alias value is kept apart from
			// the alias text appended to the name.
			if (settings.GetValueOrDefault<bool>("GenerateAlias"))
			{
				var aliasResult = (AliasedResult)aliasGenerator.Generate((ICompletionItem)declaration, settings);
				alias = aliasResult.Alias;
				aliasName = aliasResult.Text;
			}

			Tracer.WriteInfoLine("Declaration name generated. Name = '{0}' Alias = '{1}'", name, aliasName);

			//result
			string text = string.IsNullOrEmpty(aliasName) ? name : name + " " + aliasName;

			return new AliasedResult(text, alias, text.Length);
		}

		#endregion Protected

		public string GenerateKeyword(string keyword)
		{
			return formatter.FormatWord(keyword, "TextCase_Keyword");
		}

		/// <summary>
		/// Declarations go through the full pipeline and keyword items get keyword case. Any other
		/// item returns its text unchanged, with the caret at the end.
		/// </summary>
		public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
		{
			var declaration = item as Declaration;
			if (declaration != null)
			{
				return GenerateDeclarationResult(declaration, settings);
			}

			string text = item is KeywordItem ? GenerateKeyword(item.Text) : item.Text;
			return new CompletionResult(text, text.Length);
		}

		public string GenerateSimpleName(ICompletionItem item)
		{
			// The finally block clears the flag even if generation throws, so later calls are not
			// left in simple-name mode.
			generatingSimpleName = true;
			try
			{
				var declaration = item as IDeclaration;

				if (declaration != null)
				{
					// Only FullName=false is set, so no code context, owners or alias affect the
					// simple name.
					var settings = new GenerationSettings();
					settings["FullName"] = false;
					return GenerateDeclarationInternal(declaration, settings);
				}

				return item is KeywordItem ? GenerateKeyword(item.Text) : item.Text;
			}
			finally
			{
				generatingSimpleName = false;
			}
		}
	}
}
