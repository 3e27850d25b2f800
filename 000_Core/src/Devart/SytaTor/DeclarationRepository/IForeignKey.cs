using System.Collections.Generic;

namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A foreign key of a table (its Parent): its columns and the table and columns they refer to.</summary>
    public interface IForeignKey : IDeclarationReference
    {
        IList<string> Columns { get; }

        IList<string> ReferencedColumns { get; }

        IDeclaration ReferencedDeclaration { get; }

        ReferenceState State { get; }
    }
}
