/*
 * Turns completion items into editor text: declarations get names that are quoted, case-formatted
 * and, for columns, qualified with as many owner parts as needed, plus an optional alias from the
 * AliasGenerator. Generate(ICompletionItem, ...) goes through GenerateDeclaration to
 * GenerateDeclarationInternal, which picks a branch by declaration type; most branches end in the
 * params overload of Generate, which validates each NamePart and joins them with the
 * nameConverter. GenerateSimpleName sets the isGenerateSimpleNameMode flag for one call, which
 * turns off quoting and column qualification.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;

#endregion

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class NameGenerator : NameGeneratorBase, ICompletionTextGenerator
    {
        /// <summary>
        /// Set only while GenerateSimpleName runs and cleared in its finally block; while set,
        /// GetValidateOptions returns NeedQuoteNobody and GetColumnRequiredParents keeps a single
        /// part.
        /// </summary>
        private bool isGenerateSimpleNameMode;
        /// <summary>
        /// Read once in the constructor from whether an IFeature named "IdentifierQuotation" is
        /// registered in the global ServiceManager container, not the injected one; it enables the
        /// always-quote and reserved-word checks in GetValidateOptions.
        /// </summary>
        private bool isAdvancedQuotingFeatureEnabled;
        private IIocContainer container;

        /// <summary>
        /// Exposed through the AliasGenerator property, which RoutineCallGenerator uses, so routine
        /// calls and plain declarations get their aliases from the same instance.
        /// </summary>
        protected AliasGenerator aliasGenerator;

        public NameGenerator(IIocContainer container)
            : base(container)
        {
            this.container = container;
            isAdvancedQuotingFeatureEnabled = ServiceManager.Container.IsRegistered<IFeature>("IdentifierQuotation");
            aliasGenerator = new AliasGenerator(container);
        }

        internal AliasGenerator AliasGenerator
        {
            get
            {
                return aliasGenerator;
            }
        }

        /// <summary>
        /// Returns default(T) when the settings carry no "CodeContext", so callers get false, null
        /// or zero instead of an exception.
        /// </summary>
        protected T GetContextProperty<T>(GenerationSettings settings, string propertyName)
        {
            ICodeContext context = settings.GetValueOrDefault<ICodeContext>("CodeContext");
            if (context == null)
            {
                return default(T);
            }
            return context.GetProperty<T>(propertyName);
        }

        /// <summary>
        /// A context that prohibits multi-part identifiers overrides the "FullName" setting; with
        /// no context, the setting alone decides and defaults to false.
        /// </summary>
        protected bool NeedFullName(GenerationSettings settings)
        {
            ICodeContext context = settings.GetValueOrDefault<ICodeContext>("CodeContext");
            if (context != null && context.GetProperty<bool>("MultiPartIdentifierProhibited"))
                return false;
            return settings.GetValueOrDefault<bool>("FullName");
        }

        /// <summary>
        /// Uses GetValue rather than GetValueOrDefault, so "DefaultOwners" is expected to be
        /// present here.
        /// </summary>
        protected string GetDefaultDatabase(GenerationSettings settings)
        {
            return settings.GetValue<IDefaultNameMap>("DefaultOwners")[DeclarationType.Database];
        }

        /// <summary>
        /// Default owners may be absent, since they are read with GetValueOrDefault; in that case
        /// null is passed on to the declaration's GetFullName.
        /// </summary>
        protected List<string> GetFullName(IDeclaration declaration, GenerationSettings settings)
        {
            IDefaultNameMap defaultNames = settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
            return declaration.GetFullName(defaultNames);
        }
        
        /// <summary>
        /// Same lookup as GetFullName, but pairs each part's name with its declaration type, so
        /// case formatting can later be chosen per part.
        /// </summary>
        protected List<NamePart> GetFullNameParts(IDeclaration declaration, GenerationSettings settings)
        {
            IDefaultNameMap defaultNames = settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
            return declaration.GetFullName(defaultNames, (n, t) => new NamePart { Name = n, Type = t });
        }

        /// <summary>
        /// The base rule quotes only names with non-ASCII characters; subclasses can override it
        /// per declaration.
        /// </summary>
        protected virtual ValidateOptions GetValidateOptionsByDeclaration(IDeclaration declaration)
        {
            return ValidateOptions.NeedQuoteNonAscii;
        }

        protected QuoteKind GetQuotesKind(GenerationSettings settings)
        {
            QuoteKind quotesKind = settings.GetValueOrDefault<QuoteKind>("QuotesKind");
            // Unknown falls back to Advanced, so Validate receives a concrete quote kind from this
            // method.
            if (quotesKind == QuoteKind.Unknown)
                quotesKind = QuoteKind.Advanced;
            return quotesKind;
        }

        /// <summary>
        /// Uses exact equality, not bit tests, so a type that combines one of these flags with
        /// other bits returns false.
        /// </summary>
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
        /// Overwrites each NamePart's Name in the passed array with its validated form before
        /// joining, so callers holding the array see the changed parts; a null array yields null.
        /// </summary>
        protected string Generate(GenerationSettings settings, ValidateOptions options, params NamePart[] nameParts)
        {
            if (nameParts == null)
            {
                return null;
            }
            for (int i = 0; i < nameParts.Length; i++)
            {
                // Quote options are computed per part from its raw name, so one reserved part can
                // be quoted while its neighbours stay bare.
                nameParts[i].Name = VerifyName(nameParts[i], GetValidateOptions(nameParts[i].Name, settings, options), GetQuotesKind(settings));
            }

            return nameConverter.Build(nameParts.Select(np => np.Name));
        }

        /// <summary>
        /// Case formatting applies only when the incoming name was not already quoted, which keeps
        /// quoted identifiers as written; the check looks at the input name, not the validated one.
        /// </summary>
        private string VerifyName(NamePart namePart, ValidateOptions options, QuoteKind quotesKind)
        {

            string name = nameConverter.Validate(namePart.Name, options, quotesKind);
            if (!nameConverter.IsQuoted(namePart.Name))
            {
                name = formatter.FormatWord(name, GetFormattingOption(namePart.Type));
            }
            return name;
        }

        /// <summary>
        /// Flags are tested in order and the first match wins, so a type carrying both Aliases and
        /// UserVariable bits is cased as an alias; anything else falls back to TextCase_Identifier.
        /// </summary>
        private string GetFormattingOption(BitSet type)
        {
            if ((type & DeclarationType.Aliases) != 0)
            {
                return "TextCase_Alias";
            }
            if ((type & DeclarationType.UserVariable) != 0)
            {
                return "TextCase_Variable";
            }
            if ((type & DeclarationType.SystemDataTypes) != 0)
            {
                return "TextCase_DataType";
            }
            if ((type & DeclarationType.BuiltInFunction) != 0)
            {
                return "TextCase_Builtin";
            }
            return "TextCase_Identifier";
        }

        /// <summary>
        /// Simple-name mode disables all quoting. Otherwise NeedQuoteReservedWords is added when
        /// "ForceQuote" is set, or, with the advanced quoting feature on, when options say to
        /// always quote or the name intersects reserved words; if none of these holds, the caller's
        /// defaults come back unchanged.
        /// </summary>
        protected ValidateOptions GetValidateOptions(string name, GenerationSettings settings, ValidateOptions defaultOptions)
        {
            if (isGenerateSimpleNameMode)
                return ValidateOptions.NeedQuoteNobody;

            bool forceQuote = settings.GetValueOrDefault<bool>("ForceQuote");

            if (isAdvancedQuotingFeatureEnabled && !forceQuote)
            {
                forceQuote |= options.QuoteIdentifiers == QuoteCondition.Allways || IntersectsWithReserved(name);
            }
            if (!forceQuote)
            {
                return defaultOptions;
            }
            return defaultOptions | ValidateOptions.NeedQuoteReservedWords;
        }


        /// <summary>
        /// The parent text comes from GenerateDeclaration, so it includes the parent's alias when
        /// "GenerateAlias" is set. The column is validated on its own with non-ASCII quoting, and
        /// the two are joined by the nameConverter.
        /// </summary>
        public string GenerateConditionColumn(IDeclaration parent, string columnName, GenerationSettings settings)
        {
            string parentName = GenerateDeclaration(parent, settings).Text;
            columnName = Generate(settings, ValidateOptions.NeedQuoteNonAscii, new NamePart { Name = columnName, Type = DeclarationType.Column });
            return nameConverter.Build(new[] { parentName, columnName });
        }

        private IDeclarationResolver GetDeclarationResolver(IZalbeLiaEnvironmentDescriptor environment)
        {
            return container.Resolve<IDeclarationResolver>(environment);
        }



        /// <summary>
        /// Null owners give an empty list; owners that are not CompositeDeclaration, or whose type
        /// has any ColumnPrefix bit, contribute nothing.
        /// </summary>
        private IList<IDeclaration> GetAllColumns(IList<IDeclaration> localOwners)
        {
            List<IDeclaration> result = new List<IDeclaration>();
            if (localOwners != null)
            {
                for (int i = 0; i < localOwners.Count; i++)
                {
                    CompositeDeclaration composite = localOwners[i] as CompositeDeclaration;
                    if (composite != null && (composite.Type & DeclarationType.ColumnPrefix) == DeclarationType.None)
                    {
                        result.AddRange(composite.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Marks where the upward walk in GetValidColumnParents stops; by default only an alias
        /// counts, so a column reached through an alias is qualified by the alias and not by its
        /// table.
        /// </summary>
        protected virtual bool IsValidColumnParent(IDeclaration declaration)
        {
            return declaration.Type == DeclarationType.Alias;
        }

        /// <summary>
        /// Walks from the column up through Parent for at most partsCount steps. It stops before a
        /// declaration whose type is not in avaliableTypes (None means no filter) and right after
        /// adding a valid column parent, then reverses the list so the outermost owner comes first.
        /// Example: partsCount 3 and a column whose parent is an alias yields [alias, column].
        /// </summary>
        private List<IDeclaration> GetValidColumnParents(IDeclaration column,BitSet avaliableTypes, int partsCount)
        {
            List<IDeclaration> parents = new List<IDeclaration>(partsCount);
            int i = 0;
            for (IDeclaration declaration = column; i < partsCount && declaration != null; ++i, declaration = declaration.Parent)
            {
                if (avaliableTypes != DeclarationType.None && !avaliableTypes.Contains(declaration.Type))
                {
                    break;
                }
                parents.Add(declaration);
                if (IsValidColumnParent(declaration))
                {
                    break;
                }
            }
            parents.Reverse();
            return parents;
        }

        /// <summary>
        /// Compares elements with string !=, which is ordinal and case-sensitive.
        /// </summary>
        private bool ListsEqual(IList<string> list1, IList<string> list2)
        {
            if (list1.Count != list2.Count)
                return false;
            for (int i = 0; i < list1.Count; ++i)
                if (list1[i] != list2[i])
                    return false;
            return true;
        }

        /// <summary>
        /// Counts the name parts needed to tell two declarations apart. It starts at 1 and, while
        /// the current names match case-insensitively, steps both up to their parents, adding 1
        /// unless the parents are the same object. Example: id in orders and ID in customers match,
        /// the parents differ so the count becomes 2, then orders and customers differ and it stops
        /// at 2. Identical references return 1.
        /// </summary>
        private int CompareNamesWithOwners(IDeclaration declaration1, IDeclaration declaration2)
        {
            int result = 1;
            if (declaration1 != declaration2)
            {
                while (declaration1 != null && declaration2 != null && String.Equals(declaration1.Name, declaration2.Name, StringComparison.OrdinalIgnoreCase))
                {
                    declaration1 = declaration1.Parent;
                    declaration2 = declaration2.Parent;
                    if (declaration1 == declaration2)
                    {
                        break;
                    }
                    result++;
                }
            }
            return result;
        }

        /// <summary>
        /// Starts at 1 and raises the count only for in-scope columns whose full name differs from
        /// the inserting column's, so the column itself and exact duplicates never force
        /// qualification.
        /// </summary>
        private int GetQualifiedPartsCount(IList<IDeclaration> columns, IDeclaration insertingColumn, GenerationSettings settings)
        {
            int partsCount = 1;
            IList<string> fullName = GetFullName(insertingColumn, settings);
            foreach (IDeclaration column in columns)
            {
                if (!ListsEqual(fullName, GetFullName(column, settings)))
                {
                    int nameParts = CompareNamesWithOwners(column, insertingColumn);
                    partsCount = Math.Max(partsCount, nameParts);
                }
            }
            return partsCount;
        }

        /// <summary>
        /// When alias qualification is enabled and the parent is an alias, the result is 2 and the
        /// other options are skipped. Otherwise QualifyColumnName gives 2 for
        /// QualificationType.None or defers to GetDatabasePartsCount; with neither option set, the
        /// result is 1.
        /// </summary>
        private int GetRequiredPartsCount(IDeclaration column)
        {
            int partsCount = 1;
            if (options.QualifyColumnNameWithAlias && column.Parent != null &&
                column.Parent.Type == DeclarationType.Alias)
                partsCount = 2;
            else
                if (options.QualifyColumnName)
                {
                    if (options.QualificationType == QualificationType.None)
                        partsCount = 2;
                    else
                        partsCount = GetDatabasePartsCount(column, options.QualificationType);
                }
            return partsCount;
        }

        /// <summary>
        /// Returns three parts for AppendDatabase and one for any other type; the parts actually
        /// produced are still capped by how far GetValidColumnParents can walk.
        /// </summary>
        protected virtual int GetDatabasePartsCount(IDeclaration column,QualificationType qualify)
        {
            if (qualify == QualificationType.AppendDatabase)
                return 3;
            return 1;
        }

        /// <summary>
        /// The part count is the larger of what disambiguation needs and what the options require,
        /// except in simple-name mode, where one part is kept; "AvaliableTypes" is read with
        /// GetValue, so it must be present.
        /// </summary>
        protected List<IDeclaration> GetColumnRequiredParents(IDeclaration column, GenerationSettings settings)
        {
            LocalOwners localOwners = settings.GetValueOrDefault<LocalOwners>("LocalOwners");
            BitSet avaliableTypes = settings.GetValue<BitSet>("AvaliableTypes");
            IList<IDeclaration> columns = GetAllColumns(localOwners != null ? localOwners.ScopeOwners : null);
            int partsCount = 1;
            if (!isGenerateSimpleNameMode)
            {
                int qualifiedPartsCount = GetQualifiedPartsCount(columns, column, settings);
                int requiredPartsCount = GetRequiredPartsCount(column);
                partsCount = Math.Max(qualifiedPartsCount, requiredPartsCount);
            }
            return GetValidColumnParents(column, avaliableTypes, partsCount);
        }

        /// <summary>
        /// Each parent is generated on its own with its declaration-specific validate options, so
        /// the returned parts already hold quoted, case-formatted text.
        /// </summary>
        private NamePart[] GetColumnNameParts(IDeclaration column, GenerationSettings settings)
        {
            List<IDeclaration> parents = GetColumnRequiredParents(column, settings);
            NamePart[] nameParts = new NamePart[parents.Count];
            int i = 0;
            foreach (IDeclaration declaration in parents)
            {
                nameParts[i++] = new NamePart
                    {
                        Name = Generate(settings, GetValidateOptionsByDeclaration(declaration), new NamePart(declaration)),
                        Type = declaration.Type
                    };
            }
            return nameParts;
        }

        /// <summary>
        /// The keyword is cased as a keyword and never quoted. When a full name is wanted and more
        /// than one part is found, the last part, the column itself, is dropped; the remaining,
        /// already validated prefix is rejoined with ValidateOptions.None before the keyword is
        /// appended.
        /// </summary>
        private string GenerateColumnKeyword(IDeclaration declaration, GenerationSettings settings)
        {
            string columnKeyword = formatter.FormatWord(declaration.Name, "TextCase_Keyword");
            if (NeedFullName(settings))
            {
                var nameParts = GetColumnNameParts(declaration, settings);
                if (nameParts.Length > 1)
                {
                    NamePart[] prefixPart = new NamePart[nameParts.Length - 1];
                    Array.Copy(nameParts, prefixPart, prefixPart.Length);
                    string columnPrefix = Generate(settings, ValidateOptions.None, prefixPart);
                    columnKeyword = nameConverter.Build(new[] { columnPrefix, columnKeyword });
                }
            }
            return columnKeyword;
        }


        /// <summary>
        /// Branches are tried in order. Built-in function types only get case, using the as-typed
        /// case when OnlyOriginalCase is set; data types, variables and parameters also only get
        /// case. Column keywords, and columns when full names are wanted, get qualified, and any
        /// other type without ClauseCompleteItem bits is validated as a single part.
        /// Clause-complete items keep their name unchanged.
        /// </summary>
        protected virtual string GenerateDeclarationInternal(IDeclaration declaration, GenerationSettings settings)
        {
            string name = declaration.Name;
            BitSet declarationType = declaration.Type;
            if (declarationType == DeclarationType.BuiltInFunction || 
                declarationType == DeclarationType.BuiltInTableFunction || 
                declarationType == DeclarationType.ChangeSourceFunction)
            {
                FunctionDeclaration funcDeclaration = declaration as FunctionDeclaration;
                TextCase textCase = funcDeclaration != null && funcDeclaration.OnlyOriginalCase ? TextCase.AsTypedFirstLetterAnyway : formatter.Options.GetValue<TextCase>("TextCase_Builtin");
                name = formatter.FormatWordCase(name, textCase);
            }
            else if ((declarationType & DeclarationType.SystemDataTypes) != 0)
            {
                name = formatter.FormatWord(name, "TextCase_DataType");
            }
            else if (IsVariableOrParameter(declarationType))
            {
                name = formatter.FormatWord(name, "TextCase_Variable");
            }
            else if (declarationType == DeclarationType.ColumnKeyword)
            {
                name = GenerateColumnKeyword(declaration, settings);
            }
            else if (declarationType == DeclarationType.Column && NeedFullName(settings))
            {
                name = Generate(settings, ValidateOptions.None, GetColumnNameParts(declaration, settings));
            }
            else if ((declarationType & DeclarationType.ClauseCompleteItem) == DeclarationType.None)
            {
                name = Generate(settings, GetValidateOptionsByDeclaration(declaration), new NamePart(declaration));
            }

            return name;
        }

        /// <summary>
        /// The dotted full name built here only feeds the trace output; the inserted text comes
        /// from GenerateDeclarationInternal.
        /// </summary>
        private AliasedResult GenerateDeclaration(IDeclaration declaration, GenerationSettings settings)
        {
            var sb = new StringBuilder();
            IList<string> fullName = GetFullName(declaration, settings);
            for (int i = 0; i < fullName.Count; i++)
            {
                if (i > 0)
                    sb.Append('.');
                sb.Append(fullName[i]);
            }

            Tracer.WriteLine("Generating declaration name");
            Tracer.WriteInfoLine("Declaration Name = '{0}', Full name = '{1}', Type = '{2}'", declaration.Name, sb.ToString(), DeclarationType.ToDbObjectConstant(declaration.Type));

            Tracer.WriteInfoLine("Formatter is {0} Options {1}", formatter == null ? "null" : "not null", (formatter == null ||(formatter.Options == null)) ? "null" : "not null");
            Tracer.WriteInfoLine("Name Converter is {0}", nameConverter == null ? "null" : "not null");
            Tracer.WriteInfoLine("Settings:\r\n {0}", settings);

            string name = GenerateDeclarationInternal(declaration, settings);

            string alias = string.Empty;
            string aliasOriginal = string.Empty;
            if (settings.GetValueOrDefault<bool>("GenerateAlias"))
            {
                AliasedResult aliasResult = (AliasedResult)aliasGenerator.Generate(declaration, settings);
                alias = aliasResult.Text;
                aliasOriginal = aliasResult.Alias;
            }
            Tracer.WriteInfoLine("Declaration name generated. Name = '{0}' Alias = '{1}'", name, alias);
            // An alias is appended after a single space, and the caret offset is the full length,
            // so the caret lands after the alias.
            string result = String.IsNullOrEmpty(alias) ? name : name + " " + alias;
            return new AliasedResult(result, aliasOriginal, result.Length);
        }

        public string GenerateKeyword(string keyword)
        {
            return formatter.FormatWord(keyword, "TextCase_Keyword");
        }

        #region ICompletionTextGenerator Members

        /// <summary>
        /// Declarations go through GenerateDeclaration, keywords are cased, and other items are
        /// inserted verbatim; for the last two cases the caret goes to the end of the text.
        /// </summary>
        public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
        {
            Declaration declaration = null;
            if ((declaration = item as Declaration) != null)
            {
                return GenerateDeclaration(declaration, settings);
            }
            string text = (item is KeywordItem) ? GenerateKeyword(item.Text) : item.Text;
            return new CompletionResult(text, text.Length);
        }

        /// <summary>
        /// Uses fresh settings with FullName false and no code context, so columns are not
        /// qualified and no alias is added; the finally block resets the mode even if generation
        /// throws.
        /// </summary>
        public string GenerateSimpleName(ICompletionItem item)
        {
            isGenerateSimpleNameMode = true;
            try
            {
                IDeclaration declaration = item as IDeclaration;
                if (declaration != null)
                {
                    GenerationSettings settings = new GenerationSettings();
                    settings["FullName"] = false;
                    return GenerateDeclarationInternal(declaration, settings);
                }
                return (item is KeywordItem) ? GenerateKeyword(item.Text) : item.Text;
            }
            finally
            {
                isGenerateSimpleNameMode = false;

            }
        }

        #endregion

        /// <summary>
        /// Name starts as the raw declaration name, and Generate overwrites it with the validated
        /// text.
        /// </summary>
        protected class NamePart
        {
            public NamePart()
            {
            }
            public NamePart(IDeclaration declaration)
            {
                Name = declaration.Name;
                Type = declaration.Type;
            }

            public string Name { get; set; }
            public BitSet Type { get; set; }
        }
    }
}
