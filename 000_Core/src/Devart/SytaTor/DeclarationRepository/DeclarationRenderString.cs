namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The format strings a declaration renderer gives (IDeclarationRenderer.GetRenderString).</summary>
    public enum DeclarationRenderString
    {
        Format,
        TableAliasFormat,
        TableSourceQuickInfo,
        TableValuedDesciption
    }
}
