/*
 * An ArrayList of IScope entries whose Add and Insert helpers create a fresh Scope, store it and
 * return it for the caller to fill in.
 */
using System.Reflection;
using ArrayList = System.Collections.ArrayList;

namespace VelneNo.Syntax
{
    [DefaultMember("Item")]
    internal class ScopeList : ArrayList, IScopeList
    {
        public IScope AddScope()
        {
            IScope scope = new Scope();
            Add(scope);
            return scope;
        }

        public IScope InsertScope(int index)
        {
            IScope scope = new Scope();
            Insert(index, scope);
            return scope;
        }

        public IScope ScopeAt(int index)
        {
            // A non-IScope entry yields null here instead of throwing. An index outside the list
            // still throws from the indexer.
            return this[index] as IScope;
        }
    }
}
