using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>Search criteria of kinds alone.</summary>
    public class DeclarationSearchCriteria : IDeclarationSearchCriteria
    {
        public DeclarationSearchCriteria(BitSet typeFilter)
        {
            TypeFilter = typeFilter;
        }

        public BitSet TypeFilter { get; set; }

        public bool IsFunction { get; set; }

        public ScriptScopeType ScopeTypeFilter { get; set; }
    }
}
