using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// A request to the repository to load part of a declaration: which declaration, why, what (members or
    /// properties), and the kinds of members wanted.
    /// </summary>
    public class DeclarationUpdateInfo
    {
        public DeclarationUpdateInfo(IDeclaration declaration, DeclarationUpdateReason reason, DeclarationUpdateType type, BitSet mask)
        {
            Declaration = declaration;
            Reason = reason;
            Type = type;
            Mask = mask;
        }

        public IDeclaration Declaration { get; private set; }

        public DeclarationUpdateReason Reason { get; private set; }

        public DeclarationUpdateType Type { get; private set; }

        public BitSet Mask { get; private set; }

        /// <summary>The property to load, for a properties update of one property (null: all).</summary>
        public string Property { get; set; }
    }
}
