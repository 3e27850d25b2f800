using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A declaration that holds members (a table's columns, a routine's parameters).</summary>
    public interface ICompositeDeclaration : IDeclaration
    {
        DeclarationCollection Members { get; }

        /// <summary>True when the members hold columns; aliases gets the members that are column aliases.</summary>
        bool ContainsColumns(out IList<IDeclaration> aliases);

        IList<IDeclaration> GetParameters();
    }
}
