using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A scope that also sees declarations made elsewhere (linked to it, as a trigger sees its table).</summary>
    public interface IExtendedScope : IScope
    {
        IEnumerable<IDeclaration> GetLinkedDeclarations();
    }
}
