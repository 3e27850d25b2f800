using Devart.Shell.Common;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>
    /// Renders declarations as the quick info and parameter info show them: the caption of a kind,
    /// a data type, and the provider's format strings.
    /// </summary>
    public interface IDeclarationRenderer
    {
        /// <summary>The caption of the declaration's kind (table, column...); lowerCase for use inside a sentence.</summary>
        string GetTypeString(IDeclaration declaration, bool lowerCase);

        string GetTypeString(BitSet type, bool lowerCase);

        /// <summary>The data type of a typed declaration (a column's, a parameter's) as the provider writes it.</summary>
        string GetDataTypeString(IDeclaration declaration);

        /// <summary>A format string of the provider's, by its kind.</summary>
        string GetRenderString(DeclarationRenderString kind);

        /// <summary>The image of a declaration kind, as the rename preview shows it beside the declaration.</summary>
        int GetImageIndex(BitSet type);
    }
}
