using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A scope of a script (the script, a statement, a subquery): it holds the declarations made in it and the
    /// references its text makes, and its child scopes in text order; a name not declared here is looked for
    /// in the parent scopes.
    /// </summary>
    public class ScriptScope : Devart.SytaTor.Scope, IScriptScope
    {
        private readonly List<IScriptScope> scopes = new List<IScriptScope>();
        private readonly List<IReference> references = new List<IReference>();
        private readonly Dictionary<object, object> localOwners = new Dictionary<object, object>();

        public ScriptScope(ScriptScopeType type, ILocation location)
            : base(location)
        {
            Type = type;
        }

        public ScriptScopeType Type { get; private set; }

        public IScriptScope ParentScope { get; private set; }

        public IList<IScriptScope> Scopes
        {
            get { return scopes; }
        }

        public int ChildCount
        {
            get { return scopes.Count; }
        }

        public IList<IReference> References
        {
            get { return references; }
        }

        /// <summary>The declarations of this scope that refer to others (aliases, table sources).</summary>
        public IEnumerable<IDeclarationReference> DeclarationReferences
        {
            get { return GetAllDeclarations().OfType<IDeclarationReference>(); }
        }

        public TextSpan TextSpan
        {
            get
            {
                IScriptLocation location = Location as IScriptLocation;
                return location != null ? location.Span : TextSpan.Empty;
            }
        }

        public bool Closed { get; set; }

        public IScriptScope GetScope(int index)
        {
            return scopes[index];
        }

        public IEnumerable<IScriptScope> GetScopes()
        {
            return scopes;
        }

        /// <summary>Adds a child scope, kept in the order of the children's starts.</summary>
        public void AddScope(ScriptScope scope)
        {
            scope.ParentScope = this;
            int index = scopes.FindIndex(s => ComparePoints(s.TextSpan.Start, scope.TextSpan.Start) > 0);
            scopes.Insert(index < 0 ? scopes.Count : index, scope);
        }

        public void AddReference(IReference reference)
        {
            references.Add(reference);
        }

        /// <summary>The innermost scope under this one whose span holds the position (and that the filter takes), or null.</summary>
        public IScriptScope GetNestedScope(Point position, Predicate<IScriptScope> filter)
        {
            foreach (ScriptScope child in scopes.OfType<ScriptScope>())
            {
                if (child.TextSpan.Contains(position) != TextSpan.RelativePosition.Inside)
                    continue;
                IScriptScope nested = child.GetNestedScope(position, filter);
                if (nested != null)
                    return nested;
                if (filter == null || filter(child))
                    return child;
            }
            return null;
        }

        /// <summary>The local owners found for a key (a repository version and an owner mask), or null.</summary>
        public object GetLocalOwners(object key)
        {
            object owners;
            return localOwners.TryGetValue(key, out owners) ? owners : null;
        }

        public void AddLocalOwners(object key, object owners)
        {
            localOwners[key] = owners;
        }

        private static int ComparePoints(Point a, Point b)
        {
            return a.Y != b.Y ? a.Y.CompareTo(b.Y) : a.X.CompareTo(b.X);
        }
    }
}
