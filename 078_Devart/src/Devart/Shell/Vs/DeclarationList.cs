using System;
using Microsoft.VisualStudio.Package;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using VelneNo.Syntax.CodeCompletion;

namespace Devart.Shell.Vs
{
	public class DeclarationList : Declarations
	{
        ICodeCompletionProvider provider;
		bool isCommiting = false;
        Microsoft.VisualStudio.Package.LanguageService ls;

		/// <summary>
		/// Конструктор класса <see cref="DeclarationList"/>
		/// </summary>
        public DeclarationList(ICodeCompletionProvider provider, Microsoft.VisualStudio.Package.LanguageService ls)
		{
            this.provider = provider;
            this.ls = ls;
		}

		#region Override members

		/// <summary>
		/// Gets the number of declarations.
		/// </summary>
		public override int GetCount()
		{
			if (provider == null)
				return 0;
            return provider.Count;
		}

		/// <summary>
		/// Gets the description of the declaration based on the given zero-based index.
		/// </summary>
		public override string GetDescription(int index)
		{
			if (index < 0 || index >= GetCount())
				return string.Empty;
			return (provider[index] as IListMember).Description;
		}

		/// <summary>
		/// Gets the display string of the declaration based on the given zero-based index.
		/// </summary>
		public override string GetDisplayText(int index)
		{
			if (index < 0 || index >= GetCount())
				return string.Empty;
            return (provider[index] as IListMember).DisplayText;
		}

		/// <summary>
		/// Gets the icon which will be displayed for the entry given its zero-based index.
		/// </summary>
		public override int GetGlyph(int index)
		{
			if (index < 0 || index >= GetCount())
				return -1;
            return (provider[index] as IListMember).ImageIndex;
		}

		public override string OnCommit(IVsTextView textView, string textSoFar, char commitCharacter, int index, ref TextSpan initialExtent)
		{
            isCommiting = true;
			string result = "";
			try
			{
				// When space is not set to commit, a space closes the list and nothing is
				// inserted.
				if (commitCharacter == ' ' && !(bool)ServiceManager.Options.GetValue("Text",  "CommittedBySpace"))
				{
                    ls.GetSource(textView).DismissCompletor();
				}
				else
				{
					result = base.OnCommit(textView, textSoFar, commitCharacter, index, ref initialExtent);
					// Enter on an already complete word can also break the line if
					// BreakAfterCommit is set.
					if (commitCharacter == '\r' && textSoFar == result && 
						(bool)ServiceManager.Options.GetValue(
                        "Text", "BreakAfterCommit"))
						result = result + Environment.NewLine;
				}
			}
			finally
			{
				isCommiting = false;
			}
			return result;
		}
		#endregion
	}
}
