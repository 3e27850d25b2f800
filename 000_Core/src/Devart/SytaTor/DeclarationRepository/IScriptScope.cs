using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A scope of a script (the script, a statement, a subquery): a node in a tree of scopes by text span, with
    /// the references that its text makes.
    /// </summary>
    public interface IScriptScope : IScope
    {
        ScriptScopeType Type { get; }

        IScriptScope ParentScope { get; }

        IList<IScriptScope> Scopes { get; }

        IEnumerable<IScriptScope> GetScopes();

        IList<IReference> References { get; }

        TextSpan TextSpan { get; }

        /// <summary>True when the statement's text is complete (its end was parsed).</summary>
        bool Closed { get; }
    }
}
