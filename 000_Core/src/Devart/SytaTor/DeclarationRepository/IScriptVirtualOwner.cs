using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// An owner that a script names but does not declare (the database or schema of a qualified name): it stands
    /// in for the real declaration until that is found.
    /// </summary>
    public interface IScriptVirtualOwner
    {
        string Name { get; }

        BitSet Type { get; }

        bool NeedResolve { get; }

        IDeclaration RealDeclaration { get; }

        void Resolve(IDeclaration realDeclaration);
    }
}
