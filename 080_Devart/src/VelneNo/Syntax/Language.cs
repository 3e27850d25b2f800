using System;

namespace VelneNo.Syntax
{
	/// <summary>
	/// A language definition: comment markers, string delimiter, keyword prefix, tokens and rules.
	/// </summary>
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
		
		protected internal void Initialize()
		{
			UpdateRuleOwners();
		}
		
		/// <summary>
		/// Out-of-range indices give null instead of throwing.
		/// </summary>
		public Group GetRule(int A_0)
		{
			if (A_0 < 0 || A_0 >= rules.Count) return null;
			return (GroupItem)rules.a3m(A_0);
		}
		
		public IEntry GetToken(int A_0)
		{
			if (A_0 < 0 || A_0 >= tokens.Count) return null;
			return (SyntaxStyle)tokens.a3i(A_0);
		}
		
		public bool IsTokenEnabled(int A_0)
		{
			// Reports the token's Bold value, and false when the index is out of range.
			if (A_0 >= 0 && A_0 < tokens.Count) return GetToken(A_0).Bold();
			return false;
		}
		
		/// <summary>
		/// True only when every collection and string is empty. The keyword prefix is not checked.
		/// </summary>
		public bool IsEmpty()
		{
			if (tokens.Count == 0 && rules.Count == 0 && lineComment == string.Empty && blockCommentStart == string.Empty && blockCommentEnd == string.Empty && stringDelimiter == string.Empty && fileExtension == string.Empty) return name == string.Empty;
			return false;
		}
		
		public string LineComment()
		{
			return lineComment;
		}
		
		public void SetLineComment(string A_0)
		{
			lineComment = A_0;
		}
		
		public string BlockCommentStart()
		{
			return blockCommentStart;
		}
		
		public void SetBlockCommentStart(string A_0)
		{
			blockCommentStart = A_0;
		}
		
		public string BlockCommentEnd()
		{
			return blockCommentEnd;
		}
		
		public void SetBlockCommentEnd(string A_0)
		{
			blockCommentEnd = A_0;
		}
		
		public string StringDelimiter()
		{
			return stringDelimiter;
		}
		
		public void SetStringDelimiter(string A_0)
		{
			stringDelimiter = A_0;
		}
		
		public string Name()
		{
			return name;
		}
		
		public void SetName(string A_0)
		{
			name = A_0;
		}
		
		public string FileExtension()
		{
			return fileExtension;
		}
		
		public void SetFileExtension(string A_0)
		{
			fileExtension = A_0;
		}
		
		public string KeywordPrefix()
		{
			return keywordPrefix;
		}
		
		public void SetKeywordPrefix(string A_0)
		{
			keywordPrefix = A_0;
		}
		
		public IEntryCollection Tokens()
		{
			return tokens;
		}
		
		/// <summary>
		/// Entries are copied into the existing collection, then re-owned by this language.
		/// </summary>
		public void SetTokens(IEntryCollection A_0)
		{
			tokens.Clear();
			var enumerator1 = A_0.GetEnumerator();
			while (enumerator1.MoveNext())
			{
				IEntry entry = (IEntry)enumerator1.Current;
				tokens.Add(entry);
			}
			UpdateTokenOwners();
		}
		
		public IGroupCollection Rules()
		{
			return rules;
		}
		
		/// <summary>
		/// Rules are copied into the existing collection, then re-owned by this language.
		/// </summary>
		public void SetRules(IGroupCollection A_0)
		{
			rules.Clear();
			var enumerator2 = A_0.GetEnumerator();
			while (enumerator2.MoveNext())
			{
				Group group = (Group)enumerator2.Current;
				rules.Add(group);
			}
			UpdateRuleOwners();
		}
		
		public SyntaxStyle[] GetTokenArray()
		{
			SyntaxStyle[] ta = new SyntaxStyle[tokens.Count];
			((EntryCollection)tokens).CopyTo(ta);
			return ta;
		}
		
		public void SetTokenArray(SyntaxStyle[] A_0)
		{
			tokens.Clear();
			var enumerator1 = A_0.GetEnumerator();
			while (enumerator1.MoveNext())
			{
				IEntry entry = (IEntry)enumerator1.Current;
				tokens.Add(entry);
			}
			UpdateTokenOwners();
		}
		
		public GroupItem[] GetRuleArray()
		{
			GroupItem[] ta = new GroupItem[rules.Count];
			((GroupCollection)rules).CopyTo(ta);
			return ta;
		}
		
		public void SetRuleArray(GroupItem[] A_0)
		{
			rules.Clear();
			var enumerator3 = A_0.GetEnumerator();
			while (enumerator3.MoveNext())
			{
				Group group = (Group)enumerator3.Current;
				rules.Add(group);
			}
			UpdateRuleOwners();
		}
	}
}
