/*
 * Holds a snippet's name, description, author and shortcut, all starting as empty strings, plus a
 * ScopeList of group scopes. CopyFrom overwrites every field and rebuilds the groups with new
 * Scope objects that carry the source targets, so the copy shares no Scope with the source.
 * SetGroupArray instead stores the given Scope objects themselves.
 */
using VelneNo.Common;
using System.Drawing.Design;
using System.Windows.Forms.Design;

namespace VelneNo.Syntax
{
    internal class SnippetHeader : ISnippetHeader
    {
        private ScopeList groups;
        private string name = string.Empty;
        private string description = string.Empty;
        private string author = string.Empty;
        private string shortcut = string.Empty;

        public SnippetHeader()
        {
            groups = new ScopeList();
        }

        public void CopyFrom(ISnippetHeader source)
        {
            SetName(source.GetName());
            SetDescription(source.GetDescription());
            SetAuthor(source.GetAuthor());
            SetShortcut(source.GetShortcut());
            // Clearing first keeps groups from the previous value out of the copy.
            groups.Clear();
            foreach (IScope scope in source.GetGroups())
            {
                // AddScope creates the new Scope, and only its target is copied over from the
                // source scope.
                groups.AddScope().SetTarget(scope.GetTarget());
            }
        }

        public string GetName()
        {
            return name;
        }

        public void SetName(string value)
        {
            name = value;
        }

        public string GetDescription()
        {
            return this.description;
        }

        public void SetDescription(string value)
        {
            this.description = value;
        }

        public string GetAuthor()
        {
            return this.author;
        }

        public void SetAuthor(string value)
        {
            this.author = value;
        }

        public string GetShortcut()
        {
            return this.shortcut;
        }

        public void SetShortcut(string value)
        {
            this.shortcut = value;
        }

        public IScopeList GetGroups()
        {
            return this.groups;
        }

        /// <summary>
        /// The cast assumes groups is still the ScopeList built in the constructor; nothing here
        /// replaces it.
        /// </summary>
        public Scope[] GetGroupArray()
        {
            Scope[] items = new Scope[GetGroups().Count];
            ((ScopeList)GetGroups()).CopyTo(items);
            return items;
        }

        public void SetGroupArray(Scope[] items)
        {
            this.groups.Clear();
            foreach (Scope scope in items)
            {
                this.groups.Add(scope);
            }
        }
    }
}
