namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A select list's column alias shown as a column of the query: the alias's name and place, owned as the alias is.</summary>
    public class ColumnAliasDecorator : Declaration
    {
        public ColumnAliasDecorator(ReferenceDeclaration alias)
            : base(alias.Name, DeclarationType.Column, ColumnDeclaration.ColumnImage, alias.Location)
        {
            Alias = alias;
            Parent = alias.Parent;
            Description = alias.Description;
        }

        public ReferenceDeclaration Alias { get; private set; }
    }
}
