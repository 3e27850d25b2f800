/*
 * Turns completion items and declarations into the text to insert. GenerateDeclarationInternal
 * picks casing or quoting by declaration type. For columns it works out how many parent qualifiers
 * to emit, using the local scope owners and the qualification options. The protected Generate
 * overloads quote each name part and join the parts through the name converter; when QuoteFullName
 * is set they quote the joined name as a whole. GenerateDeclaration can append an alias from the
 * AliasGenerator. The instance field getOriginalName is set only while GenerateSimpleName runs,
 * and any generation on the same instance during that window sees it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
	public class NameGenerator : NameGeneratorBase, ICompletionTextGenerator
	{
		/// <summary>
		/// Read once at construction. When false, GetValidateOptions adds forced quoting only
		/// through the ForceQuote setting, never through the QuoteIdentifiers option or a keyword
		/// clash.
		/// </summary>
		private readonly bool identifierQuotationSupport;
		/// <summary>
		/// While true, GetValidateOptions returns None and GetColumnRequiredParents asks for a
		/// single part, so names come out bare and unqualified.
		/// </summary>
		private bool getOriginalName;

		protected readonly AliasGenerator aliasGenerator;

		public NameGenerator(IIocContainer container)
			: base(container)
		{
			identifierQuotationSupport = ServiceManager.Features.IsAvailable("IdentifierQuotation");
			aliasGenerator = new AliasGenerator(container);
		}

		internal AliasGenerator CurrentAliasGenerator => aliasGenerator;

		/// <summary>
		/// Reads a boolean from the CodeContext property set whatever the type argument is. A
		/// missing context or property value gives false.
		/// </summary>
		protected bool GetContextProperty<T>(GenerationSettings settings, string propName)
		{
			return settings.GetValueOrDefault<ContextProperties>("CodeContext")?.GetProperty<bool>(propName) ?? false;
		}

		/// <summary>
		/// True only when FullName is set and the context does not forbid multi-part identifiers. A
		/// missing context counts as not forbidding them.
		/// </summary>
		protected bool NeedFullName(GenerationSettings settings)
		{
			return !(settings.GetValueOrDefault<ContextProperties>("CodeContext")?.GetProperty<bool>("MultiPartIdentifierProhibited") ?? false)
				&& settings.GetValueOrDefault<bool>("FullName");
		}

		protected string GetDefaultDatabase(GenerationSettings settings)
		{
			return settings.GetValue<IDefaultNameMap>("DefaultOwners").GetCurrentOwner(DeclarationType.Database);
		}

		protected List<string> GetFullName(IDeclaration declaration, GenerationSettings settings)
		{
			IDefaultNameMap map = settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
			return declaration.GetFullName(map);
		}

		/// <summary>
		/// Like GetFullName, but pairs each name with its declaration type so that LocalQuote can
		/// choose the casing for each part.
		/// </summary>
		protected List<NamePart> GetFullNameParts(IDeclaration declaration, GenerationSettings settings)
		{
			IDefaultNameMap map = settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
			return declaration.GetFullName(map,
				(n, t) =>
				new NamePart
				{
					Name = n,
					Type = t
				});
		}

		/// <summary>
		/// Declarations without a CompletionAlias get QuoteDigitStart, so only names starting with
		/// a digit are quoted. Brackets are allowed for aliases, cut-from-end locations or
		/// declarations carrying a script moniker or text span, unless they are already marked
		/// quoted.
		/// </summary>
		protected virtual ValidateOptions GetValidateOptionsByDeclaration(IDeclaration declaration)
		{
			ValidateOptions options = declaration.CompletionAlias == null ? ValidateOptions.QuoteDigitStart : ValidateOptions.Quote;
			if (IsSafeForAutoQuoting(declaration) && !IsQuoted(declaration))
			{
				options |= ValidateOptions.AllowBrackets;
			}

			return options;
		}

		private static bool IsSafeForAutoQuoting(IDeclaration a)
		{
			return a.Type == DeclarationType.Alias
				|| (a.Location?.Type.IsOneOf(LocationType.NOCutFromEnd, LocationType.CutFromEnd) ?? false) || HasToken(a);
		}

		private static bool HasToken(IDeclaration a)
		{
			return a.Properties != null && (a.Properties.IsPropertySupported("ScriptMoniker") || a.Properties.IsPropertySupported("TextSpan"));
		}

		private static bool IsQuoted(IDeclaration a)
		{
			return a.Properties != null && a.Properties.IsPropertySupported("IsQuoted") && a.Properties.GetProperty<bool>("IsQuoted");
		}

		protected QuoteKind GetQuotesKind(GenerationSettings settings)
		{
			// Unknown, also the result when the setting is absent, falls back to double quotes.
			var quotesKind = settings.GetValueOrDefault<QuoteKind>("QuotesKind");
			return quotesKind == QuoteKind.Unknown ? QuoteKind.Double : quotesKind;
		}

		/// <summary>
		/// Compares by equality, so a type value holding any extra bits besides one of these types
		/// does not match.
		/// </summary>
		protected bool IsVariableOrParameter(BitSet type)
		{
			return type == DeclarationType.Variable
				|| type == DeclarationType.CursorVariable
				|| type == DeclarationType.Parameter
				|| type == DeclarationType.CursorParameter
				|| type == DeclarationType.SystemVariablesModifier
				|| type == DeclarationType.SystemVariable
				|| type == DeclarationType.Exception;
		}

		protected string Generate(GenerationSettings settings, ValidateOptions options, params NamePart[] nameParts)
		{
			return Generate(settings, options, (IEnumerable<NamePart>) nameParts);
		}

		/// <summary>
		/// A null sequence gives null. Environment and server information may be missing, in which
		/// case a null server info reaches the converter.
		/// </summary>
		protected string Generate(GenerationSettings settings, ValidateOptions options, IEnumerable<NamePart> nameParts)
		{
			if (nameParts == null)
			{
				return null;
			}

			IZalbeLiaEnvironmentDescriptor completeEnvironment = settings.GetValue<IZalbeLiaEnvironmentDescriptor>("Environment");
			IServerInformation serverInfo = completeEnvironment?.ConnectionSupport?.ServerInformation;
			// In this mode the joined name is validated once, and no per-part case formatting is
			// applied.
			if (settings.GetValue<bool>("QuoteFullName"))
			{
				string name = nameConverter.Build(nameParts.Select(np => np.Name).ToArray());
				return nameConverter.Validate(name, GetValidateOptions(name, settings, options), GetQuotesKind(settings), serverInfo);
			}
			var result = nameParts.Select(np => LocalQuote(np, GetValidateOptions(np.Name, settings, options), GetQuotesKind(settings), serverInfo)).ToArray();
			return nameConverter.Build(result);
		}

		/// <summary>
		/// Quotes one part and then applies case formatting only when the incoming name was not
		/// already quoted, so a quoted identifier keeps its spelling.
		/// </summary>
		string LocalQuote(NamePart np, ValidateOptions validateOptions, QuoteKind quoteKind, IServerInformation serverInfo) {
			var result = nameConverter.ValidatePureName(np.Name, validateOptions, quoteKind, serverInfo);
			
			if (!nameConverter.IsQuoted(np.Name))
			{
				result = formatter.FormatWord(result, GetTextCase(np.Type));
			}

			return result;
		}

		/// <summary>
		/// The bits are checked in priority order: alias, then user variable, data type, built-in,
		/// else identifier. For example, a type with both Aliases and UserVariable bits yields
		/// TextCase_Alias. A null type gives a null option name.
		/// </summary>
		private string GetTextCase(BitSet type)
		{
			if (type != null)
			{
				return (type & DeclarationType.Aliases) != 0 ? "TextCase_Alias" :
						((type & DeclarationType.UserVariable) != 0 ? "TextCase_Variable" :
						((type & DeclarationType.SystemDataTypes) != 0 ? "TextCase_DataType" :
						((type & DeclarationType.BuiltInFunction) != 0 ? "TextCase_Builtin" : "TextCase_Identifier")));
			}

			return null;
		}

		protected ValidateOptions GetValidateOptions(string name, GenerationSettings settings, ValidateOptions defaultOptions)
		{
			// Returns None rather than the defaults, dropping even the caller's quoting options.
			if (getOriginalName)
			{
				return ValidateOptions.None;
			}

			var forceQuote = settings.GetValueOrDefault<bool>("ForceQuote");
			if (identifierQuotationSupport && !forceQuote)
			{
				forceQuote |= options.QuoteIdentifiers == QuoteCondition.Allways || IntersectsWithKeyword(name);
			}

			return forceQuote
				? defaultOptions | ValidateOptions.ForceQuote
				: defaultOptions;
		}

		/// <summary>
		/// The table text comes from GenerateDeclaration, so it includes an alias when
		/// GenerateAlias is set. The column is quoted with QuoteDigitStart, and the two are then
		/// joined.
		/// </summary>
		public (string tablename, string column, string text) GenerateConditionColumn(IDeclaration parent, string columnName, GenerationSettings settings)
		{
			string tableName = GenerateDeclaration(parent, settings).Text;
			columnName = Generate(settings, ValidateOptions.QuoteDigitStart, new NamePart
			{
				Name = columnName,
				Type = DeclarationType.Column
			});
			return (tableName, columnName, nameConverter.Build(tableName, columnName));
		}

		/// <summary>
		/// Despite its name, this keeps the input order. It collects the table-source members of
		/// each composite owner whose type has no ColumnPrefix bit and skips other owners. A null
		/// input gives an empty list.
		/// </summary>
		private IList<IDeclaration> SortOwners(IEnumerable<IDeclaration> ownerums)
		{
			List<IDeclaration> result = new List<IDeclaration>();
			if (ownerums != null)
			{
				foreach (IDeclaration declaration in ownerums)
				{
					ICompositeDeclaration component = declaration as ICompositeDeclaration;
					if (component != null && (component.Type & DeclarationType.ColumnPrefix) == DeclarationType.None)
					{
						result.AddRange(component.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
					}
				}
			}

			return result;
		}

		protected virtual bool IsValidColumnParent(IDeclaration declaration)
		{
			return declaration.Type == DeclarationType.Alias;
		}

		/// <summary>
		/// Walks from the column up through its parents, taking at most requiredParentCount
		/// declarations. It stops at a type not in types, unless types is None, or right after
		/// taking the first valid column parent. Reversing the list puts the outermost part first.
		/// For example, if the count is 3 and the column's parent is an alias, the result is
		/// [alias, column].
		/// </summary>
		private List<IDeclaration> GetRequiredParents(IDeclaration column, BitSet types, int requiredParentCount)
		{
			var partDeclarations = new List<IDeclaration>(requiredParentCount);

			int counter = 0;
			for (IDeclaration p = column; counter < requiredParentCount && p != null; counter++, p = p.Parent)
			{
				if (types != DeclarationType.None && !types.Contains(p.Type))
				{
					break;
				}

				partDeclarations.Add(p);
				if (IsValidColumnParent(p))
				{
					break;
				}
			}

			partDeclarations.Reverse();

			return partDeclarations;
		}

		/// <summary>
		/// Compares element by element with ordinal, case-sensitive string equality.
		/// </summary>
		private bool IsAddressMatched(IList<string> definedAddress, IList<string> declAddress)
		{
			if (definedAddress.Count != declAddress.Count)
			{
				return false;
			}

			for (int i = 0; i < definedAddress.Count; ++i)
			{
				if (definedAddress[i] != declAddress[i])
				{
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Counts the levels, starting at the two declarations, whose names match
		/// case-insensitively before the paths differ or meet a shared ancestor. For example, the
		/// owner's Id under Orders against the column Id under Customers gives: Id matches, step up
		/// to Orders and Customers, counter 2, the names differ, so 2 is returned. The same
		/// declaration, or different leaf names, give 1.
		/// </summary>
		private int ResolveNameConflict(IDeclaration findingCol, IDeclaration conflictCol)
		{
			int counter = 1;
			if (findingCol != conflictCol)
			{
				while (findingCol != null && conflictCol != null && string.Equals(findingCol.Name,
					conflictCol.Name, StringComparison.OrdinalIgnoreCase))
				{
					findingCol = findingCol.Parent;
					conflictCol = conflictCol.Parent;
					if (findingCol == conflictCol)
					{
						break;
					}

					++counter;
				}
			}

			return counter;
		}
		
		/// <summary>
		/// Owners whose full name equals the column's, or whose parent is a SelectListAlias, are
		/// skipped. The result is the deepest conflict found and is never below 1.
		/// </summary>
		private int FindMaxAddressDepth(IList<IDeclaration> owners, IDeclaration column, GenerationSettings settings)
		{
			int maxResult = 1;
			IList<string> colAddress = GetFullName(column, settings);
			
			//for finding max deviation
			foreach (IDeclaration owner in owners)
			{
				if (owner.Parent?.Type == DeclarationType.SelectListAlias || IsAddressMatched(colAddress, GetFullName(owner, settings)))
				{
					continue;
				}

				int parents = ResolveNameConflict(owner, column);
				maxResult = Math.Max(maxResult, parents);
			}

			return maxResult;
		}

		/// <summary>
		/// Checked in order: the OmitParentInGeneration property gives 1. An alias parent gives 2
		/// only when QualifyColumnNameWithAlias is on, otherwise 1. QualifyColumnName off gives 1.
		/// NoQualify gives 2. Anything else is decided by GetDatabasePartsCount.
		/// </summary>
		private int GetRequiredParentsCount(IDeclaration column)
		{
			if (column?.Properties != null &&
			    column.Properties.IsPropertySupported("OmitParentInGeneration") &&
			    column.Properties.GetProperty<bool>("OmitParentInGeneration"))
			{
				return 1;
			}

			if (column.Parent != null && column.Parent.Type == DeclarationType.Alias)
			{
				if (!options.QualifyColumnNameWithAlias)
				{
					return 1;
				}

				return 2;
			}

			if (!options.QualifyColumnName)
			{
				return 1;
			}

			return options.QualificationType == QualificationType.NoQualify ? 2 : GetDatabasePartsCount(column, options.QualificationType);
		}

		/// <summary>
		/// AppendDatabase asks for three parts and every other qualification for one. Subclasses
		/// may override this.
		/// </summary>
		protected virtual int GetDatabasePartsCount(IDeclaration column, QualificationType qualify)
		{
			return qualify == QualificationType.AppendDatabase ? 3 : 1;
		}

		protected List<IDeclaration> GetColumnRequiredParents(IDeclaration column, GenerationSettings settings)
		{
			LocalOwners owners = settings.GetValueOrDefault<LocalOwners>("LocalOwners");
			BitSet avaliableTypes = settings.GetValue<BitSet>("AvaliableTypes");
			var orderedOwners = SortOwners(owners?.ScopeOwners);

			int requiredParentCount = 1;
			if (!getOriginalName)
			{
				// The larger of the conflict depth and the option-driven count wins, so the
				// options can add qualifiers but never remove ones needed to tell same-named
				// columns apart.
				requiredParentCount = Math.Max(FindMaxAddressDepth(orderedOwners, column, settings), GetRequiredParentsCount(column));
			}

			return GetRequiredParents(column, avaliableTypes, requiredParentCount);
		}

		/// <summary>
		/// Each part is generated separately, with options from its own declaration, so qualifiers
		/// and the column are each quoted and cased on their own terms. The order is outermost
		/// first.
		/// </summary>
		private NamePart[] GetFullQuotedName(IDeclaration column, GenerationSettings settings)
		{
			var requiredParents = GetColumnRequiredParents(column, settings);
			var names = new NamePart[requiredParents.Count];
			int i = 0;
			foreach (IDeclaration parent in requiredParents)
			{
				names[i++] = new NamePart { Name = Generate(settings, GetValidateOptionsByDeclaration(parent), new NamePart(parent)), Type = parent.Type };
			}

			return names;
		}

		/// <summary>
		/// When a qualified name has more than one part, only the last part is replaced with the
		/// keyword-cased text, and the qualifiers stay as generated.
		/// </summary>
		private string GenerateColumnKeyword(IDeclaration declaration, GenerationSettings settings)
		{
			string keywordText = formatter.FormatWord(declaration.Name, "TextCase_Keyword");
			if (NeedFullName(settings))
			{
				var name = GetFullQuotedName(declaration, settings);
				if (name.Length > 1)
				{
					name[name.Length - 1].Name = keywordText;
					keywordText = nameConverter.Build(name.Select(e => e.Name).ToArray());
				}
			}

			return keywordText;
		}

		protected virtual string GenerateDeclarationInternal(IDeclaration declaration, GenerationSettings settings)
		{
			var name = declaration.Name;
			BitSet declType = declaration.Type;
			// The order of the branches matters. Built-in kinds are tested by equality first, then
			// the data type bits, variables, column keywords and columns, and a type matching
			// several keeps the first branch.
			if (declType == DeclarationType.BuiltInFunction ||
				declType == DeclarationType.BuiltInTableFunction ||
				declType == DeclarationType.SpatialReferenceSystem ||
				declType == DeclarationType.ChangeSourceFunction)
			{
				TextCase textCase;
				var funcDecl = declaration as FunctionDeclaration;
				// Functions flagged OnlyOriginalCase ignore the built-in casing option.
				if (funcDecl != null && funcDecl.OnlyOriginalCase)
				{
					textCase = TextCase.Original;
				}
				else
				{
					textCase = formatter.Options.GetValue<TextCase>("TextCase_Builtin");
				}
				name = formatter.FormatWordCase(name, textCase);
			}
			else if ((declType & DeclarationType.SystemDataTypes) != 0)
			{
				name = formatter.FormatWord(name, "TextCase_DataType");
			}
			else if (IsVariableOrParameter(declType))
			{
				name = formatter.FormatWord(name, "TextCase_Variable");
			}
			else if (declType == DeclarationType.ColumnKeyword)
			{
				name = GenerateColumnKeyword(declaration, settings);
			}
			else if (declType == DeclarationType.Column)
			{
				var columnRef = declaration as IDeclarationReference;
				// A column reference that is not Unresolved and has ReferenceNames is rebuilt from
				// those names, with existing quotes preserved. Otherwise a qualified name is built
				// when NeedFullName holds, else a single quoted part.
				name = columnRef is {State: var state and not ReferenceState.Unresolved}
					&& columnRef.ReferenceNames != null ? Generate(settings, ValidateOptions.QuoteDigitStart | ValidateOptions.PreserveQuoted,
						columnRef.ReferenceNames.Select(n => new NamePart
						{
							Name = n
						})) :
					(NeedFullName(settings) ? nameConverter.Build(GetFullQuotedName(declaration, settings).Select(np => np.Name).ToArray()) : Generate(settings, GetValidateOptionsByDeclaration(declaration), new NamePart(declaration)));
			}
			else if (declType != DeclarationType.ColumnPrefix && (declType & DeclarationType.ClauseCompleteItem) == DeclarationType.None)
			{
				name = Generate(settings, GetValidateOptionsByDeclaration(declaration), new NamePart(declaration));
			}

			return name;
		}

		public AliasedResult GenerateDeclaration(IDeclaration declaration, GenerationSettings settings)
		{
			string name;
			// NonFormatting items keep their raw name, Verbatim items go through ValidateString,
			// and all others are generated by type.
			if (declaration is ICompletionItem item)
			{
				name = item.Options.HasFlag(CompletionTextOptions.NonFormatting) ? declaration.Name :
					item.Options.HasFlag(CompletionTextOptions.Verbatim) ? nameConverter.ValidateString(declaration.Name):
					GenerateDeclarationInternal(declaration, settings);
			}
			else
			{
				name = GenerateDeclarationInternal(declaration, settings);
			}

			string alias = string.Empty;
			string insertedAlias = string.Empty;
			if (settings.GetValueOrDefault<bool>("GenerateAlias"))
			{
				// When GenerateAlias is set, the declaration must also be an ICompletionItem,
				// because it is cast directly.
				AliasedResult generateAlias = (AliasedResult)aliasGenerator.Generate((ICompletionItem)declaration, settings);
				alias = generateAlias.Text;
				insertedAlias = generateAlias.Alias;
			}

			Tracer.WriteInfoLine("Declaration name generated. Name = '{0}' Alias = '{1}'", name, alias);
			// For example, name dbo.Orders with alias o gives "dbo.Orders o" and a caret offset of
			// 12, the end of the text.
			string text = string.IsNullOrEmpty(alias) ? name : name + " " + alias;
			return new AliasedResult(text, insertedAlias, text.Length);
		}

		/// <summary>The alias generator the names are made with.</summary>
		public AliasGenerator GetAliasGenerator() => aliasGenerator;

		public string GenerateKeyword(string keyword)
		{
			return formatter.FormatWord(keyword, "TextCase_Keyword");
		}

		public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
		{
			if (item is IDeclaration declaration)
			{
				return GenerateDeclaration(declaration, settings);
			}

			var keywordItem = item as KeywordItem;
			// Plain items keep their text, as do keyword items with token number 18 and no
			// category. Other keywords get keyword casing.
			string name = keywordItem == null || keywordItem.Token == 18 && keywordItem.Category == TokenCategory.None ?
				item.Text : GenerateKeyword(item.Text);
			
			return new CompletionResult(name, name.Length);
		}

		
		/// <summary>
		/// The flag turns off quoting and column qualification for this call, and FullName is
		/// false. The finally block clears the flag even when generation throws.
		/// </summary>
		public string GenerateSimpleName(ICompletionItem item)
		{
			getOriginalName = true;
			try
			{
				if (item is IDeclaration declaration)
				{
					var settings = new GenerationSettings { ["FullName"] = false };
					return GenerateDeclarationInternal(declaration, settings);
				}

				return item is KeywordItem ? GenerateKeyword(item.Text) : item.Text;
			}
			finally
			{
				getOriginalName = false;
			}
		}
	}
}
