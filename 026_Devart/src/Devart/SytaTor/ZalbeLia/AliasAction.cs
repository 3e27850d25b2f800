/*
 * Represents one aliasing rule: a condition made of dot-joined angle-bracket segments with '*'
 * wildcards, plus either an alias template or the NoAlias type. The Condition setter normalises
 * loose input into that segment form and clears the compiled-regex cache. Match rebuilds the cache
 * when it is needed and checks the segments against a declaration and its parents.
 * GetSignificantPart reads a numbered tag with optional [prefix] and [postfix] parts from the
 * alias template and strips those affixes from a name.
 */
using System;
using Devart.SytaTor.ZalbeLia;
using System.Collections.Generic;
using Devart.SytaTor.DeclarationRepository;
using System.Text.RegularExpressions;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ZalbeLia
{
    public class AliasAction
    {
        #region Auxiliary

        private List<Regex> regexConditions;
        private string condition;
        private AliasActionType type;
        private string action;

        #endregion Auxiliary

        public AliasActionType Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return type; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                type = value;
            }
        }

        public string Action
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // For NoAlias the displayed action is the resource text, not the stored alias.
                if (Type != AliasActionType.NoAlias)
                {
                    return Alias;
                }
                return ZalbeLiaRes.AliasOptionsPage_noAlias;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Assigning the resource text (compared case-insensitively) switches the rule to
                // NoAlias and leaves Alias unchanged. Any other value makes the rule Custom with
                // that value as its alias.
                if (String.Compare(value, ZalbeLiaRes.AliasOptionsPage_noAlias, true) == 0)
                {
                    Type = AliasActionType.NoAlias;
                }
                else
                {
                    Type = AliasActionType.Custom;
                    Alias = value;
                }
            }
        }

        public string Condition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return condition; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Clearing the cache forces the next Match to compile regexes from the new
                // condition.
                regexConditions = null;
                if (value == null)
                {
                    this.condition = String.Empty;
                    return;
                }
                if (value != null)
                {
                    // Input holding only angle brackets and whitespace, such as "< >", stores an
                    // empty condition, which makes Empty true.
                    int count = value.Count(wat => wat != '<' && wat != '>' && !Char.IsWhiteSpace(wat));
                    if (count == 0)
                    {
                        this.condition = String.Empty;
                        return;
                    }
                }
                // Input already in segment form, such as "<dbo>.<T*>", is stored unchanged.
                if (Regex.IsMatch(value, @"^(<[^<]*?>)(\.<.*?>)*$"))
                {
                    this.condition = value;
                }
                else
                {
                    // Any other input is split on '<' with an optional leading dot, and each
                    // non-blank piece is wrapped in brackets. Example: "a.<b" splits into "a" and
                    // "b" and gives "<a>.<b>". "a.b" has no '<', so it becomes the single segment
                    // "<a.b>".
                    var set = Regex.Split(value, @"\.?\<");
                    List<string> names = new List<string>();
                    foreach (var s in set)
                    {
                        if (String.IsNullOrWhiteSpace(s))
                        {
                            continue;
                        }
                        var s_ = s.StartsWith("<") ? s : "<" + s;
                        if (!s_.EndsWith(">"))
                        {
                            s_ += ">";
                        }
                        names.Add(s_);
                    }
                    this.condition = String.Join(".", names);
                }
            }
        }

        public string Alias
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return action; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { action = value; }
        }

        public bool Empty
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A rule is empty when it has no condition, or when it is not NoAlias and has no
                // alias text.
                return String.IsNullOrEmpty(Condition) || (String.IsNullOrEmpty(Alias) && Type != AliasActionType.NoAlias);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Match(IDeclaration declaration, out string[] names)
        {
            if (regexConditions == null)
            {
                regexConditions = GetRegExConditions();
            }
            names = new string[regexConditions.Count];
            // Segments are checked from last to first. The last segment must match the declaration
            // itself and each earlier one its next parent. Example: "<dbo>.<T*>" against T1 whose
            // parent is dbo checks "T1", then "dbo", and names becomes ["dbo", "T1"]. Running out
            // of parents gives false. Parents beyond the first segment are ignored.
            for (var index = regexConditions.Count - 1; index >= 0; index--)
            {
                if (declaration == null)
                {
                    return false;
                }
                names[index] = declaration.Name;
                if (!regexConditions[index].IsMatch(declaration.Name))
                {
                    return false;
                }
                declaration = declaration.Parent;
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Match(IDeclaration declaration)
        {
            string[] names;
            return this.Match(declaration, out names);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSignificantPart(string name, int i)
        {
            // Builds a pattern for the tag "<[prefix]i[postfix]>" in the alias template, where
            // both bracket parts are optional. Example: the template "<[tbl_]1>" with i = 1 gives
            // the prefix "tbl_", and the name "tbl_Orders" then yields "Orders". When no tag is
            // found, both affixes are empty and the whole name is returned.
            string surround = @"\[(?<{0}>[^\[]*?)\]";
            string tagRegex = String.Format(@"\<({0})?{1}({2})?\>", String.Format(surround, "prefix"), i, String.Format(surround, "postfix"));
            var match = Regex.Match(this.action, tagRegex);
            string prefix = ReconstructRegexGroup(match.Groups["prefix"].Value);
            string postfix = ReconstructRegexGroup(match.Groups["postfix"].Value);
            return Regex.Match(name, String.Format("^({0}(?<result>.*?){1})$", prefix, postfix), RegexOptions.IgnoreCase).Groups["result"].Value;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private List<Regex> GetRegExConditions()
        {
            List<Regex> lRegexConditions = new List<Regex>();
            // Each <...> pair in Condition becomes one case-insensitive regex, anchored at both
            // ends, with its text converted by ConvertPatternToRegex.
            MatchCollection matches = new Regex(@"<(?<val>.*?)>").Matches(this.Condition);
            foreach (Match match in matches)
            {
                lRegexConditions.Add(new Regex(String.Format("^({0})$", ConvertPatternToRegex(match.Groups["val"].Value)), RegexOptions.IgnoreCase));
            }
            return lRegexConditions;
        }


        private string ReconstructRegexGroup(string val)
        {
            // An empty affix adds nothing to the pattern.
            if (String.IsNullOrEmpty(val))
            {
                return String.Empty;
            }
            // The affix group is optional, so a name that lacks the affix still matches and is
            // returned whole.
            return String.Format("({0})?", ConvertPatternToRegex(val));
        }

        /// <summary>
        /// Converts a wildcard pattern to a regular expression
        /// </summary>
        /// <param name="pattern">Search pattern</param>
        /// <returns>Regular expression</returns>
        private string ConvertPatternToRegex(string pattern)
        {
            // '*' matches any run of characters; every other character matches itself.
            return String.Concat(pattern.Select(
                chr =>
                {
                    // Brackets and backslash are escaped explicitly; every other character except
                    // '*' goes through Regex.Escape.
                    switch (chr)
                    {
                        case '[':
                            return @"\[";
                        case ']':
                            return @"\]";
                        case '\\':
                            return @"\\";
                        case '*':
                            return @"(.*?)";
                        default:
                            return Regex.Escape(chr.ToString());
                    }
                }));
        }
    }
}
