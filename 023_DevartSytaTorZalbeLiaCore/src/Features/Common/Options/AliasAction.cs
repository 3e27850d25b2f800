/*
 * Represents one alias rule: a condition over a declaration and its parents, plus either an alias
 * template or the no-alias choice. Setting Condition normalizes the text into dot-joined <...>
 * segments and discards any compiled patterns. Match rebuilds the patterns lazily, one anchored
 * case-insensitive regex per segment, with '*' as a wildcard. GetSignificantPart reads an optional
 * [prefix] and [postfix] around a numbered slot in the alias template and strips them from a name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common.Options
{
	public class AliasAction : ICloneable
	{
		private List<Regex> regexes;
		private string condition;
		private AliasActionType type;
		public AliasActionType Type
		{
			get { return type; }
			set { type = value; }
		}
		public string Action
		{
			// Display form of the rule: the localized no-alias text for NoAlias, otherwise the
			// alias. The setter compares against that text ignoring case.
			get { return Type == AliasActionType.NoAlias ? ZalbeLiaRes.AliasOptionsPage_noAlias : Alias; }
			set
			{
				if (String.Compare(value, ZalbeLiaRes.AliasOptionsPage_noAlias, true) == 0)
					Type = AliasActionType.NoAlias;
				else
				{
					Type = AliasActionType.Custom;
					Alias = value;
				}
			}
		}
        public string Condition
        {
            get { return condition; }
            set
            {
                regexes = null;
                // Null, blank, or text made only of angle brackets and whitespace yields an empty
                // condition. Example: "<dbo.<tbl*" fails the strict form, splits into dbo and
                // tbl*, and becomes "<dbo>.<tbl*>".
                if (value == null || value.Count(c => c != '<' && c != '>' && !char.IsWhiteSpace(c)) == 0)
                    condition = string.Empty;
                else if (Regex.IsMatch(value, @"^(<[^<]*?>)(\.<.*?>)*$"))
                    condition = value;
                else
                {
                    string[] values = Regex.Split(value, @"\.?\<");
                    List<string> params_ = new List<string>();
                    foreach (string rawPart in values)
                        if (!string.IsNullOrWhiteSpace(rawPart))
                        {
                            string part = rawPart.StartsWith("<") ? rawPart : "<" + rawPart;
                            if (!part.EndsWith(">")) part += ">";
                            params_.Add(part);
                        }

                    condition = string.Join(".", params_);
                }
            }
        }
		public string Alias { get; set; }
		public bool Empty
		{
			get
			{
                // Empty when there is no condition, or when a custom rule has no alias text.
                return string.IsNullOrEmpty(Condition) || (string.IsNullOrEmpty(Alias) && Type != AliasActionType.NoAlias);
			}
		}
		public bool Match(IDeclaration declaration, out string[] names)
		{
			if (regexes == null)
				regexes = BuildRegexes();

			names = new string[regexes.Count];
			// Segments are matched from last to first while walking up the Parent chain, so the
			// last segment tests the declaration itself. names receives each tested name at its
			// segment index. A chain shorter than the segment count fails, and an empty condition
			// builds no patterns and so matches anything.
			for (int i = regexes.Count - 1; i >= 0; --i)
			{
				if (declaration == null)
					return false;
				names[i] = declaration.Name;
				if (!regexes[i].IsMatch(declaration.Name))
					return false;
				declaration = declaration.Parent;
			}
			return true;
		}
		public bool Match(IDeclaration declaration)
		{
            string[] names;
			return Match(declaration, out names);
		}

		public string GetSignificantPart(string name, int i)
		{
			string nonDelimeterPart = @"\[(?<{0}>[^\[]*?)\]";
            // Example: alias "<[tbl]1>" with i = 1 captures the prefix tbl, so the name tblOrders
            // yields Orders. A name without the prefix, or an alias with no slot i, returns the
            // whole name because the prefix and postfix groups are optional.
            string alias = string.Format(@"\<({0})?{1}({2})?\>", string.Format(nonDelimeterPart, "prefix"), i, string.Format(nonDelimeterPart, "postfix"));
			Match match = Regex.Match(Alias, alias);
			string prefix = GetPartPattern(match.Groups["prefix"].Value);
			string postfix = GetPartPattern(match.Groups["postfix"].Value);
			return Regex.Match(name, string.Format(@"^({0}(?<result>.*?){1})$", prefix, postfix), RegexOptions.IgnoreCase).Groups["result"].Value;
		}

		private List<Regex> BuildRegexes()
		{
			List<Regex> result = new List<Regex>();
			foreach (Match match in new Regex(@"<(?<val>.*?)>").Matches(Condition))
                result.Add(new Regex(string.Format(@"^({0})$", GetScreeningPart(match.Groups["val"].Value)), RegexOptions.IgnoreCase));

			return result;
		}
		private string GetPartPattern(string rawPart)
		{
			return string.IsNullOrEmpty(rawPart) ? string.Empty : string.Format(@"({0})?", GetScreeningPart(rawPart));
		}

		private string GetScreeningPart(string rawPart)
		{
			return string.Concat(rawPart.Select
				(
					c =>
					{
						switch (c)
						{
							case '[':
								return @"\[";
							case ']':
								return @"\]";
							case '\\':
								return @"\\";
							case '*':
								// An asterisk matches any run of characters; every other
								// character matches itself.
								return @"(.*?)";
							default:
								return Regex.Escape(c.ToString());
						}
					}
				));
		}
		#region ICloneable Members
		/// <summary>
		/// Copies the condition field directly, skipping normalization; compiled patterns are
		/// rebuilt on the first Match of the copy.
		/// </summary>
		public object Clone()
		{
			return new AliasAction
			{
                condition = condition,
				Alias = Alias,
				Type = Type,
				Action = Action
			};
		}
		#endregion
	}
}
