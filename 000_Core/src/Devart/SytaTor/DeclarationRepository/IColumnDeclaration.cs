namespace Devart.SytaTor.DeclarationRepository
{
    public interface IColumnDeclaration : ITypedDeclaration
    {
        /// <summary>A value can be written to the column (an insert or update may name it).</summary>
        bool IsEditable { get; }
    }
}
