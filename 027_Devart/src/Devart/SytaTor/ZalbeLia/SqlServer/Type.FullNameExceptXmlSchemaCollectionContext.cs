/*
 * Offers user table types, user data types, CLR data types and schemas, with databases as the
 * second set; XML schema collections are not among them.
 */
namespace Devart.SytaTor.ZalbeLia.SqlServer
{
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.ZalbeLia;
    using Devart.Shell.Common;

    internal class TypeFullNameExceptXmlSchemaCollectionContext : CodeContext
    {
        public TypeFullNameExceptXmlSchemaCollectionContext(CodeContexts id)
            : base(id, DeclarationType.UserTableType | DeclarationType.UserDataType | DeclarationType.ClrDataType | DeclarationType.Schema, DeclarationType.Database)
        {
        }
    }
}
