using System;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.Generic;
using Devart.Shell.Common.OptionGroup;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia
{
    public class AliasAction : ICloneable
    {
        #region Properties

        public AliasActionType Type { get; set; }

        /// <summary>
        /// Alias value like [key]2;
        /// </summary>
        public string Action
        {
            get
            {
                if (this.Type != AliasActionType.NoAlias)
                    return Alias;
                else
                    return ZalbeLiaRes.AliasOptionsPage_noAlias;
            }

            set
            {
                // The comparison ignores case, so any casing of the localized "no alias" text
                // turns the action into NoAlias and leaves Alias unchanged.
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

        private List<Regex> regexTable;

        private string condition;
        /// <summary>
        /// Condition in wich this acion can be applied
        /// </summary>
        public string Condition
        {
            get
            {
                return condition;
            }
            set
            {
                // Clears the cached regexes so the next Match rebuilds them from the new
                // condition.
                regexTable = null;
                // Null, or a value made only of angle brackets and whitespace, such as "<>" or
                // " ", is stored as empty, which makes Empty true.
                if (value == null || value.Count(c => c != '<' && c != '>' && !char.IsWhiteSpace(c)) == 0)
                {
                    condition = string.Empty;
                    return;
                }
                // Text that is already in the form <a>.<b> is kept exactly as given.
                if (Regex.IsMatch(value, @"^(<[^<]*?>)(\.<.*?>)*$"))
                {
                    condition = value;
                    return;
                }
                // Otherwise the text is normalised. For example "dbo.<Tab*" splits into "dbo" and
                // "Tab*" and becomes "<dbo>.<Tab*>".
                var parts = Regex.Split(value, @"\.?\<");
                var newCondition = new List<string>();
                foreach (var part in parts)
                {
                    if (!String.IsNullOrWhiteSpace(part))
                    {
                        string p = part.StartsWith("<") ? part : "<" + part;
                        if (!p.EndsWith(">"))
                            p += ">";
                        newCondition.Add(p);
                    }
                }
                condition = string.Join(".", newCondition);
            }
        }

        public string Alias { get; set; }

        /// <summary>
        /// An action counts as empty when it has no condition, or when it is a custom action with
        /// no alias text.
        /// </summary>
        public bool Empty { get { return string.IsNullOrEmpty(Condition) || (string.IsNullOrEmpty(Alias) && this.Type != AliasActionType.NoAlias); } }

        #endregion

        #region Methods

        #region Match

        /// <summary>
        /// Validate declaration by current aliasing actions
        /// </summary>
        /// <param name="declaration">Declaration to check</param>
        /// <param name="names">Array of prepared to alias names (by order) if returns True</param>
        /// <returns>True if declatarion is valid</returns>
        public bool Match(IDeclaration declaration, out string[] names)
        {
            // The regex table is built lazily and is rebuilt after Condition changes.
            if (this.regexTable == null)
                this.regexTable = BuildTable();
            names = new string[regexTable.Count];
            // The last mask is compared with the declaration itself and each earlier mask with the
            // next parent up, so names ends up ordered from the root down. A declaration chain
            // shorter than the condition fails the match.
            for (int i = regexTable.Count - 1; i >= 0; i--)
            {
                if (declaration == null)
                    return false;
                names[i] = declaration.Name;
                if (!regexTable[i].IsMatch(declaration.Name))
                    return false;
                declaration = declaration.Parent;
            }
            return true;
        }

        /// <summary>
        /// Validate declaration by current aliasing action
        /// </summary>
        /// <param name="declaration">Declaration to check</param>
        /// <returns>True is declaration can be aliased by this action</returns>
        public bool Match(IDeclaration declaration)
        {
            string[] temp;
            return Match(declaration, out temp);
        }

        #endregion

        /// <summary>
        /// Get part of name by alias action like <..[key_val]?[<..index/>][keyprefix_val]?..>
        /// </summary>
        /// <param name="name">Name to extract from</param>
        /// <param name="i">Part index = <..{index}..></param>
        public string GetSignificantPart(string name, int i)
        {
            // In the alias template, a part looks like <[prefix]N[postfix]>. Both bracket groups
            // are optional and may contain * masks.
            var groupTemplate = @"\[(?<{0}>[^\[]*?)\]";
            string pattern = string.Format(@"\<({0})?{1}({2})?\>", string.Format(groupTemplate, "prefix"), i, string.Format(groupTemplate, "postfix"));
            Match m = Regex.Match(Alias, pattern);
            string prefix = GetExcludePart(m.Groups["prefix"].Value);
            string postfix = GetExcludePart(m.Groups["postfix"].Value);
            // The prefix and postfix are optional and matched ignoring case. For example, with the
            // template "<[tbl]1>" the name "tblOrders" gives "Orders".
            Match result = Regex.Match(name, String.Format(@"^({0}(?<result>.*?){1})$", prefix, postfix), RegexOptions.IgnoreCase);
            return result.Groups["result"].Value;
        }

        #region Implementation

        /// <summary>
        /// Create table of regexes
        /// </summary>
        /// <returns>List of regexes where [0] - is root</returns>
        private List<Regex> BuildTable()
        {
            List<Regex> result = new List<Regex>();
            Regex condition = new Regex(@"<(?<val>.*?)>");
            foreach (Match match in condition.Matches(Condition))
            {
                // Each mask must match the whole name, ignoring case, and * matches any run of
                // characters.
                result.Add(new Regex(String.Format(@"^({0})$", ReplaceDisgusting(match.Groups["val"].Value)), RegexOptions.IgnoreCase));
            }
            return result;
        }

        private string GetExcludePart(string part)
        {
            if (String.IsNullOrEmpty(part))
                return String.Empty;
            return String.Format(@"({0})?", ReplaceDisgusting(part));
        }

        /// <summary>
        /// Escape regex symbols and replace design mask symbol * to regex symbol (.*?)
        /// </summary>
        /// <param name="val">Value to replace symbols</param>
        private string ReplaceDisgusting(string val)
        {
            // Every character is escaped except *, which becomes a lazy wildcard.
            return String.Concat(val.Select(f =>
                {
                    switch (f)
                    {
                        case '[':
                            return "\\[";
                        case ']':
                            return "\\]";
                        case '\\':
                            return "\\\\";
                        case '*':
                            return "(.*?)";
                        default:
                            return Regex.Escape(f.ToString());
                    }
                }));
        }

        #endregion

        #endregion

        #region ICloneable

        public object Clone()
        {
            // Copies the condition field directly, which skips re-normalising it. Setting Action
            // through its setter fixes Type and Alias again from the copied values.
            return new AliasAction { condition = condition, Alias = Alias, Type = Type, Action = Action };
        }

        #endregion
    }
}
