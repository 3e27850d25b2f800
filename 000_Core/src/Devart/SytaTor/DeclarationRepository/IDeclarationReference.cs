using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A declaration that stands for another one named in the script (an alias, a table source, a typed
    /// variable): the names it refers by, and the declaration it resolved to at a repository version.
    /// </summary>
    public interface IDeclarationReference : IDeclaration
    {
        string[] ReferenceNames { get; }

        string ReferenceText { get; }

        IDeclaration ReferencedDeclaration { get; }

        BitSet ReferencedType { get; }

        ReferenceState State { get; }

        int RepositoryVersion { get; }

        ReferenceKind Kind { get; }

        bool IsUnnamed { get; }

        string CurrentDatabase { get; }

        void SetReference(IDeclaration declaration, ReferenceState state, int repositoryVersion);
    }
}
