namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>What of a declaration is to be loaded: its members, its properties, or both.</summary>
    [System.Flags]
    public enum DeclarationUpdateType
    {
        None = 0,
        Members = 1,
        Properties = 2
    }
}
