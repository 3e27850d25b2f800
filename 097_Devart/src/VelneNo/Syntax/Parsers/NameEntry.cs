/*
 * Holds a name, an optional alias and an enabled flag; when the alias is not empty it replaces the
 * primary name for display.
 */
using VelneNo.Syntax;

namespace VelneNo.Syntax.Parsers
{
	internal class NameEntry: SyntaxBlock
	{
		private bool		enabled;
		private string		primaryName = string.Empty;
		/// <summary>
		/// Only the empty string counts as no alias; a null alias is not equal to string.Empty, so
		/// GetDisplayName would return null.
		/// </summary>
		private string		aliasName = string.Empty;

		public NameEntry(string name, bool enabled)
		{
			this.primaryName = name;
			this.enabled = enabled;
		}

		// Returns the alias when one is set, otherwise the primary name
		public string GetDisplayName()
		{
			if (aliasName == string.Empty)
				return primaryName;
			return aliasName;
		}

		public string PrimaryName
		{
			get
			{
				return primaryName;
			}
			set
			{
				primaryName = value;
			}
		}

		public string AliasName
		{
			get
			{
				return aliasName;
			}
			set
			{
				aliasName = value;
			}
		}

		public bool IsEnabled
		{
			get
			{
				return enabled;
			}
			set
			{
				enabled = value;
			}
		}
	}
}
