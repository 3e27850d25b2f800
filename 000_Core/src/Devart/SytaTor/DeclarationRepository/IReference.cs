using Devart.SytaTor.ZalbeLia;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A name in a script that refers to a declaration: its text and place, the code context it stands in,
    /// and, once resolved, the declaration it names. A qualified name is a chain (Parent . Child).
    /// </summary>
    public interface IReference
    {
        string Text { get; }

        ILocation Location { get; }

        CodeContexts ContextId { get; }

        IDeclaration Declaration { get; }

        ReferenceState State { get; }

        IReference Parent { get; }

        IReference Child { get; }

        void SetDeclaration(IDeclaration declaration, ReferenceState state);
    }
}
