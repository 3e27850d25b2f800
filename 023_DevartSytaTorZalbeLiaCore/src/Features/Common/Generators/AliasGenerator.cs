/*
 * Builds a short alias for a table-like declaration offered in code completion, such as "od" for
 * order_details. Generate first checks that alias generation is enabled and that the declaration's
 * type bits overlap both the schema-level types and the server's table-source types. It then reads
 * the local owners and the AS flag from the settings. The alias comes from the first matching
 * alias-map action or, failing that, from the name's initials. It is then made unique among the
 * owners' names, validated by the name converter, optionally quoted, and prefixed with "as".
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.Shell;
using Devart.Shell.Common;
using Wintellect.PowerCollections;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Generators
{
	public class AliasGenerator : NameGeneratorBase, ICompletionTextGenerator
    {
        /// <summary>
        /// Type bits of table sources, resolved once at construction and intersected with each
        /// declaration's type.
        /// </summary>
        private readonly BitSet aliasableTypes;
        
        public AliasGenerator(IIocContainer container)
            : base(container)
        {
            aliasableTypes = container.Resolve<IServerTypesTree>().TableSourceTypes;
        }

        internal bool GenerateAsClause
        {
            get
            {
                return options.GenerateASClause;
            }
        }

        /// <summary>
        /// True when any action of the NoAlias type matches; CanGenerateAlias uses it to refuse a
        /// declaration outright.
        /// </summary>
        private bool UnsuitableByType(IDeclaration declaration)
        {
            return options.AliasMap.Actions.Find(ex => ex.Type == AliasActionType.NoAlias && ex.Match(declaration)) != null;
        }

        /// <summary>
        /// Returns null when no action matches, so the caller falls back to ConvertName, and an
        /// empty string for a NoAlias action, which stops generation.
        /// </summary>
        private string GetByActionList(IDeclaration declaration)
        {            
            string[] subNames = null;
            // Find stops at the first matching action, so subNames holds the parts captured by
            // that action's Match call.
            var action = options.AliasMap.Actions.Find(a => a.Match(declaration, out subNames));
            if (action == null)
            {
                return null;
            }

            if (action.Type == AliasActionType.NoAlias)
            {
                return string.Empty;
            }

            var alias = action.Alias;
            for (var i = 0; i < subNames.Length; i++)
            {
                var value = ConvertName(action.GetSignificantPart(subNames[i], i + 1));
                // Each angle-bracket group in the template that contains the number i+1 is
                // replaced whole, brackets and surrounding text included, by the converted part;
                // with template "<1>_<2>" and parts "order" and "item" the alias becomes "o_i".
                alias = Regex.Replace(alias, string.Format(@"\<([^<]*?){0}([^<]*?)\>", i+1), value);
            }

            return alias;
        }
        
        /// <summary>
        /// Takes initials: splits on spaces and underscores, and from each token keeps the leading
        /// capital and every capital that follows a non-capital, or the token's first letter when
        /// none qualifies; before case is applied, "OrderDetails" gives "OD" and "order_details"
        /// gives "od".
        /// </summary>
        private string ConvertName(string input)
        {
            var result = string.Empty;
            foreach (var token in input.Split(new[] { ' ', '_' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var uppercase = string.Empty;
                var prevLetterLowercased = false;

                for (int i = 0; i < token.Length; i++)
                {
                    var c = token[i];
                    if (char.IsUpper(c))
                    {
                        if (prevLetterLowercased || i == 0)
                        {
                            uppercase += c;
                        }

                    }

                    // Any non-capital, digits included, arms the next capital, so a run like
                    // "HTTP" contributes only its first letter.
                    prevLetterLowercased = !char.IsUpper(c);
                }

                if (!string.IsNullOrEmpty(uppercase))
                {
                    result += uppercase;
                }                
                else
                {
                    var firstLetter = Algorithms.FindFirstWhere(token, character => char.IsLetter(character));
                    if (firstLetter != default(char))
                    {
                        result += firstLetter;
                    }
                }
            }

            // A name with no letters at all still yields an alias.
            if (string.IsNullOrEmpty(result))
            {
                result = "a";
            }

            // ConvertName also formats each part substituted into an alias-map template, so both
            // paths follow this case option.
            if (options.GenerateAliasesInUpperCase == false)
            {
                return result.ToLower();
            }
            else
            {
                return result.ToUpper();
            }
        }

        /// <summary>
        /// Appends a growing number until the name differs from every owner name, ignoring case;
        /// empty input stays empty.
        /// </summary>
        private string CreateUniqueName(string baseName, IList<IDeclaration> localOwners)
        {
            if (string.IsNullOrEmpty(baseName))
            {
                return string.Empty;
            }
            
            var result = baseName;

            var i = 0;
            if (localOwners != null)
            {
                // Sorts the caller's list in place in natural order ("a2" before "a10") so one
                // pass meets suffixed names in the order they are produced: owners "a1" and "a"
                // turn "a" into "a1" and then "a2".
                Algorithms.SortInPlace(localOwners, (lhs, rhs) => UnsafeNativeMethods.StrCmpLogicalW(lhs.Name, rhs.Name));

                for (var j = 0; j < localOwners.Count; j++)
                {
                    if (localOwners[j].Name.Equals(result, StringComparison.OrdinalIgnoreCase))
                    {
                        result = baseName + ++i;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// True only when alias generation is enabled and the type overlaps both schema-level
        /// objects and the table-source types.
        /// </summary>
        private bool NeedGenerateAlias(BitSet declarationType)
        {
            return options.EnableAliasGenerator && (declarationType & DeclarationType.SchemaLevelObjects & aliasableTypes) != BitSet.Empty;
        }

		public bool CanGenerateAlias(IDeclaration declaration, GenerationSettings settings)
		{
			// A missing GenerateAlias setting reads as false.
			return settings.GetValueOrDefault<bool>("GenerateAlias") && NeedGenerateAlias(declaration.Type) && !UnsuitableByType(declaration);
		}

        private string AppendAS(string aliasName)
        {
            var result = aliasName;
            // An empty alias stays empty, so no bare "as" is emitted; the prefix also needs the
            // GenerateASClause option, apart from the per-call flag.
            if (aliasName.Length > 0 && GenerateAsClause)
            {
                var asClause = "as ";
                if (formatter != null)
                {
                    // Lets the formatter style the keyword before it is joined to the alias.
                    asClause = formatter.FormatWord(asClause);
                }
                result = asClause + aliasName;
            }

            return result;
        }

        private string GenerateAlias(IDeclaration declaration, IList<IDeclaration> localOwners)
        {
            // The fallback applies only on null; an empty string from a NoAlias action passes
            // through and ends generation below.
            var result = GetByActionList(declaration) ?? ConvertName(declaration.Name);
            if (string.IsNullOrEmpty(result))
            {
                return string.Empty;
            }
            
            result = CreateUniqueName(result, localOwners);
            return nameConverter.Validate(result);
        }

        private string GenerateAlias(IDeclaration declaration, IList<IDeclaration> localOwners, bool generateAs, out string aliasName)
        {
            // aliasName gets the bare alias before quoting and the AS prefix; the returned text
            // carries both.
            var alias = aliasName = GenerateAlias(declaration, localOwners);
            if (ServiceManager.Features.IsAvailable("IdentifierQuotation"))
            {
                alias = QuoteName(alias);
            }

            if (generateAs)
            {
                alias = AppendAS(alias);
            }

            return alias;
        }

        public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
        {
            var declaration = item as IDeclaration;
            if (declaration == null)
            {
                throw new InvalidOperationException("Declaration is NULL");
            }
            
            var alias = string.Empty;
            var aliasName = string.Empty;
			// A non-aliasable type returns an empty result with the caret at 0 without reading any
			// setting.
			if (NeedGenerateAlias(declaration.Type))
			{
			    var localOwners = settings.GetValueOrDefault<LocalOwners>("LocalOwners");
			    // Aliasable declarations require LocalOwners in the settings; a missing
			    // GenerateAsClause setting reads as false.
			    if (localOwners == null)
			    {
			        throw new InvalidOperationException("Local owners is NULL");
			    }
			    var generateAs = settings.GetValue<bool>("GenerateAsClause");
				var owners = localOwners.GetAllOwners();
                alias = GenerateAlias(declaration, owners, generateAs, out aliasName);
			}

			// The caret offset is the full text length, including quotes and the AS prefix, so the
			// caret ends after the inserted alias.
			return new AliasedResult(alias, aliasName, alias.Length);
        }

        public string GenerateSimpleName(ICompletionItem item)
        {
            throw new NotSupportedException();
        }

	}
}
