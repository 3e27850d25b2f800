/*
 * Describes a syntax scheme: token entries, rule groups, comment markers, a string delimiter, a
 * keyword prefix, a name and a file extension. Both collections are created once, with this
 * language passed in, and the setters refill them instead of replacing them. Each setter clears,
 * copies the new elements, and then points every element back at this language. Reset empties both
 * collections and all text settings, and restores the prefix to SnippetStrings.p. Index lookups
 * return null when out of range.
 */
using System;

namespace VelneNo.Syntax
{
	internal partial class Language: IScheme
	{
		private IGroupCollection rules;
		
		private IEntryCollection tokens;
		
		private string lineComment = string.Empty;
		
		private string blockCommentStart = string.Empty;
		
		private string blockCommentEnd = string.Empty;
		
		private string stringDelimiter = string.Empty;
		
		private string keywordPrefix = SnippetStrings.p;
		private string name = string.Empty;
		private string fileExtension = string.Empty;
		public Language()
		{
			rules = new GroupCollection(this);
			tokens = new EntryCollection(this);
		}
		
		public void Reset()
		{
			tokens.Clear();
			rules.Clear();
			lineComment = string.Empty;
			blockCommentStart = string.Empty;
			blockCommentEnd = string.Empty;
			stringDelimiter = string.Empty;
			keywordPrefix = SnippetStrings.p;
			name = string.Empty;
			fileExtension = string.Empty;
		}
		
		private void UpdateTokenOwners()
		{
			var enumerator1 = tokens.GetEnumerator();
			while (enumerator1.MoveNext()) ((SyntaxStyle)enumerator1.Current).Owner = this;
		}
		
		private void UpdateRuleOwners()
		{
			var enumerator1 = rules.GetEnumerator();
			while (enumerator1.MoveNext()) ((GroupItem)enumerator1.Current).a(this);
		}
		
		/// <summary>
		/// Refreshes the rule owners only; tokens get their owner only in the token setters.
		/// </summary>
		protected internal void Initialize()
		{
			UpdateRuleOwners();
		}
		
		public Group GetRule(int index)
		{
			if (index < 0 || index >= rules.Count) return null;
			// The range check comes first, so -1 or Count returns null instead of reaching
			// rules.a3m.
			return (GroupItem)rules.a3m(index);
		}
		
		public IEntry GetToken(int index)
		{
			if (index < 0 || index >= tokens.Count) return null;
			return (SyntaxStyle)tokens.a3i(index);
		}
		
		public bool IsTokenEnabled(int index)
		{
			// Returns the token's Bold value; an out-of-range index gives false.
			if (index >= 0 && index < tokens.Count) return GetToken(index).Bold();
			return false;
		}
		
		public bool IsEmpty()
		{
			// True only when both collections and every string field except keywordPrefix are
			// empty, so a changed prefix alone still counts as empty.
			if (tokens.Count == 0 && rules.Count == 0 && lineComment == string.Empty && blockCommentStart == string.Empty && blockCommentEnd == string.Empty && stringDelimiter == string.Empty && fileExtension == string.Empty) return name == string.Empty;
			return false;
		}
		
		public string LineComment()
		{
			return lineComment;
		}
		
		public void SetLineComment(string value)
		{
			lineComment = value;
		}
		
		public string BlockCommentStart()
		{
			return blockCommentStart;
		}
		
		public void SetBlockCommentStart(string value)
		{
			blockCommentStart = value;
		}
		
		public string BlockCommentEnd()
		{
			return blockCommentEnd;
		}
		
		public void SetBlockCommentEnd(string value)
		{
			blockCommentEnd = value;
		}
		
		public string StringDelimiter()
		{
			return stringDelimiter;
		}
		
		public void SetStringDelimiter(string value)
		{
			stringDelimiter = value;
		}
		
		public string Name()
		{
			return name;
		}
		
		public void SetName(string value)
		{
			name = value;
		}
		
		public string FileExtension()
		{
			return fileExtension;
		}
		
		public void SetFileExtension(string value)
		{
			fileExtension = value;
		}
		
		public string KeywordPrefix()
		{
			return keywordPrefix;
		}
		
		public void SetKeywordPrefix(string value)
		{
			keywordPrefix = value;
		}
		
		public IEntryCollection Tokens()
		{
			return tokens;
		}
		
		public void SetTokens(IEntryCollection value)
		{
			tokens.Clear();
			var enumerator1 = value.GetEnumerator();
			while (enumerator1.MoveNext())
			{
				IEntry entry = (IEntry)enumerator1.Current;
				tokens.Add(entry);
			}
			// Runs after the copy so that every entry now in the list, new or old, gets this
			// language as Owner.
			UpdateTokenOwners();
		}
		
		public IGroupCollection Rules()
		{
			return rules;
		}
		
		public void SetRules(IGroupCollection value)
		{
			rules.Clear();
			var enumerator2 = value.GetEnumerator();
			while (enumerator2.MoveNext())
			{
				Group group = (Group)enumerator2.Current;
				rules.Add(group);
			}
			UpdateRuleOwners();
		}
		
		public SyntaxStyle[] GetTokenArray()
		{
			// The cast holds because tokens is always the EntryCollection from the constructor;
			// the setters refill it and never replace it.
			SyntaxStyle[] ta = new SyntaxStyle[tokens.Count];
			((EntryCollection)tokens).CopyTo(ta);
			return ta;
		}
		
		public void SetTokenArray(SyntaxStyle[] value)
		{
			// Same steps as SetTokens, taking an array.
			tokens.Clear();
			var enumerator1 = value.GetEnumerator();
			while (enumerator1.MoveNext())
			{
				IEntry entry = (IEntry)enumerator1.Current;
				tokens.Add(entry);
			}
			UpdateTokenOwners();
		}
		
		public GroupItem[] GetRuleArray()
		{
			// Relies on rules staying the GroupCollection created in the constructor.
			GroupItem[] ta = new GroupItem[rules.Count];
			((GroupCollection)rules).CopyTo(ta);
			return ta;
		}
		
		public void SetRuleArray(GroupItem[] value)
		{
			rules.Clear();
			var enumerator3 = value.GetEnumerator();
			while (enumerator3.MoveNext())
			{
				Group group = (Group)enumerator3.Current;
				rules.Add(group);
			}
			UpdateRuleOwners();
		}
	}
}
