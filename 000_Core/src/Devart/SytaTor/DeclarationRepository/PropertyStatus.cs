namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>What is known of a declaration's property: none, unknown, held, loaded only on demand, or out of date.</summary>
    public enum PropertyStatus
    {
        None,
        Unknown,
        Supported,
        RequireOnDemand,
        OutDated
    }
}
