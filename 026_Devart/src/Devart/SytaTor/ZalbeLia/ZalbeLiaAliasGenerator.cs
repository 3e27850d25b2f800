/*
 * Builds table aliases for completion. Generate checks that the declaration is a table-source
 * object, takes the local owners from the settings or gets them from the declaration repository,
 * and then builds the alias text. The alias comes from the first matching rule in the alias map,
 * or else from the initials of the name. A number is appended if it clashes with a local owner's
 * name, and the result may be quoted, upper-cased and prefixed with "as". CanGenerateAlias adds
 * the "GenerateAlias" setting and the NoAlias rules to the type check that Generate makes.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Wintellect.PowerCollections;

using Devart.Common;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class AliasGenerator : NameGeneratorBase, ICompletionTextGenerator
    {
        public AliasGenerator(IIocContainer container)
            : base(container)
        {
        }

        internal bool ShouldGenerateAsClause()
        {
            return options.GenerateASClause;
        }

        bool IsNameMatchesNoAlias(IDeclaration name)
        {
            return options.AliasMap.Actions.Find(ex => ex.Type == AliasActionType.NoAlias && ex.Match(name)) != null;
        }

        string GenerateAlias(IDeclaration name, IList<IDeclaration> localOwners)
        {
            string[] names = null;
            // Find stops at the first matching action, so names holds that action's captured
            // parts. A null return means no rule matched, and an empty string means a NoAlias
            // rule.
            var action = options.AliasMap.Actions.Find(a => a.Match(name, out names));
            if (action == null)
                return null;
            if (action.Type == AliasActionType.NoAlias)
                return string.Empty;

            string resultAlias = action.Alias;
            for (int i = 0; i < names.Length; i++)
            {
                string matchSubString = action.GetSignificantPart(names[i], i + 1);
                string replace = GenerateAlias(matchSubString, localOwners);
                // Each template segment from '<' to '>' that holds the number i+1 is replaced
                // whole by the abbreviation of that part. For example, "<1>_d" with the part
                // "OrderDetails" gives "od_d".
                resultAlias = Regex.Replace(resultAlias, string.Format(@"\<([^<]*?){0}([^<]*?)\>", i + 1), replace);                
            }

            return resultAlias;
        }

        string CreateAlias(IDeclaration name, IList<IDeclaration> declarations, IDeclaration parent)
        {
            var alias = GenerateAlias(name, declarations);
            // The plain name is abbreviated only when no rule matches. An empty alias can only
            // come from a NoAlias rule, because the string overload never returns empty.
            if (alias == null)
                alias = GenerateAlias(name.Name, declarations);
            return !string.IsNullOrEmpty(alias) ?
                nameConverter.Validate(EnsureDistinct(alias, declarations), ValidateOptions.GenerateBrackets) : string.Empty;
        }

        string GenerateAlias(string input, IList<IDeclaration> declarations)
        {
            string name = string.Empty;
            // Splits on spaces and underscores. From each word it keeps a capital in the first
            // position and every capital that follows a non-capital. So "OrderDetails" gives "OD",
            // while "ABC" gives only "A" because a run of capitals counts once.
            var parts = input.Split(new [] { ' ', '_' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var part in parts)
            {
                string subresult = string.Empty;
                bool skipNextHump = false;
                for (int i = 0; i < part.Length; i++)
                {
                    if (char.IsUpper(part[i]))
                    {
                        if (skipNextHump || i == 0)
                            subresult += part[i].ToString();
                    }
                    skipNextHump = !char.IsUpper(part[i]);
                }
                if (!string.IsNullOrEmpty(subresult))
                    name += subresult;
                else
                {
                    // A word without such capitals adds its first letter, so "order_items" gives
                    // "oi". A word with no letter adds nothing, and if nothing is collected the
                    // alias becomes "a".
                    char ch = Algorithms.FindFirstWhere(part, character => char.IsLetter(character));
                    if (ch != default(char))
                        name += ch.ToString();
                }
            }

            if (string.IsNullOrEmpty(name))
                name = "a";
            return name.ToLower();
        }

        string EnsureDistinct(string alias, IList<IDeclaration> declarations)
        {
            var result = alias;
            int postfixOrd = 0;
            if (declarations != null)
            {
                // A natural-order sort puts "o" before "o1" before "o2", so one pass steps past
                // each clash in turn. With alias "o" and owners "o" and "o1", the result becomes
                // "o1" and then "o2". The caller's list is left reordered.
                Algorithms.SortInPlace(declarations, (lhs, rhs) => UnsafeNativeMethods.StrCmpLogicalW(lhs.Name, rhs.Name));
                for (int i = 0; i < declarations.Count; i++)
                {
                    if (declarations[i].Name.Equals(result, StringComparison.OrdinalIgnoreCase))
                        result = alias + (++postfixOrd);
                }
            }
            return result;
        }
        
        bool IsAliasInUpperCase(string alias)
        {
            // Non-letters are ignored, so an alias with no letters counts as upper case.
            foreach (char ch in alias)
                if (char.IsLetter(ch) && !char.IsUpper(ch))
                    return false;
            return true;
        }

        bool CanGenerateAliasForType(IDeclaration a)
        {
            // The type must share a bit with both the schema-level and table-source masks, and the
            // generator option must be on.
            return options.EnableAliasGenerator && (a.Type & DeclarationType.SchemaLevelObjects & DeclarationType.TableSource) != 0;
        }

        public bool CanGenerateAlias(IDeclaration declaration, GenerationSettings settings)
        {
            // A missing "GenerateAlias" setting reads as false.
            return settings.GetValueOrDefault<bool>("GenerateAlias") &&
                    CanGenerateAliasForType(declaration) && !IsNameMatchesNoAlias(declaration);
        }

        string GetAliasText(string alias)
        {
            string result = alias;
            // The prefix needs both this option and the caller's flag, and an empty alias gets no
            // prefix.
            if (alias.Length > 0 && ShouldGenerateAsClause())
            {
                string strAS = "as ";
                if (formatter != null)
                    strAS = formatter.FormatWord(strAS, "TextCase_Keyword");
                result = strAS + alias;
            }
            return result;
        }

        string AssignAlias(IDeclaration item, IList<IDeclaration> localOwners)
        {
            var alias = CreateAlias(item, localOwners, item.Parent);
            return options.GenerateAliasesInUpperCase ? alias.ToUpper() : alias;
        }

        string GenerateAliasText(IDeclaration declaration, IList<IDeclaration> localOwners, bool generateAsClause, out string alias)
        {
            // The out alias keeps the bare value, while the returned text gets quoting and the
            // optional "as".
            var aliasText = alias = AssignAlias(declaration, localOwners);

            aliasText = QuoteIdentifierIfNeeded(aliasText);
            if (generateAsClause)
                aliasText = GetAliasText(aliasText);
            return aliasText;
        }

        public CompletionResult Generate(ICompletionItem item, GenerationSettings settings)
        {
            var declaration = item as IDeclaration;
            if (declaration == null)
                throw new InvalidOperationException("Declaration is NULL");

            string text = string.Empty;
            string alias = string.Empty;
            if (CanGenerateAliasForType(declaration))
            {
                var localOwnersIncompleteLoadUpInfo = settings.GetValueOrDefault<LocalOwners>("LocalOwners");
                // Without precomputed owners the repository is queried, so "SyntaxContext" and
                // "Environment" must be set or GetValue throws. An incomplete result is loaded up
                // before its owners are read.
                if (null == localOwnersIncompleteLoadUpInfo)
                {
                    var context = settings.GetValue<ISyntaxContext>("SyntaxContext");
                    var environment = settings.GetValue<IZalbeLiaEnvironmentDescriptor>("Environment");

                    var repository = Shell.ServiceManager.GetService<IDeclarationRepository>();
                    var completionSearchResult = repository.GetLocalOwners(context, environment, DeclarationType.TableSource);

                    if (null != completionSearchResult && completionSearchResult.IncompleteInfo.IsIncomplete)
                        repository.LoadUp(completionSearchResult.IncompleteInfo, null);
                    
                    // The result is taken only when the search returned one.
                    if (null != completionSearchResult)
                        localOwnersIncompleteLoadUpInfo = completionSearchResult.Result;
                }
                
                if (null == localOwnersIncompleteLoadUpInfo)
                    throw new InvalidOperationException("Local owners is NULL");

                var generateAsClause = settings.GetValue<bool>("GenerateAsClause");
                var localOwners = localOwnersIncompleteLoadUpInfo.GetAllOwners();
                text = GenerateAliasText(declaration, localOwners, generateAsClause, out alias);
            }

            // An ineligible type gives empty text, an empty alias and caret offset 0. Otherwise
            // the caret lands after the inserted text.
            return new AliasedResult(text, alias, text.Length);
        }

        public string GenerateSimpleName(ICompletionItem item)
        {
            // Always throws, because only Generate is supported.
            throw new NotSupportedException();
        }
    }

    public class CompletionResult
    {
        public CompletionResult(string text, int caretOffset)
        {
            Text = text;
            CaretOffset = caretOffset;
        }

        public int CaretOffset
        {
            get; private set;
        }

        public string Text
        {
            get; private set;
        }
    }

    public class AliasedResult : CompletionResult
    {
        public AliasedResult(string text, string alias, int caretOffset)
            : base(text, caretOffset)
        {
            // Holds the alias without the quoting or the "as" prefix that Text may carry.
            Alias = alias;
        }

        public string Alias
        {
            get; private set;
        }
    }

}
