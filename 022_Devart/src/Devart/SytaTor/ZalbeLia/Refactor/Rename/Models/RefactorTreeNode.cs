/*
 * Base tree node of the refactor preview, holding a display name and the span where that name
 * matches in the text.
 */
using Devart.Shell;

using System;

namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Models
{
	public abstract class RefactorTreeNode : TreeModelObject<RefactorTreeNode>
	{
		#region Fields
		private string name;
        private readonly TextSpan matchingSpan;
        private static readonly string[] newLineSeparators = new[] { Environment.NewLine, "\n", "\r" };
        #endregion
        protected RefactorTreeNode(string name, ITextAddress address, RefactorTreeNode parent)
            : base(false)
        {
            Parent = parent;
            // A null or empty name leaves Name null and MatchingSpan at its default.
            if (!string.IsNullOrEmpty(name))
            {
                // Leading whitespace is trimmed, and the span is passed through Shift with the
                // negative count of trimmed characters. For example, "  foo" becomes "foo" with
                // Shift(-2, 0).
                Name = name.TrimStart();
                if (address != null)
                    matchingSpan = address.TextSpan.Shift(Name.Length - name.Length, 0);
            }
        }
        #region Properties
        public string Name
        {
            get { return name; }
            protected set { name = value; }
        }

        public TextSpan MatchingSpan => matchingSpan;
        #endregion

        #region Methods
        public override string ToString()
        {
			return Name;
		}
        #endregion
    }
}
