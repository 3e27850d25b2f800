using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The owner of a project's scripts: the virtual owners its scripts name.</summary>
    public interface IProjectOwnerDeclaration : ICompositeDeclaration
    {
        bool IsInvisible { get; }

        IEnumerable<IScriptVirtualOwner> GetOwners();
    }
}
