/*
 * Turns completion items into the text to insert. Generate(ICompletionItem, ...) sends concrete
 * declarations to GenerateDeclaration, cases keyword items as keywords, and returns other items'
 * text unchanged. GenerateDeclarationInternal picks casing and quoting by declaration type.
 * Columns can be qualified with parent names: GetColumnRequiredParents sets a part count from name
 * clashes among local owners' columns and from the qualification options, then walks up the parent
 * chain. Each name part is validated or quoted by nameConverter and cased by formatter. The
 * generateSimpleName flag is set only while GenerateSimpleName runs, and it turns off forced
 * quoting and column qualification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell.Common;
using Devart.Shell.Resources;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia
{
    public abstract class NameGenerator : NameGeneratorBase, ICompletionTextGenerator
    {
        /// <summary>
        /// True only inside GenerateSimpleName. While it is set, GetValidateOptions returns None
        /// and GetColumnRequiredParents uses a single part.
        /// </summary>
        private bool generateSimpleName;
        private IIocContainer container;
        /// <summary>
        /// Built in the constructor from the same container. GenerateDeclaration uses it only when
        /// the "GenerateAlias" setting is true.
        /// </summary>
        protected AliasGenerator aliasGenerator;

        public NameGenerator(IIocContainer container)
            : base(container)
        {
            this.container = container;
            aliasGenerator = new AliasGenerator(container);
        }

        internal AliasGenerator GetAliasGenerator()
        {
            return aliasGenerator;
        }

        /// <summary>
        /// Reads the named property from the "CodeContext" object in the settings, and returns
        /// default(T) when the settings hold no context.
        /// </summary>
        protected T GetContextProperty<T>(GenerationSettings settings, string propertyName)
        {
            ICodeContext context = settings.GetValueOrDefault<ICodeContext>("CodeContext");
            if (context == null)
                return default(T);
            return context.GetProperty<T>(propertyName);
        }

        /// <summary>
        /// A context with MultiPartIdentifierProhibited set always wins and gives false. Otherwise
        /// the "FullName" setting decides.
        /// </summary>
        protected bool NeedFullName(GenerationSettings settings)
        {
            ICodeContext context = settings.GetValueOrDefault<ICodeContext>("CodeContext");
            if (context != null && context.GetProperty<bool>("MultiPartIdentifierProhibited"))
                return false;

            return settings.GetValueOrDefault<bool>("FullName");
        }

        protected List<string> GetFullName(
            IDeclaration declaration,
            GenerationSettings settings)
        {
            IDefaultNameMap names =
                settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
            return declaration.GetFullName(names);
        }

        /// <summary>
        /// The factory lambda builds one NamePart per component of the full name, so each part
        /// keeps its own declaration type for casing later.
        /// </summary>
        protected List<NamePart> GetFullNameParts(IDeclaration declaration, GenerationSettings settings)
        {
            IDefaultNameMap names =
                settings.GetValueOrDefault<IDefaultNameMap>("DefaultOwners");
            return declaration.GetFullName<NamePart>(names, (n, t) => new NamePart { Name = n, Type = t });
        }

        /// <summary>
        /// Overridable hook. The base class applies only user-defined rules, whatever the
        /// declaration is.
        /// </summary>
        protected virtual ValidateOptions GetValidateOptionsByDeclaration(IDeclaration declaration)
        {
            return ValidateOptions.OnlyUserDefinedRules;
        }

        /// <summary>
        /// QuoteKind.Default is mapped to DoubleQuotes, so callers never receive Default.
        /// </summary>
        protected QuoteKind GetQuotesKind(GenerationSettings settings)
        {
            QuoteKind quotesKind = settings.GetValueOrDefault<QuoteKind>("QuotesKind");
            if (quotesKind == QuoteKind.Default)
                return QuoteKind.DoubleQuotes;
            return quotesKind;
        }

        /// <summary>
        /// Compares the whole BitSet for equality rather than testing mask bits, so a type that
        /// combines one of these bits with others does not match.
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

        /// <summary>
        /// Writes the validated, cased name back into each passed NamePart, so the caller's array
        /// is changed in place. The parts are then joined by nameConverter.Build. A null array
        /// gives null.
        /// </summary>
        protected string Generate(GenerationSettings settings, ValidateOptions options, params NamePart[] nameParts)
        {
            if (nameParts == null)
                return null;

            for (int i = 0; i < nameParts.Length; i++)
            {
                // Quoting is decided per part, because GetValidateOptions checks each name against
                // reserved words on its own.
                nameParts[i].Name =
                    ValidateAndFormatNamePart(nameParts[i], GetValidateOptions(nameParts[i].Name, settings, options), GetQuotesKind(settings));
            }

            return nameConverter.Build(nameParts.Select(n => n.Name));
        }

        private string ValidateAndFormatNamePart(NamePart namePart, ValidateOptions validateOptions, QuoteKind quoteKind)
        {
            // Validation, and any quoting it adds, runs first. Word casing is applied only when
            // the incoming name was not already quoted, so a quoted identifier keeps its exact
            // case.
            string result = nameConverter.Validate(namePart.Name, validateOptions, quoteKind);
            if (!nameConverter.IsQuoted(namePart.Name))
                result = formatter.FormatWord(result, GetTypeCase(namePart.Type));
            return result;
        }

        /// <summary>
        /// The masks are tested in a fixed order and the first hit wins. For example, a type with
        /// both an Aliases bit and a UserVariable bit gets the alias case. A type that matches none
        /// of them falls back to the identifier case.
        /// </summary>
        private string GetTypeCase(BitSet type)
        {
            if ((type & DeclarationType.Aliases) != 0)
                return "TextCase_Alias";

            if ((type & DeclarationType.UserVariable) != 0)
                return "TextCase_Variable";

            if ((type & DeclarationType.SystemDataTypes) != 0)
                return "TextCase_DataType";

            if ((type & DeclarationType.BuiltInFunction) != 0)
                return "TextCase_Builtin";

            return "TextCase_Identifier";
        }

        /// <summary>
        /// Gets validation options by the input string and the environment options.
        /// </summary>
        /// <param name="name">Identifier to which validation options to determine.</param>
        /// <param name="settings">Generation settings.</param>
        /// <param name="defaultOptions">Options returned when quoting is not forced.</param>
        /// <returns>How identifiers should be validated.</returns>
        protected ValidateOptions GetValidateOptions(string name, GenerationSettings settings, ValidateOptions defaultOptions)
        {
            // Simple names are never quoted and ignore the default options.
            if (generateSimpleName)
                return ValidateOptions.None;

            bool forceQuote = settings.GetValueOrDefault<bool>("ForceQuote");

            // Quoting is forced by the "ForceQuote" setting, by QuoteIdentifiers being Allways, or
            // by the name intersecting a reserved word. Any one of these adds ForceQuoting on top
            // of the default options.
            if (!forceQuote)
                forceQuote |=
                    (options.QuoteIdentifiers == QuoteCondition.Allways) ||
                    IntersectsWithReserved(name);

            if (!forceQuote)
                return defaultOptions;

            return defaultOptions | ValidateOptions.ForceQuoting;
        }

        public string GenerateConditionColumn(IDeclaration parent, string columnName, GenerationSettings settings)
        {
            // The parent goes through the full declaration path, so its text also carries an alias
            // when "GenerateAlias" is set.
            string parentName = GenerateDeclaration(parent, settings).Text;
            columnName = Generate(settings, ValidateOptions.OnlyUserDefinedRules,
                new NamePart { Name = columnName, Type = DeclarationType.Column }
            );
            return nameConverter.Build(parentName, columnName);
        }

        #region Generate declaration name

        private IDeclarationResolver GetDeclarationResolver(IZalbeLiaEnvironmentDescriptor environment)
        {
            return container.Resolve<IDeclarationResolver>(environment);
        }

        /// <summary>
        /// Collects the table-source members of every local owner that is a CompositeDeclaration
        /// without the ColumnPrefix bit. Other owners are skipped, and a null list gives an empty
        /// result.
        /// </summary>
        private IList<IDeclaration> GetLocalOwners(IList<IDeclaration> localOwners)
        {
            List<IDeclaration> result = new List<IDeclaration>();

            if (localOwners != null)
            {
                for (int i = 0; i < localOwners.Count; i++)
                {
                    CompositeDeclaration localOwnerDeclaration = localOwners[i] as CompositeDeclaration;
                    if (localOwnerDeclaration != null && (localOwnerDeclaration.Type & DeclarationType.ColumnPrefix) == DeclarationType.None)
                    {
                        result.AddRange(localOwnerDeclaration.Members.GetMembersByMask(DeclarationType.TableSourceMembers));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Walks from the column up through its parents and collects at most
        /// partCountForUnresolvedDeclaration entries. The walk stops early at a type outside
        /// availableParts, unless availableParts is None, which means no restriction. It also stops
        /// after adding an Alias. The list is reversed so the outermost part comes first. For
        /// example, a count of 2 for column c in table t gives [t, c].
        /// </summary>
        private List<IDeclaration> GetNonLocalParents(IDeclaration column, BitSet availableParts, int partCountForUnresolvedDeclaration)
        {
            List<IDeclaration> result = new List<IDeclaration>(partCountForUnresolvedDeclaration);

            int i = 0;
            IDeclaration parent = column;

            while (i < partCountForUnresolvedDeclaration && parent != null)
            {
                if (availableParts != DeclarationType.None && !availableParts.Contains(parent.Type))
                    break;

                result.Add(parent);
                if (parent.Type == DeclarationType.Alias)
                    break;

                i++;
                parent = parent.Parent;
            }

            result.Reverse();
            return result;
        }

        /// <summary>
        /// Element-by-element, case-sensitive comparison. Lists of different lengths never match.
        /// </summary>
        private bool SameDeclarationsName(IList<string> list1, IList<string> list2)
        {
            if (list1.Count != list2.Count)
                return false;

            for (int i = 0; i < list1.Count; i++)
            {
                if (list1[i] != list2[i])
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Counts how many levels, starting from the two declarations themselves, have names that
        /// match ignoring case. The walk stops without counting when both sides reach the same
        /// parent object. For columns s1.t.id and s2.t.id: id matches and the count becomes 2, t
        /// matches and it becomes 3, then s1 and s2 differ, so the result is 3. Two different
        /// columns with the same name in the same table give 1, and the same object gives 1.
        /// </summary>
        private int CompareDeclarations(IDeclaration declaration, IDeclaration other)
        {
            int numberOfEqualsAncestors = 1;
            if (declaration != other)
            {
                while (declaration != null && other != null
                    && string.Equals(declaration.Name, other.Name, StringComparison.OrdinalIgnoreCase))
                {
                    declaration = declaration.Parent;
                    other = other.Parent;
                    if (declaration == other)
                        break;
                    numberOfEqualsAncestors++;
                }
            }
            return numberOfEqualsAncestors;
        }

        /// <summary>
        /// Takes the largest clash depth against every local-owner column whose full name differs
        /// from this column's. Columns with an identical full name, such as the column itself, are
        /// skipped. The result is at least 1.
        /// </summary>
        private int GetPartCount(IList<IDeclaration> columns, IDeclaration column, GenerationSettings settings)
        {
            int result = 1;
            IList<string> columnFullName = GetFullName(column, settings);
            foreach (IDeclaration nonQualifiedColumn in columns)
            {
                IList<string> nonQualifiedColumnFullName = GetFullName(nonQualifiedColumn, settings);

                if (SameDeclarationsName(columnFullName, nonQualifiedColumnFullName))
                    continue;

                int numberElles = CompareDeclarations(nonQualifiedColumn, column);
                result = Math.Max(result, numberElles);
            }

            return result;
        }

        private int GetPartCountByOptions(IDeclaration column)
        {
            int partCountByOption = 1;

            // Alias qualification gives 2 parts when the direct parent is an Alias. Otherwise
            // QualifyColumnName gives 2 for AppendSchema, or the count from GetDatabasePartsCount
            // for any other qualification type.
            if (options.QualifyColumnNameWithAlias && column.Parent != null && column.Parent.Type == DeclarationType.Alias)
                partCountByOption = 2;
            else if (options.QualifyColumnName)
            {
                if (options.QualificationType == QualificationType.AppendSchema)
                    partCountByOption = 2;
                else
                    partCountByOption = GetDatabasePartsCount(column, options.QualificationType);
            }
            
            return partCountByOption;
        }

        /// <summary>
        /// Overridable. The base returns 3 for AppendDatabase and 1 for everything else.
        /// </summary>
        protected virtual int GetDatabasePartsCount(IDeclaration column, QualificationType qualify)
        {
            return qualify == QualificationType.AppendDatabase ? 3 : 1;
        }

        protected List<IDeclaration> GetColumnRequiredParents(IDeclaration column, GenerationSettings settings)
        {
            LocalOwners localOwners = settings.GetValueOrDefault<LocalOwners>("LocalOwners");
            BitSet availableTypes = settings.GetValue<BitSet>("AvaliableTypes");

            IList<IDeclaration> localOwnersColumns = GetLocalOwners(localOwners != null ? localOwners.ScopeOwners : null);

            int partCount = 1;
            if (!generateSimpleName)
            {
                int numberOfPartsForUnqualifiedColumn = GetPartCount(localOwnersColumns, column, settings);
                int partCountByOption = GetPartCountByOptions(column);
                // The column uses the larger of the clash-based count and the option-based count.
                // Both are skipped for simple names, which keep a single part.
                partCount = Math.Max(numberOfPartsForUnqualifiedColumn, partCountByOption);
            }

            return GetNonLocalParents(column, availableTypes, partCount);
        }


        /// <summary>
        /// Each required parent is generated as a separate one-part name with its own validate
        /// options. The resulting names are already formatted when the array is returned.
        /// </summary>
        private NamePart[] GetColumnNameParts(IDeclaration column, GenerationSettings settings)
        {
            List<IDeclaration> requiredParents = GetColumnRequiredParents(column, settings);
            NamePart[] result = new NamePart[requiredParents.Count];

            int i = 0;
            foreach (IDeclaration parent in requiredParents)
            {
                result[i++] = new NamePart
                {
                    Name = Generate(settings, GetValidateOptionsByDeclaration(parent), new NamePart(parent)),
                    Type = parent.Type
                };

            }

            return result;
        }

        private string GenerateColumnKeywordName(IDeclaration column, GenerationSettings settings)
        {
            // The keyword is always cased as a keyword. Only the qualifying prefix goes through
            // name generation.
            string keyword = formatter.FormatWord(column.Name, "TextCase_Keyword");
            if (NeedFullName(settings))
            {
                NamePart[] nameParts = GetColumnNameParts(column, settings);

                // The last part is the column itself, and it is dropped. The keyword takes its
                // place after the parent parts. For example, parts [t, c] give "t.KEYWORD", while
                // a single part leaves the keyword alone.
                if (nameParts.Length > 1)
                {
                    NamePart[] names = new NamePart[nameParts.Length - 1];
                    Array.Copy(nameParts, names, names.Length);

                    string declarationName = Generate(settings, ValidateOptions.None, names);

                    keyword = nameConverter.Build(declarationName, keyword);
                }
            }

            return keyword;
        }

        /// <summary>
        /// The branch order matters. Built-in functions, data types, variables, column keywords and
        /// full-name columns are tested first. Any other declaration without a ClauseCompleteItem
        /// bit, including a column when no full name is needed, is validated as one part.
        /// ClauseCompleteItem declarations keep their raw name.
        /// </summary>
        protected virtual string GenerateDeclarationInternal(IDeclaration declaration, GenerationSettings settings)
        {
            string declarationName = declaration.Name;
            BitSet declarationType = declaration.Type;
            if (declarationType == DeclarationType.BuiltInFunction
                    || declarationType == DeclarationType.BuiltInTableFunction
                    || declarationType == DeclarationType.ChangeSourceFunction)
            {
                FunctionDeclaration function = declaration as FunctionDeclaration;
                // OnlyOriginalCase on a FunctionDeclaration overrides the configured built-in
                // case. Other kinds of declaration always use the configured case.
                TextCase builtInTextCase = function != null && function.OnlyOriginalCase
                    ? TextCase.Original : formatter.Options.GetValue<TextCase>("TextCase_Builtin");
                declarationName = formatter.FormatWordCase(declarationName, builtInTextCase);
            }
            else if ((declarationType & DeclarationType.SystemDataTypes) != 0)
            {
                declarationName = formatter.FormatWord(declarationName, "TextCase_DataType");
            }
            else if (IsVariableOrParameter(declarationType))
            {
                declarationName = formatter.FormatWord(declarationName, "TextCase_Variable");
            }
            else if (declarationType == DeclarationType.ColumnKeyword)
            {
                declarationName = GenerateColumnKeywordName(declaration, settings);
            }
            else if (declarationType == DeclarationType.Column && NeedFullName(settings))
            {
                declarationName = Generate(settings, ValidateOptions.None,
                                           GetColumnNameParts(declaration, settings));
            }
            else if ((declarationType & DeclarationType.ClauseCompleteItem) == DeclarationType.None)
            {
                declarationName =
                    Generate(settings,
                             GetValidateOptionsByDeclaration(declaration),
                             new NamePart(declaration));
            }
            return declarationName;
        }

        private AliasedResult GenerateDeclaration(IDeclaration declaration, GenerationSettings settings)
        {
            // The dotted full name is built only for the trace output below and does not affect
            // the result.
            StringBuilder fullName = new StringBuilder();
            List<string> fullNameList = GetFullName(declaration, settings);
            for (int i = 0; i < fullNameList.Count; i++)
            {
                if (i > 0)
                    fullName.Append('.');
                fullName.Append(fullNameList[i]);
            }

            Tracer.WriteLine("Generating declaration name");
            Tracer.WriteInfoLine("Declaration Name = '{0}', Full name = '{1}', Type = '{2}'", declaration.Name,
                                 fullName.ToString(), DeclarationType.ToDbObjectConstant(declaration.Type));
            Tracer.WriteInfoLine("Formatter is {0} Options {1}", (formatter == null) ? "null" : "not null",
                                 (formatter == null || formatter.Options == null) ? "null" : "not null");
            Tracer.WriteInfoLine("Name Converter is {0}", (nameConverter == null) ? "null" : "not null");
            Tracer.WriteInfoLine("Settings:\r\n {0}", settings);

            string declarationName = GenerateDeclarationInternal(declaration, settings);

            string alias = string.Empty;
            string aliased = string.Empty;

            if (settings.GetValueOrDefault<bool>("GenerateAlias"))
            {
                AliasedResult result = (AliasedResult)aliasGenerator.Generate((ICompletionItem)declaration, settings);
                alias = result.Text;
                aliased = result.Alias;
            }

            Tracer.WriteInfoLine("Declaration name generated. Name = '{0}' Alias = '{1}'", declarationName, alias);

            // The alias follows the name after one space. The caret offset is the length of the
            // whole text, which puts the caret at its end.
            string declarationNameWithAlias = !string.IsNullOrEmpty(alias)
                                              ? declarationName + " " + alias : declarationName;
            return new AliasedResult(declarationNameWithAlias, aliased, declarationNameWithAlias.Length);
        }

        public string GenerateKeyword(string keyword)
        {
            return formatter.FormatWord(keyword, "TextCase_Keyword");
        }
        #endregion

        #region ICompletionTextGenerator members

        public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
        {
            Devart.SytaTor.DeclarationRepository.Declaration declaration = null;
            if ((declaration = item as Devart.SytaTor.DeclarationRepository.Declaration) != null)
                return GenerateDeclaration(declaration, settings);

            // Non-declaration items get no quoting or qualification. The caret is placed after the
            // inserted text.
            string value = (item is KeywordItem) ? GenerateKeyword(item.Text) : item.Text;
            return new CompletionResult(value, value.Length);
        }

        public string GenerateSimpleName(ICompletionItem item)
        {
            // Set before the work and cleared in finally, so the flag is reset even when
            // generation throws.
            generateSimpleName = true;
            try
            {
                IDeclaration declaration = item as IDeclaration;
                if (declaration != null)
                {
                    // Fresh settings with "FullName" false mean no code context, no alias and no
                    // column qualification for this call.
                    GenerationSettings settings = new GenerationSettings();
                    settings["FullName"] = false;
                    return GenerateDeclarationInternal(declaration, settings);
                }
                else
                    return (item is KeywordItem) ? GenerateKeyword(item.Text) : item.Text;
            }
            finally
            {
                generateSimpleName = false;
            }
        }
        #endregion
    }
}
