namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// The code completion engine's IDeclarationSearchCriteria, as its callers use it.
    /// </summary>
    public interface IDeclarationSearchCriteria
    {
        Devart.Shell.Common.BitSet TypeFilter { get; set; }
    }
}
