namespace Devart.SytaTor.DeclarationRepository
{
    /// <summary>A declaration of a data type (a column, variable, parameter, function result).</summary>
    public interface ITypedDeclaration : IDeclaration
    {
        IDataTypeInfo DataTypeInfo { get; }

        /// <summary>The declaration of its type when that is a user type or a variable's type, else null.</summary>
        IDeclaration TypeDeclaration { get; set; }

        bool NeedResolve { get; }

        bool IsResolved { get; }
    }
}
