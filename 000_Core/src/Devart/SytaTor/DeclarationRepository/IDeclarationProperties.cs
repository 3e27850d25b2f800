namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>The named properties of a declaration (IsQuoted, IsNullable, RowCount...).</summary>
    public interface IDeclarationProperties
    {
        bool IsPropertySupported(string name);

        T GetProperty<T>(string name);

        PropertyStatus GetPropertyStatus(string name);

        void SetPropertyStatus(string name, PropertyStatus status);
    }
}
